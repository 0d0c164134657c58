using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Dalvonia.CommonTypes;

namespace Dalvonia
{
    public sealed partial class Settings
    {
        public const string FeaturesName = "Features.xml";
        public const string FeaturesNameEnc = "Features.dat";
        public const string DPK = "DPK.dat";
        private static readonly char OSSepChar = Path.DirectorySeparatorChar;
        public readonly string DalvoniaPWCheckAppName = "DalvoniaPWCheck.exe";

        /// <summary>
        /// Config, user info, logs and cache live here, outside the program folder.
        /// </summary>
        public static readonly string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Zenmevio", "Dalvonia");

        private static Settings _instance;
        private static readonly object _instanceLock = new object();

        private readonly object _featuresLock = new object();
        private readonly object _userInfoLock = new object();
        private readonly string _FK = "Dalvonia.Features";
        private readonly string _MK = "Dalvonia.UserInfo";
        private readonly string _DK = "Dalvonia.DPK";

        public Configurations _Configurations;
        public DalvoniaPaths _DalvoniaPaths;
        public OnlineSettings _OnlineSettings = new OnlineSettings();
        public BrandingVars _brandingVars = new BrandingVars();
        public Dictionary<string, object> _FeaturesSetting = new Dictionary<string, object>();
        public Dictionary<string, object> _OnlineSetup = new Dictionary<string, object>();

        private Settings()
        {
        }

        public static Settings GetInstance()
        {
            lock (_instanceLock)
            {
                return _instance ?? (_instance = new Settings());
            }
        }

        /// <summary>
        /// Replaces the process-wide instance with a fresh one that has the features and paths loaded.
        /// </summary>
        public static Settings CreateNewInstance()
        {
            Settings settings = new Settings();
            settings.LoadFeaturesXML();
            settings.UpdatePaths();
            lock (_instanceLock)
            {
                _instance = settings;
            }
            return settings;
        }

        public SettingsNodes Nodes
        {
            get { return new SettingsNodes { EnableLanManualPath = _Configurations.EnabledHybridPasswordProtection }; }
        }

        /// <summary>
        /// Reads the features file beside the programs (the encrypted one first) into "Section:Name" keys.
        /// </summary>
        public bool LoadFeaturesXML()
        {
            try
            {
                string plain = string.Empty;
                XmlDocument doc = new XmlDocument();
                lock (_featuresLock)
                {
                    if (LoadSecureFile(AppDomain.CurrentDomain.BaseDirectory + OSSepChar + FeaturesNameEnc, _FK, ref plain))
                        doc.LoadXml(plain);
                    else
                        doc.Load(AppDomain.CurrentDomain.BaseDirectory + OSSepChar + FeaturesName);
                }
                Dictionary<string, object> features = new Dictionary<string, object>();
                foreach (XmlNode section in doc.DocumentElement.ChildNodes)
                {
                    foreach (XmlNode item in section.ChildNodes)
                    {
                        if (item.NodeType == XmlNodeType.Element)
                            features[section.Name + ":" + item.Name] = item.InnerText;
                    }
                }
                _FeaturesSetting = features;
                return true;
            }
            catch (Exception ex)
            {
                WriteLogException("Failed loading features", ex);
                return false;
            }
        }

        public void UpdatePaths()
        {
            _DalvoniaPaths.RootDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(OSSepChar) + OSSepChar;
            _DalvoniaPaths.DataFolderPath = DataFolder;
            _DalvoniaPaths.ConfigPath = Path.Combine(DataFolder, "config.xml");
            _DalvoniaPaths.UserInfoPath = Path.Combine(DataFolder, "UserInfo.dat");
            // Ends with a separator: Delete names its request files by appending to it.
            _DalvoniaPaths.OnlinePurgeTemp = Path.Combine(DataFolder, "OnlinePurge") + OSSepChar;
            Directory.CreateDirectory(_DalvoniaPaths.OnlinePurgeTemp);
            _DalvoniaPaths.HybridPasswordProtectionFilePath = Path.Combine(DataFolder, "HybridPP.dat");
            _DalvoniaPaths.LogsFolder = Path.Combine(DataFolder, "Logs");
            _DalvoniaPaths.BrandFolder = Path.Combine(DataFolder, "Brand");
            _DalvoniaPaths.BackupCacheDirectory = string.IsNullOrEmpty(_Configurations.CacheFolder) ? Path.Combine(DataFolder, "Cache") : _Configurations.CacheFolder;
            _DalvoniaPaths.CSRestoreJobPath = Path.Combine(_DalvoniaPaths.BackupCacheDirectory, "CSRestoreJob");
            _DalvoniaPaths.xDeltaTempFolder = Path.Combine(DataFolder, "Jobs", "xDelta");
            _DalvoniaPaths.xDeltaBlocksTemp = Path.Combine(DataFolder, "Jobs", "xDeltaBlocks");
            _DalvoniaPaths.xDeltaExecPath = "xdelta3";
            _DalvoniaPaths.RSyncTempFolder = Path.Combine(DataFolder, "Jobs", "RSync");
            _DalvoniaPaths.DataXMLPath = Path.Combine(DataFolder, "DataXML.xml");
            _DalvoniaPaths.MachineInfoPath = Path.Combine(DataFolder, "MachineInfo.xml");
            _DalvoniaPaths.JobFolder = Path.Combine(DataFolder, "Jobs");
            _DalvoniaPaths.DeDupTempFolderPath = Path.Combine(_DalvoniaPaths.JobFolder, "DeDup");
            _DalvoniaPaths.PendingSQLBackupDBPath = Path.Combine(DataFolder, "PendingSQLBackups.db");
            _DalvoniaPaths.SQLJobSettingsPath = Path.Combine(DataFolder, "SQLJobs.xml");
            _DalvoniaPaths.SQLBackupCacheDirectory = Path.Combine(_DalvoniaPaths.BackupCacheDirectory, "SQL");
            _DalvoniaPaths.DalvoniaLauncherPath = Path.Combine(_DalvoniaPaths.RootDirectory, "Dalvonia.exe");
            Directory.CreateDirectory(DataFolder);
        }

        /// <summary>
        /// Reloads the saved configuration (the features defaults when none is saved).
        /// </summary>
        public bool LoadState()
        {
            return LoadConfigXML(null);
        }

        [DllImport("shell32.dll")]
        public static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, StringBuilder pszPath);

        public string GetBrandImagesPath()
        {
            return _DalvoniaPaths.BrandFolder;
        }

        private bool IsFeatureOn(string key)
        {
            try { return Convert.ToInt32((string)GetValue(key, SettingsType.FeaturesSetting)) == 1; }
            catch (Exception) { return false; }
        }

        public bool AllowSocialLogin()
        {
            return IsFeatureOn("AppConfig:AllowSocialLogin");
        }

        public bool IsIntelli()
        {
            return IsFeatureOn("AppConfig:Intelli");
        }

        /// <summary>
        /// A system backup browses and restores other machines' backups of the account.
        /// </summary>
        public bool IsSystemBackup()
        {
            return IsFeatureOn("AppConfig:SystemBackup");
        }

        public bool IsServerMode()
        {
            return IsFeatureOn("AppConfig:ServerMode");
        }

        public bool IsPolar()
        {
            return IsFeatureOn("AppConfig:Polar");
        }

        /// <summary>
        /// A branded product shows no links to the maker's pages.
        /// </summary>
        public bool IsShowLinkForBrand()
        {
            return !_brandingVars.IsBranded;
        }

        public static string GetSHA(string text)
        {
            return GHelper.GetSHA(text);
        }

        /// <summary>
        /// The hybrid folder goes three levels below root: the product's hybrid folder, the machine, the user.
        /// </summary>
        private bool BuildHybridPath(string root, out string hybridFolder)
        {
            hybridFolder = string.Empty;
            try
            {
                string name = _brandingVars.ProductName == "Hybrid" ? "_Hybrid" : "_" + _brandingVars.ProductName + "Hybrid";
                hybridFolder = Path.Combine(root, name, Environment.MachineName, Environment.UserName);
                Directory.CreateDirectory(hybridFolder);
                return true;
            }
            catch (Exception ex)
            {
                WriteLogException("Failed building hybrid path under " + root, ex);
                return false;
            }
        }

        public void LoadHybridPasswordProtectionFile()
        {
            string plain = string.Empty;
            if (!LoadSecureFile(_DalvoniaPaths.HybridPasswordProtectionFilePath, _MK, ref plain))
                return;
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(plain);
            _Configurations.EnabledHybridPasswordProtection = doc.SelectSingleNode("HybridPP/Enabled").InnerText == "1";
            _Configurations.HybridPasswordProtectionUserName = doc.SelectSingleNode("HybridPP/UserName").InnerText;
            _Configurations.HybridPasswordProtectionPassword = doc.SelectSingleNode("HybridPP/Password").InnerText;
        }

        public void SaveHybridPasswordProtectionFile()
        {
            XmlDocument doc = new XmlDocument();
            XmlNode root = doc.AppendChild(doc.CreateElement("HybridPP"));
            root.AppendChild(doc.CreateElement("Enabled")).InnerText = _Configurations.EnabledHybridPasswordProtection ? "1" : "0";
            root.AppendChild(doc.CreateElement("UserName")).InnerText = _Configurations.HybridPasswordProtectionUserName ?? "";
            root.AppendChild(doc.CreateElement("Password")).InnerText = _Configurations.HybridPasswordProtectionPassword ?? "";
            SaveSecureFile(_DalvoniaPaths.HybridPasswordProtectionFilePath, _MK, doc.InnerXml, null);
        }

        /// <summary>
        /// The file holds salt, IV and the AES-256 cipher text of the UTF-8 text; the key is derived
        /// from the named key and the salt (PBKDF2).
        /// </summary>
        public bool LoadSecureFile(string path, string key, ref string plain)
        {
            try
            {
                if (!File.Exists(path))
                    return false;
                byte[] data = File.ReadAllBytes(path);
                byte[] salt = new byte[16];
                Array.Copy(data, salt, 16);
                using (Aes aes = CreateAes(key, salt))
                {
                    byte[] iv = new byte[16];
                    Array.Copy(data, 16, iv, 0, 16);
                    aes.IV = iv;
                    using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    {
                        plain = Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 32, data.Length - 32));
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                WriteLogException("Failed reading secure file " + path, ex);
                return false;
            }
        }

        /// <summary>
        /// A null salt draws a random one.
        /// </summary>
        public void SaveSecureFile(string path, string key, string plain, byte[] salt)
        {
            salt = salt ?? Guid.NewGuid().ToByteArray();
            using (Aes aes = CreateAes(key, salt))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            using (MemoryStream stream = new MemoryStream())
            {
                stream.Write(salt, 0, 16);
                stream.Write(aes.IV, 0, 16);
                byte[] bytes = Encoding.UTF8.GetBytes(plain);
                byte[] cipher = encryptor.TransformFinalBlock(bytes, 0, bytes.Length);
                stream.Write(cipher, 0, cipher.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, stream.ToArray());
            }
        }

        private static Aes CreateAes(string key, byte[] salt)
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes derive = new Rfc2898DeriveBytes(key, salt, 10000))
            {
                aes.Key = derive.GetBytes(32);
            }
            return aes;
        }

        public static void SaveXml(XmlDocument doc, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            doc.Save(path);
        }

        public void WriteLog(string msg)
        {
            CoreStaticMembers.ologger.LogToFile("Settings --- " + msg);
        }

        public void WriteLogException(string msg, Exception ex)
        {
            CoreStaticMembers.ologger.LogException("Settings --- " + msg, ex);
        }
    }
}
