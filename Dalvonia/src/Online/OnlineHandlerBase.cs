using System;
using System.Xml;
using Dalvonia.CommonTypes;
using DalvoniaSharedLib;

namespace Dalvonia
{
    /// <summary>
    /// Base of the online handlers: each builds an action document, hands it with a settings
    /// document to its own manager, and relays the manager's answer through its events.
    /// </summary>
    public abstract partial class OnlineHandlerBase
    {
        public delegate void OnlineHandlerActionProgress(object info);
        public delegate void OnlineHandlerActionComplete(string sXmlResponse);
        public delegate void OnlineHandlerError(DalvoniaErrorCodes errorCode, string errorMessage);

        public abstract event OnlineHandlerActionProgress OnlineHandlerActionProgressEvent;
        public abstract event OnlineHandlerActionComplete OnlineHandlerActionCompleteEvent;
        public abstract event OnlineHandlerError OnlineHandlerErrorEvent;

        /// <summary>
        /// The account's server (from the server lookup); empty means the settings' service URL.
        /// </summary>
        public string ServerURL;

        protected DalvoniaManager oDalvoniaManager = new DalvoniaManager();

        public abstract void vSendOnlineHandlerRequest(MachineInfo oMachineInfo);

        public abstract bool bComparePolicy(XmlNode xNodeData);

        public virtual void vDownloadAbort(bool bAbort)
        {
        }

        /// <summary>
        /// Returns &lt;OnlineApi&gt;&lt;Action Name= Type= Tag=/&gt;&lt;/OnlineApi&gt;; callers append
        /// the action's children to the Action element.
        /// </summary>
        protected XmlDocument xmlDocBuildActionHeader(string sActionName, int nType, string sTag)
        {
            XmlDocument xdoc = new XmlDocument();
            XmlElement xAction = (XmlElement)xdoc.AppendChild(xdoc.CreateElement("OnlineApi")).AppendChild(xdoc.CreateElement("Action"));
            xAction.SetAttribute("Name", sActionName);
            xAction.SetAttribute("Type", nType.ToString());
            xAction.SetAttribute("Tag", sTag);
            return xdoc;
        }

        /// <summary>
        /// The per-call connection document: &lt;OnlineApi&gt;&lt;Settings&gt;&lt;ServiceURL/&gt;. A null
        /// settings object means the shared instance.
        /// </summary>
        protected XmlDocument xDocCreateSettingsXMLforOMCall(Settings oSettings, bool b1 = false, bool b2 = false)
        {
            if (oSettings == null)
                oSettings = Settings.GetInstance();
            string sURL = ServerURL;
            if (string.IsNullOrEmpty(sURL))
                sURL = oSettings._Configurations.OnlineServiceURL;
            if (string.IsNullOrEmpty(sURL))
                sURL = Convert.ToString(oSettings.GetValue("AppConfig:ServerPageName", Settings.SettingsType.FeaturesSetting));
            XmlDocument xdoc = new XmlDocument();
            xdoc.AppendChild(xdoc.CreateElement("OnlineApi")).AppendChild(xdoc.CreateElement("Settings")).AppendChild(xdoc.CreateElement("ServiceURL")).InnerText = sURL;
            return xdoc;
        }
    }
}
