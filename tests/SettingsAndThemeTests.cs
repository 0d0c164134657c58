using System;
using System.Drawing;
using System.IO;
using System.Xml;
using Dalvonia.Theme;
using Xunit;

namespace Dalvonia.Tests
{
    public class SettingsAndThemeTests
    {
        public SettingsAndThemeTests()
        {
            TestEnv.Start();
        }

        [Fact]
        public void FeaturesLoadAndPathsSitBesideTheProgramAndUnderTheDataFolder()
        {
            Settings settings = Settings.GetInstance();
            Assert.Equal("Dalvonia", settings.GetValue("AppConfig:DataProductName", Settings.SettingsType.FeaturesSetting));
            Assert.Equal("", settings.GetValue("AppConfig:NoSuchKey", Settings.SettingsType.FeaturesSetting));
            string root = settings._DalvoniaPaths.RootDirectory;
            Assert.Equal(Path.DirectorySeparatorChar, root[root.Length - 1]);
            Assert.Equal(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar), root.TrimEnd(Path.DirectorySeparatorChar));
            Assert.StartsWith(Settings.DataFolder, settings._DalvoniaPaths.ConfigPath);
            Assert.StartsWith(Environment.GetEnvironmentVariable("XDG_DATA_HOME"), Settings.DataFolder);
        }

        [Fact]
        public void ServerSettingsGiveTheUpgradeLinkAndTheNotificationFlag()
        {
            Settings settings = Settings.GetInstance();
            try
            {
                Assert.True(settings.LoadConfigXML("<Settings><BrandUpgradeLink>https://example.com/upgrade</BrandUpgradeLink><NotifyWithNotification>1</NotifyWithNotification></Settings>", true));
                Assert.Equal("https://example.com/upgrade", settings._Configurations.BrandUpgradeLink);
                Assert.True(settings._Configurations.NotifyWithNotification);
            }
            finally
            {
                settings.LoadConfigXML(null, true);
            }
        }

        [Fact]
        public void EveryColourIdHasAThemeEntryAndAliasesShareTheirGroupColour()
        {
            foreach (ColorIds id in Enum.GetValues(typeof(ColorIds)))
                Assert.NotEqual(Color.Red, ThemeLoader.GetColor(id));
            var theme = new XmlDocument();
            theme.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "theme.xml"));
            XmlElement header = (XmlElement)theme.SelectSingleNode("colors/common/header");
            Color expected = Color.FromArgb(int.Parse(header.GetAttribute("r")), int.Parse(header.GetAttribute("g")), int.Parse(header.GetAttribute("b")));
            Assert.Equal(expected, ThemeLoader.GetColor(ColorIds.Common_header));
            Assert.Equal(ThemeLoader.GetColor(ColorIds.Common_background), ThemeLoader.GetColor(ColorIds.PanelBackColor));
        }
    }
}
