/*
 * Sends a Rename action listing the old and new path of each file, and passes the manager's
 * per-file results and errors on to this handler's subscribers. vSendOnlineHandlerRequest
 * subscribes once per instance and then queues a settings document built from the machine info
 * ahead of the rename document. The rename document holds one Path element for each usable entry
 * in the list given to the constructor. Results arrive through RenameFilesComplete as a dictionary
 * from path to bool.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Dalvonia.CommonTypes;
using DalvoniaSharedLib;
using Dalvonia.BackupManager;

namespace Dalvonia
{
    public class Rename : OnlineHandlerBase
    {
        /// <summary>
        /// Set on the first send and never cleared, so the handlers stay attached for the life of
        /// the instance.
        /// </summary>
        private bool bEventsSubscribed;
        public override event OnlineHandlerActionProgress OnlineHandlerActionProgressEvent;
        public override event OnlineHandlerActionComplete OnlineHandlerActionCompleteEvent;
        public override event OnlineHandlerError OnlineHandlerErrorEvent;
        public override event OnlineHandleRenameFilesCompleteDelegate OnlineHandleRenameFilesCompleteEvent;
        /// <summary>
        /// The list is read only when a request is built, so entries the caller adds before sending
        /// are included.
        /// </summary>
        private List<RenamedPath> _lstRenamedFiles;

        public Rename(List<RenamedPath> lstRenamedFile)
        {
            _lstRenamedFiles = lstRenamedFile;
        }

        public override void vSendOnlineHandlerRequest(MachineInfo oMachineInfo)
        {
            // The flag makes subscription happen once per instance, so repeated sends do not stack
            // handlers.
            if (!bEventsSubscribed)
            {
                oDalvoniaManager.RenameFilesComplete += new SharedEvents.RenameFilesCompleteDelegate(oDalvoniaManager_RenameFilesComplete);
                oDalvoniaManager.ErrorOccurred += new SharedEvents.ErrorDelegate(oDalvoniaManager_ErrorOccurred);
                bEventsSubscribed = true;
            }
            oDalvoniaManager.vPrepareActions(new[] { xDocCreateSettingsXMLforOMCall(null, false, false, oMachineInfo), xdocGenerateRenameGSXML() }, true);
        }

        private void oDalvoniaManager_RenameFilesComplete(Dictionary<string, bool> filesStates)
        {
            // The dictionary is passed on exactly as the manager supplied it.
            OnlineHandleRenameFilesCompleteEvent(filesStates);
        }

        private void oDalvoniaManager_ErrorOccurred(DalvoniaErrorCodes errorCode, string errorMessage)
        {
            OnlineHandlerErrorEvent(errorCode, errorMessage);
        }

        /// <summary>
        /// This handler does no policy comparison, and any call throws.
        /// </summary>
        public override bool bComparePolicy(XmlNode xNodeData)
        {
            throw new NotSupportedException();
        }

        private XmlDocument xdocGenerateRenameGSXML()
        {
            string sFolderPath = CoreStaticMembers.oSettings.OnlinePurgeFolderPath;
            XmlDocument xdocMain = xmlDocBuildActionHeader("Rename", 4, "");

            XmlElement xlemParent = (XmlElement)xdocMain.SelectSingleNode("OnlineApi/Action");
            // An empty list produces an Action element with no Path children.
            foreach (RenamedPath renamedFile in _lstRenamedFiles)
            {
                // An entry is skipped only when both names are empty. An entry with one side
                // missing is still sent, with that attribute empty.
                if (!string.IsNullOrEmpty(renamedFile.sNewFilePath) || !string.IsNullOrEmpty(renamedFile.sOldFilePath))
                {
                    XmlElement xSubElement = xdocMain.CreateElement("Path");
                    xlemParent.AppendChild(xSubElement);
                    XmlAttribute xNewNameAttr = xdocMain.CreateAttribute("NewName");
                    xNewNameAttr.Value = renamedFile.sNewFilePath;
                    xSubElement.Attributes.Append(xNewNameAttr);
                    XmlAttribute xOldNameAttr = xdocMain.CreateAttribute("OldName");
                    xOldNameAttr.Value = renamedFile.sOldFilePath;
                    // OldName is placed after NewName, which fixes the attribute order in the
                    // request.
                    xSubElement.Attributes.InsertAfter(xOldNameAttr, xNewNameAttr);
                }

            }
            // Logs InnerText, which for attribute-only elements holds no path values.
            CoreStaticMembers.ologger.LogToFile("Rename request: " + xdocMain.InnerText);

            return xdocMain;
        }

    }
}
