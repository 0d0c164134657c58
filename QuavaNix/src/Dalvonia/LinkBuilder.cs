using System;
using System.Diagnostics;
using Dalvonia.CommonTypes;

namespace Dalvonia
{
    public class LinkBuilder
    {
        public const int LINK_DALVONIA2_UNSPECIFIED = -1;
        static readonly LinkBuilder _instance = new LinkBuilder();

        public static LinkBuilder GetInstance()
        {
            return _instance;
        }

        /// <summary>
        /// The page of a link id is asked from the service named by the features file, with the
        /// link source id and the caller's argument.
        /// </summary>
        public void GoLinkId(int id, string arg = "")
        {
            Settings settings = Settings.GetInstance();
            GoURL(string.Format("{0}?LinkID={1}&Source={2}&Arg={3}", settings.GetValue("AppConfig:ServerPageName", Settings.SettingsType.FeaturesSetting), id,
                Uri.EscapeDataString(Convert.ToString(settings.GetValue("AppConfig:LinkSourceID", Settings.SettingsType.FeaturesSetting))), Uri.EscapeDataString(arg ?? "")));
        }

        public void GoURL(string url)
        {
            try
            {
                CoreStaticMembers.ologger.LogToFile("Opening link " + url);
                // Mono no longer hands a URL to the desktop's opener itself.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    Process.Start("xdg-open", "\"" + url + "\"");
                else
                    Process.Start(url);
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("Failed opening link " + url, ex);
            }
        }
    }
}
