/*
 * Asks the server to remove the paths given at construction, sending a settings document followed
 * by a RemoveFiles action. The manager's completion result and errors are passed straight through
 * to this handler's own events. Each call to vSendOnlineHandlerRequest subscribes both handlers
 * before the actions are prepared.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Dalvonia.CommonTypes;
using DalvoniaSharedLib;
using ZetaLongPaths;

namespace Dalvonia
{
    public class RemoveFile : OnlineHandlerBase
    {
        public override event OnlineHandlerBase.OnlineHandlerActionProgress OnlineHandlerActionProgressEvent;
        public override event OnlineHandlerBase.OnlineHandlerActionComplete OnlineHandlerActionCompleteEvent;
        public override event OnlineHandlerBase.OnlineHandlerError OnlineHandlerErrorEvent;
        private List<string> _lstRemovedFiles;

        /// <summary>
        /// The list is held by reference and read when the request is built, not at construction.
        /// </summary>
        public RemoveFile(List<string> lstRemovedFiles)
        {
            _lstRemovedFiles = lstRemovedFiles;
        }
        public override void vSendOnlineHandlerRequest(MachineInfo oMachineInfo)
        {
            oDalvoniaManager.MetaFunctionCompleteEvent += new SharedEvents.MetaFunctionsCompleteDelegate(oDalvoniaManager_MetaFunctionCompleteEvent);
            oDalvoniaManager.ErrorOccurred += new SharedEvents.ErrorDelegate(oDalvoniaManager_ErrorOccurred);
            oDalvoniaManager.vPrepareActions(new[] { xDocCreateSettingsXMLforOMCall(null, false, false, oMachineInfo), xDocCreateSkipFileXML(oMachineInfo) }, true);
        }

        public override bool bComparePolicy(XmlNode xNodeData)
        {
            // Policy comparison is not available for this handler and always throws.
            throw new NotSupportedException();
        }

        private void oDalvoniaManager_ErrorOccurred(DalvoniaErrorCodes errorCode, string errorMessage)
        {
            OnlineHandlerErrorEvent(errorCode, errorMessage);
        }

        private void oDalvoniaManager_MetaFunctionCompleteEvent(string sMetaActionResult)
        {
            OnlineHandlerActionCompleteEvent(sMetaActionResult);
        }

        /// <summary>
        /// Reports ready (true) only when no lock file exists at the given path.
        /// </summary>
        public override bool bCheckStatus(string sLockFilePath)
        {
            if (ZlpIOHelper.FileExists(sLockFilePath))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Builds a RemoveFiles action with one Path element per listed file, each carrying the
        /// path in a Path attribute. An empty list produces the action with no Path elements.
        /// </summary>
        private XmlDocument xDocCreateSkipFileXML(MachineInfo oMachineInfo)
        {
            string sFolderPath = CoreStaticMembers.oSettings.OnlinePurgeFolderPath;
            

            XmlDocument xdocMain = xmlDocBuildActionHeader("RemoveFiles", 4, "");

            XmlElement xlemParent = (XmlElement)xdocMain.SelectSingleNode("OnlineApi/Action");
            foreach (string file in _lstRemovedFiles)
            {
                XmlElement xSubElement = xdocMain.CreateElement("Path");
                xlemParent.AppendChild(xSubElement);
                XmlAttribute xChild = xdocMain.CreateAttribute("Path");
                xChild.Value = file;
                xSubElement.Attributes.Append(xChild);
            }

            return xdocMain;
        }
    }
}
