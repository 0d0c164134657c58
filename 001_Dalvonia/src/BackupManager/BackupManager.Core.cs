using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using Backrack;
using Dalvonia.CommonTypes;
using Dalvonia.DataXMlHandler;
using Dalvonia.Versioning;
using DalvoniaSharedLib;
using JalteTra;
using ZetaLongPaths;

namespace Dalvonia.BackupManager
{
    /// <summary>
    /// The backup agent's engine: its worker runs one pass at start, then one each time RunBackup
    /// wakes it or the configured backup interval passes, until Abort.
    /// </summary>
    internal partial class BackupManager
    {
        public delegate void BackupManagerErrorOcurred(DalvoniaErrorCodes errorCode, string errorMessage);
        public event BackupManagerErrorOcurred BackupManagerErrorOcurredEvent = delegate { };

        private readonly BackgroundWorker oBackupManagerWorker = new BackgroundWorker();
        private Thread workerThread;
        private readonly object _backupThreadDict = new object();
        private Thread _backupThread;
        private Thread _SyncBackupThread;
        private EventWaitHandle eventRunBackupNow = new AutoResetEvent(false);
        private readonly EventWaitHandle eventAbort = new ManualResetEvent(false);
        public bool bBackupManagerCompleted = false;
        private bool bBackupManagerAborted = false;
        private long nConsumedFilesCount = 0;
        private UpdateBackupDate oUpdateBackupDate;
        private readonly GlobalDeDup oGlobalDeDup = new GlobalDeDup();

        public BackupManager()
        {
            oBackupManagerWorker.DoWork += OnBackupManager_DoWork;
            oBackupManagerWorker.RunWorkerCompleted += OnBackupManager_Completed;
            oGlobalDeDup.DeDuplicationFailedEvent += oGlobalDeDup_DeDuplicationFailedEvent;
            oGlobalDeDup.UploadFilesCompleteEvent += oGlobalDeDup_UploadFilesCompleteEvent;
            oGlobalDeDup.OnlineHandlerActionProgressEvent += info => CoreStaticMembers.ologger.LogToFile("Uploaded " + ((BackupProgressInfo)info).nFilesCount + " file(s), the first " + ((BackupProgressInfo)info).sFullFileName);
            oGlobalDeDup.OnlineHandlerActionCompleteEvent += s => CoreStaticMembers.ologger.LogToFile("GlobalDeDup: " + s);
            oGlobalDeDup.OnlineHandlerErrorEvent += (code, message) => CoreStaticMembers.ologger.LogError("GlobalDeDup failed: " + code + " " + message);
            oGlobalDeDup.OnlineHandlerWebDeletedFilesCompleteEvent += files => CoreStaticMembers.ologger.LogToFile("Deleted on the web: " + files.Count);
            oGlobalDeDup.OnlineHandlerUserFlagsUpdatedEvent += flags => CoreStaticMembers.ologger.LogToFile("User flags: " + flags);
        }

        public CommonTypes.BackupManagerStatus State
        {
            get { return CoreStaticMembers.oCurrentBackupManagerState; }
        }

        public void Start()
        {
            oBackupManagerWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Ends the running pass (the scan stops at the next item) and the worker.
        /// </summary>
        public void Abort()
        {
            bBackupManagerAborted = true;
            SearchDir.bCancle = true;
            eventAbort.Set();
        }

        private void DoBackup()
        {
            Settings settings = Settings.GetInstance();
            CoreStaticMembers.oVersioningManager = new VersioningManager(Path.Combine(settings._DalvoniaPaths.DataFolderPath, "Versioning.xml"));
            while (!bBackupManagerAborted)
            {
                vBackupPass();
                int nWait = settings._Configurations.EnableBackupInterval ? settings._Configurations.BackupInterval * 60000 : Timeout.Infinite;
                if (WaitHandle.WaitAny(new WaitHandle[] { eventAbort, eventRunBackupNow }, nWait) == 0)
                    break;
            }
            CoreStaticMembers.ologger.LogToFile("Backup manager stopped");
        }

        /// <summary>
        /// Scans each selected folder, queues the files that changed since they were last backed up in
        /// the de-duplication folder, and sends them (GlobalDeDup).
        /// </summary>
        private void vBackupPass()
        {
            Settings settings = Settings.GetInstance();
            CoreStaticMembers.ologger.LogToFile("Backup pass started", LogActionStatus.Normal, LogActionType.StateChanged);
            CoreStaticMembers.oCurrentBackupManagerState = BackupManagerStatus.Scanning;
            VerifyBlockLevelFilesStorage();
            BackupList backupList = new BackupList();
            DataXMLHandler.nPopulatedCount = 0;
            foreach (DataXMLHandler.SelectedFolder folder in DataXMLHandler.LoadSelection(settings._DalvoniaPaths.DataXMLPath))
            {
                SearchDir search = new SearchDir(folder.Path, backupList);
                search.oScanOption = new Scanner.ScanOptions(folder.ExcludedChildren);
                foreach (string child in folder.ExcludedChildren)
                    search.AddExcludedChild(child);
                search.AddExcludedExtensions(folder.ExcludedExtensions);
                search.AddIncludedExtensions(folder.IncludedExtensions);
                search.StartSearching();
                if (bBackupManagerAborted)
                    return;
            }
            nConsumedFilesCount = DataXMLHandler.nPopulatedCount;

            CoreStaticMembers.oCurrentBackupManagerState = BackupManagerStatus.Uploading;
            Directory.CreateDirectory(settings._DalvoniaPaths.DeDupTempFolderPath);
            int nQueued = 0;
            ColdStorageValidator coldVal = new ColdStorageValidator(settings._DalvoniaPaths.DataXMLPath);
            foreach (IZlpFileSystemInfo item in backupList.Entries)
            {
                if (!(item is ZlpFileInfo))
                    continue;
                XmlDocument xItem = new XmlDocument();
                ((XmlElement)xItem.AppendChild(xItem.CreateElement("DeDupItem"))).SetAttribute("Path", item.FullName);
                vPrepareItem(xItem.DocumentElement, coldVal);
                xItem.Save(Path.Combine(settings._DalvoniaPaths.DeDupTempFolderPath, Guid.NewGuid().ToString("N") + ".xml"));
                nQueued++;
            }
            CoreStaticMembers.ologger.LogToFile("Backup pass: " + nConsumedFilesCount + " item(s) scanned, " + nQueued + " to send");
            if (nQueued > 0 && !bBackupManagerAborted)
                oGlobalDeDup.vSendOnlineHandlerRequest(null);
            vEndPass();
            CoreStaticMembers.oVersioningManager.Save();
            CoreStaticMembers.oCurrentBackupManagerState = BackupManagerStatus.Idle;
            CoreStaticMembers.ologger.LogToFile("Backup pass ended", LogActionStatus.Normal, LogActionType.StateChanged);
        }

        private void oGlobalDeDup_DeDuplicationFailedEvent(string[] files, DalvoniaErrorCodes[] codes, string[] fileGuids, string[] serverIds, bool bRetry)
        {
            for (int i = 0; i < files.Length; i++)
                vFileSent(files[i], codes[i], "already held by the server as " + serverIds[i]);
        }

        private void oGlobalDeDup_UploadFilesCompleteEvent(UploadedFileInfo[] files, DalvoniaErrorCodes[] codes)
        {
            for (int i = 0; i < files.Length; i++)
                vFileSent(Encoding.UTF8.GetString(Convert.FromBase64String(files[i].sFileName)), codes[i], "uploaded");
        }

        private void vFileSent(string sPath, DalvoniaErrorCodes code, string sHow)
        {
            if (code != DalvoniaErrorCodes.Success)
            {
                CoreStaticMembers.ologger.LogError("Backup of " + sPath + " failed: " + code);
                return;
            }
            CoreStaticMembers.oVersioningManager.SetBackedUp(sPath, nPassFlags(sPath));
            CoreStaticMembers.ologger.LogToFile("Backed up " + sPath + ": " + sHow);
        }
    }
}
