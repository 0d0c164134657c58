/*
 * Runs the global de-duplication check through the online manager and relays its results. The
 * first request subscribes seven manager events. Every request then queues three documents in
 * order: default settings, a "CheckDeDuplication" action naming the de-dup temp folder, and a
 * "MarkDeleted" action listing the paths in lstDeletedItems. Manager callbacks become the
 * handler's own events; for example, queue completion becomes an action-complete with the text
 * "DeDupQueComplete". Finished uploads produce both UploadFilesCompleteEvent and one progress
 * report.
 */
using System;
using DalvoniaSharedLib;
using System.Xml;
using ZetaLongPaths;
using Dalvonia.CommonTypes;
namespace Dalvonia 
{
    #region   GLOBAL DEDUP HANDLER  
    class GlobalDeDup : OnlineHandlerBase
    {
        public override event OnlineHandlerActionProgress OnlineHandlerActionProgressEvent;
        public override event OnlineHandlerActionComplete OnlineHandlerActionCompleteEvent;
        public override event OnlineHandlerError OnlineHandlerErrorEvent;
        public override event DeDuplicationCheckFailedDelegate DeDuplicationFailedEvent;
        public override event UploadFilesCompleteDelegate UploadFilesCompleteEvent;
        public override event OnlineHandlerWebDeletedFilesCompleteDelegate OnlineHandlerWebDeletedFilesCompleteEvent;
        public override event OnlineHandlerUserFlagsUpdated OnlineHandlerUserFlagsUpdatedEvent;
        public override event SharedEvents.RemoveItemDelegate RemoveDeletedItemEvent;

        /// <summary>
        /// Guards the subscriptions in vSendOnlineHandlerRequest so that repeated requests on one
        /// instance attach each handler only once.
        /// </summary>
        private bool bEventsSubscribed = false;

        /// <summary>
        /// The backed-up files gone from the machine, sent with the next check (MarkDeleted).
        /// </summary>
        public System.Collections.Generic.List<string> lstDeletedItems = new System.Collections.Generic.List<string>();

        #region PUBLIC METHODEZ

        public override void vSendOnlineHandlerRequest(MachineInfo oMachineInfo)
        {
            if (bEventsSubscribed == false)
            {
                bEventsSubscribed = true;
                oDalvoniaManager.FilesDeDuplicationCheck += new SharedEvents.DeDuplicationCheckDelegate(oDalvoniaManager_FilesDeDuplicationCheck);
                oDalvoniaManager.CheckDeDupQueCompleteEvent += new SharedEvents.CheckDeDpQueComplete(oDalvoniaManager_CheckDeDupQueCompleteEvent);
                oDalvoniaManager.UploadMultiFilesComplete += new SharedEvents.MultiFilesCompleteDelegate(oDalvoniaManager_UploadMultiFilesComplete);
                oDalvoniaManager.WebDeletedFilesCompleteEvent += new SharedEvents.WebDeletedFilesComplete(oDalvoniaManager_WebDeletedFilesCompleteEvent);
                oDalvoniaManager.UserFlagsUpdateEvent += new SharedEvents.UserFlagsUpdate(oDalvoniaManager_UserFlagsUpdateEvent);
                oDalvoniaManager.ErrorOccurred += new SharedEvents.ErrorDelegate(oDalvoniaManager_ErrorOccurred);
                oDalvoniaManager.RemoveItemEvent += ODalvoniaManager_RemoveItemEvent;
            }
            // lstDeletedItems is read when the MarkDeleted document is built here and is not
            // cleared. The same paths therefore go out with each later request unless the caller
            // changes the list.
            oDalvoniaManager.vPrepareActions(new XmlDocument[] { xDocCreateSettingsXMLforOMCall(null, false, false), xDocCreateDeDupActionXML(), xDocCreateDeletedActionXML() }, true);
        }

        private void ODalvoniaManager_RemoveItemEvent(string filePath, string guid)
        {
            // The null-conditional call lets a removal pass through even when nothing is
            // subscribed.
            RemoveDeletedItemEvent?.Invoke(filePath, guid);
        }

        private void oDalvoniaManager_UserFlagsUpdateEvent(int nFlags)
        {
            OnlineHandlerUserFlagsUpdatedEvent.Invoke(nFlags);
        }

        private void oDalvoniaManager_WebDeletedFilesCompleteEvent(System.Collections.Generic.List<string> lstWebDeletedFiles)
        {
            OnlineHandlerWebDeletedFilesCompleteEvent(lstWebDeletedFiles);
        }

        private void oDalvoniaManager_CheckDeDupQueCompleteEvent()
        {
            OnlineHandlerActionCompleteEvent("DeDupQueComplete");
        }

        private void oDalvoniaManager_FilesDeDuplicationCheck(string[] filesName, DalvoniaErrorCodes[] errorCode, string[] sArrFilesGUIDz, string[] sArrFilesIDzFromServer)
        {
            // The trailing false is passed with every de-dup result relayed by this handler.
            DeDuplicationFailedEvent(filesName, errorCode, sArrFilesGUIDz, sArrFilesIDzFromServer, false);
        }
        #endregion

        #region EVENTS

        /// <summary>
        /// Upload results go to subscribers first. Then a single progress report follows, with
        /// state ePG_UploadSucceded and 100 percent, named after the first uploaded file.
        /// </summary>
        private void oDalvoniaManager_UploadMultiFilesComplete(UploadedFileInfo[] filesName, DalvoniaErrorCodes[] errorCode)
        {
            CoreStaticMembers.ologger.LogToFile("oDalvoniaManager_UploadMultiFilesComplete - ENTER");
            UploadFilesCompleteEvent(filesName, errorCode);
            // Both branches fill the report the same way; only nFilesCount differs (1 here, the
            // array length otherwise). filesName must therefore hold at least one entry, since
            // index 0 is read in both.
            if (filesName.Length == 1)
            {
                BackupProgressInfo oBackupProgressInfo = new BackupProgressInfo();
                // File names arrive Base64-encoded; the decoded full path gives the short name
                // through ZlpPathHelper.
                oBackupProgressInfo.sFullFileName = sDecodeFrom64(filesName[0].sFileName);
                oBackupProgressInfo.sFileName = ZlpPathHelper.GetFileNameFromFilePath(oBackupProgressInfo.sFullFileName);
                oBackupProgressInfo.enumProgressState = BackupProgressState.ePG_UploadSucceded;
                oBackupProgressInfo.dFileProgressPercentage = 100;
                oBackupProgressInfo.nFilesCount = 1;
                this.OnlineHandlerActionProgressEvent(oBackupProgressInfo);
            }
            else
            {
                BackupProgressInfo oBackupProgressInfo = new BackupProgressInfo();
                oBackupProgressInfo.sFullFileName = sDecodeFrom64(filesName[0].sFileName);
                oBackupProgressInfo.sFileName = ZlpPathHelper.GetFileNameFromFilePath(oBackupProgressInfo.sFullFileName);
                oBackupProgressInfo.enumProgressState = BackupProgressState.ePG_UploadSucceded;
                oBackupProgressInfo.dFileProgressPercentage = 100;
                oBackupProgressInfo.nFilesCount = filesName.Length;
                this.OnlineHandlerActionProgressEvent(oBackupProgressInfo);
            }
        }

        /// <summary>
        /// Reads Base64 text as UTF-8; for example, "YS50eHQ=" gives "a.txt". Text that is not
        /// valid Base64 makes Convert.FromBase64String throw FormatException.
        /// </summary>
        private string sDecodeFrom64(string encodedData)
        {
            byte[] encodedDataAsBytes = Convert.FromBase64String(encodedData);
            return System.Text.Encoding.UTF8.GetString(encodedDataAsBytes);
        }

        private void oDalvoniaManager_UploadComplete(string fileName, bool succeded, DalvoniaErrorCodes errorCode)
        {
        }

        private void oDalvoniaManager_ErrorOccurred(DalvoniaErrorCodes errorCode, string errorMessage)
        {
            OnlineHandlerErrorEvent(errorCode, errorMessage);
        }

        public override bool bComparePolicy(XmlNode xNodeData)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region PRIVATE METHODEZ

        /// <summary>
        /// Builds the check action with the configured de-dup temp folder as its only payload.
        /// Failures are logged and yield null or a header-only document.
        /// </summary>
        private XmlDocument xDocCreateDeDupActionXML()
        {
            XmlDocument xDocAction = null;
            try
            {
                xDocAction = xmlDocBuildActionHeader("CheckDeDuplication", 1, "");
                XmlElement xElementActionRoot = (XmlElement)xDocAction.SelectSingleNode("OnlineApi/Action");

                XmlElement xELementMetaActionMetadata = xDocAction.CreateElement("DeDupTempDirDirectory");
                xELementMetaActionMetadata.InnerText = CoreStaticMembers.oSettings.DeDupTempFolderPath;
                xElementActionRoot.AppendChild(xELementMetaActionMetadata);
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogToFile("GlobalDeDup --- sCreateDeDupActionXML Exception ::: " + ex.Message, JalteTra.LogActionStatus.STATUS_FAILED, JalteTra.LogActionType.TYPE_FILE);
            }
            return xDocAction;
        }

        /// <summary>
        /// The "MarkDeleted" action: one Path element (Path attribute) for each file of lstDeletedItems.
        /// </summary>
        private XmlDocument xDocCreateDeletedActionXML()
        {
            // Unlike the other builders, this one has no try/catch. An exception here leaves
            // vSendOnlineHandlerRequest before vPrepareActions is called.
            XmlDocument xDocAction = xmlDocBuildActionHeader("MarkDeleted", 4, "");
            foreach (string sPath in lstDeletedItems)
                ((XmlElement)xDocAction.SelectSingleNode("OnlineApi/Action").AppendChild(xDocAction.CreateElement("Path"))).SetAttribute("Path", sPath);
            return xDocAction;
        }

        #endregion
    }
    #endregion
}
