using System.Collections.Generic;
using System.Xml;
using Dalvonia.CommonTypes;

namespace Dalvonia
{
    /// <summary>
    /// The results of the actions on backed-up files: purge (Delete), rename (Rename) and removal (RemoveFile).
    /// </summary>
    public abstract partial class OnlineHandlerBase
    {
        public delegate void OnlineHandleDeleteFilesCompleteDelegate(Dictionary<string, bool> filesStates);
        public delegate void OnlineHandleRenameFilesCompleteDelegate(Dictionary<string, bool> filesStates);

        public virtual event OnlineHandleDeleteFilesCompleteDelegate OnlineHandleDeleteFilesCompleteEvent;
        public virtual event OnlineHandleRenameFilesCompleteDelegate OnlineHandleRenameFilesCompleteEvent;

        /// <summary>
        /// Whether the handler may run; a handler with no lock file is always ready.
        /// </summary>
        public virtual bool bCheckStatus(string sLockFilePath)
        {
            return true;
        }

        /// <summary>
        /// The per-call connection document with the machine's AccountEmail, AccountPassWord and GUID added,
        /// for the actions that carry no account of their own (Purge, RemoveFiles, Rename). Every handler
        /// passes false for b1 and b2, and nothing reads them.
        /// </summary>
        protected XmlDocument xDocCreateSettingsXMLforOMCall(Settings oSettings, bool b1, bool b2, MachineInfo oMachineInfo)
        {
            XmlDocument xdoc = xDocCreateSettingsXMLforOMCall(oSettings, b1, b2);
            XmlNode xSettings = xdoc.SelectSingleNode("OnlineApi/Settings");
            xSettings.AppendChild(xdoc.CreateElement("AccountEmail")).InnerText = oMachineInfo.AccountEmail;
            xSettings.AppendChild(xdoc.CreateElement("AccountPassWord")).InnerText = oMachineInfo.AccountPassWord;
            xSettings.AppendChild(xdoc.CreateElement("GUID")).InnerText = oMachineInfo.MachineGUID;
            return xdoc;
        }
    }
}
