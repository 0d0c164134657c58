using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using DalvoniaSharedLib;

namespace Dalvonia
{
    /// <summary>
    /// The actions on backed-up files (Purge, RemoveFiles, Rename): they carry no account of their own,
    /// so each goes out with the AccountEmail, AccountPassWord and GUID of the call's settings document
    /// added to its Action, and a reply with an error code raises ErrorOccurred.
    /// </summary>
    public partial class DalvoniaManager
    {
        public event SharedEvents.DeleteFilesCompleteDelegate DeleteFilesComplete;
        public event SharedEvents.RenameFilesCompleteDelegate RenameFilesComplete;

        /// <summary>
        /// Runs a Purge, RemoveFiles or Rename action; false for any other action.
        /// </summary>
        private bool bRunFilesAction(XmlDocument xSettings, XmlDocument xAction)
        {
            XmlElement xActionRoot = (XmlElement)xAction.SelectSingleNode("OnlineApi/Action");
            string sName = xActionRoot.GetAttribute("Name");
            if (sName == "Purge")
            {
                vPurge(xSettings, xActionRoot);
                return true;
            }
            if (sName != "RemoveFiles" && sName != "Rename")
                return false;
            XmlNode xMessage = xSendWithAccount(xSettings, xAction);
            if (xMessage != null && sName == "RemoveFiles")
                MetaFunctionCompleteEvent?.Invoke(xMessage.OwnerDocument.OuterXml);
            else if (xMessage != null)
                RenameFilesComplete?.Invoke(dicFilesStates(xMessage, new Dictionary<string, bool>()));
            return true;
        }

        /// <summary>
        /// Sends the deleted files of each request file (*.PurgeGSXMl) in the action's folder; a request
        /// the server answered is deleted. Raises DeleteFilesComplete with every file's result.
        /// </summary>
        private void vPurge(XmlDocument xSettings, XmlElement xPurge)
        {
            Dictionary<string, bool> filesStates = new Dictionary<string, bool>();
            foreach (string sRequest in Directory.GetFiles(xPurge.SelectSingleNode("PurgeFilesDirectory").InnerText, "*.PurgeGSXMl"))
            {
                XmlDocument xRequest = new XmlDocument();
                xRequest.Load(sRequest);
                XmlDocument xAction = (XmlDocument)xPurge.OwnerDocument.Clone();
                XmlNode xActionRoot = xAction.SelectSingleNode("OnlineApi/Action");
                foreach (XmlNode xPath in xRequest.SelectNodes("OnlineApi/Action/Path"))
                    xActionRoot.AppendChild(xAction.ImportNode(xPath, true));
                XmlNode xMessage = xSendWithAccount(xSettings, xAction);
                if (xMessage == null)
                    return;
                dicFilesStates(xMessage, filesStates);
                File.Delete(sRequest);
            }
            DeleteFilesComplete?.Invoke(filesStates);
        }

        /// <summary>
        /// Adds the settings document's account to the action and sends it. Returns the reply's Message,
        /// or null when the call failed or the reply has an error code (ErrorOccurred is raised).
        /// </summary>
        private XmlNode xSendWithAccount(XmlDocument xSettings, XmlDocument xAction)
        {
            foreach (string sName in new[] { "AccountEmail", "AccountPassWord", "GUID" })
                xAction.SelectSingleNode("OnlineApi/Action").AppendChild(xAction.ImportNode(xSettings.SelectSingleNode("OnlineApi/Settings/" + sName), true));
            return xSend(xAction);
        }

        /// <summary>
        /// Reads the reply's Files/File elements (Path, Done) into filesStates.
        /// </summary>
        private static Dictionary<string, bool> dicFilesStates(XmlNode xMessage, Dictionary<string, bool> filesStates)
        {
            foreach (XmlElement xFile in xMessage.SelectNodes("Files/File"))
                filesStates[xFile.GetAttribute("Path")] = xFile.GetAttribute("Done") == "true";
            return filesStates;
        }
    }
}
