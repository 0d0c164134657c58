using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using Backrack;
using Dalvonia.CommonTypes;
using Dalvonia.DataXMlHandler;
using Dalvonia.Versioning;
using Dalvonia.xDeltaManager;
using DalvoniaSharedLib;
using JalteTra;
using VSSManager;
using ZetaLongPaths;

namespace Dalvonia.BackupManager
{
    /// <summary>
    /// The backup agent's engine: its worker runs one pass at start, then one each time RunBackup
    /// wakes it or the configured backup interval passes, until Abort. A file whose extension is in
    /// ForcedVssExt is read through the VSS snapshot (EnableVSS), released at the end of the pass.
    /// </summary>
    internal partial class BackupManager
    {
        public delegate void BackupManagerErrorOcurred(DalvoniaErrorCodes errorCode, string errorMessage);
        public event BackupManagerErrorOcurred BackupManagerErrorOcurredEvent = delegate { };

        private readonly BackgroundWorker oBackupManagerWorker = new BackgroundWorker();
        private Thread workerThread;
        private readonly object _backupThreadLock = new object();
        private Thread _backupThread;
        private Thread _SyncBackupThread;
        private EventWaitHandle eventRunBackupNow = new AutoResetEvent(false);
        private readonly EventWaitHandle eventAbort = new ManualResetEvent(false);
        public bool bBackupManagerCompleted = false;
        private bool bBackupManagerAborted = false;
        private long nConsumedFilesCount = 0;
        private UpdateBackupDate oUpdateBackupDate;
        private readonly GlobalDeDup oGlobalDeDup = new GlobalDeDup();

        /// <summary>
        /// m_flags bit of an item kept in cold storage (VerifyBlockLevelSingleFileStorage reads it).
        /// </summary>
        private const ulong ColdStorageFlag = 262144ul;

        /// <summary>
        /// The versioning flags of each file this pass sends, recorded once the server has it.
        /// </summary>
        private readonly Dictionary<string, VersioningInfoEx> _sentItems = new Dictionary<string, VersioningInfoEx>();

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
            oGlobalDeDup.RemoveDeletedItemEvent += (sPath, sGuid) => CoreStaticMembers.oVersioningManager.RemoveItem(sPath);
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
        /// the de-duplication folder, and sends them (GlobalDeDup) with the backed-up files the scan no longer found.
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
            oGlobalDeDup.lstDeletedItems = CoreStaticMembers.oVersioningManager.GetUnconsumedItems();

            CoreStaticMembers.oCurrentBackupManagerState = BackupManagerStatus.Uploading;
            Directory.CreateDirectory(settings._DalvoniaPaths.DeDupTempFolderPath);
            ColdStorageValidator coldStorageValidator = new ColdStorageValidator(settings._DalvoniaPaths.DataXMLPath);
            int nQueued = 0;
            bool bVssUsed = false;
            foreach (IZlpFileSystemInfo item in backupList.Entries)
            {
                if (!(item is ZlpFileInfo))
                    continue;
                // Recorded as it was when queued: a change made while the pass uploads is sent next pass.
                FileInfo scanned = new FileInfo(item.FullName);
                VersioningInfoEx sent = new VersioningInfoEx { m_sItemFullPath = item.FullName, m_lSize = scanned.Length, m_lModified = scanned.LastWriteTimeUtc.Ticks };
                XmlDocument xItem = new XmlDocument();
                XmlElement xQueued = (XmlElement)xItem.AppendChild(xItem.CreateElement("DeDupItem"));
                xQueued.SetAttribute("Path", item.FullName);
                string sReadPath = item.FullName;
                if (settings.EnableVSS() && HasExtension(item.FullName, settings._Configurations.ForcedVssExt))
                {
                    VSSSnapshotManager.GetInstance().SetLog(CoreStaticMembers.ologger);
                    bVssUsed = true;
                    string sVssPath;
                    if (VSSSnapshotManager.GetInstance().GetVssVolumePath(item.FullName, out sVssPath))
                    {
                        sReadPath = sVssPath;
                        xQueued.SetAttribute("Upload", sVssPath);
                        CoreStaticMembers.ologger.LogToFile("Reading " + item.FullName + " through the VSS snapshot path " + sVssPath);
                    }
                    else
                        CoreStaticMembers.ologger.LogToFile("No VSS snapshot path for " + item.FullName + ", reading it directly");
                }
                ulong nFlags = 0;
                if (Settings.ValidateColdStorageitem(coldStorageValidator.IsColdStorageFile(item.FullName, !settings._Configurations.DontFollowJunctions)))
                {
                    xQueued.SetAttribute("ColdStorage", "1");
                    nFlags |= ColdStorageFlag;
                }
                else if (IsBlockLevelFile(item.FullName))
                {
                    if (!bQueueBlockLevel(xQueued, item.FullName, sReadPath))
                        continue;
                    nFlags |= VersioningManager.BlockLevelFlag;
                }
                if (settings._Configurations.EnbaleHybridBackup && !string.IsNullOrEmpty(settings._Configurations.HybridBackupFolder))
                    vCopyToHybrid(item.FullName, sReadPath, settings._Configurations.HybridBackupFolder);
                sent.m_flags = nFlags;
                _sentItems[item.FullName] = sent;
                xItem.Save(Path.Combine(settings._DalvoniaPaths.DeDupTempFolderPath, Guid.NewGuid().ToString("N") + ".xml"));
                nQueued++;
            }
            CoreStaticMembers.ologger.LogToFile("Backup pass: " + nConsumedFilesCount + " item(s) scanned, " + nQueued + " to send, " + oGlobalDeDup.lstDeletedItems.Count + " deleted on the machine");
            if ((nQueued > 0 || oGlobalDeDup.lstDeletedItems.Count > 0) && !bBackupManagerAborted)
                oGlobalDeDup.vSendOnlineHandlerRequest(null);
            if (bVssUsed)
                VSSSnapshotManager.GetInstance().DisposeSnapshot();
            CoreStaticMembers.oVersioningManager.Save();
            CoreStaticMembers.oCurrentBackupManagerState = BackupManagerStatus.Idle;
            CoreStaticMembers.ologger.LogToFile("Backup pass ended", LogActionStatus.Normal, LogActionType.StateChanged);
        }

        /// <summary>
        /// A file named in the settings' BlockLevelFiles, or whose extension is in BlockLevelExt (';'-separated, dots optional).
        /// </summary>
        private static bool IsBlockLevelFile(string sPath)
        {
            Configurations config = Settings.GetInstance()._Configurations;
            if (config.BlockLevelFiles != null && config.BlockLevelFiles.Exists(f => string.Equals(f, sPath, StringComparison.OrdinalIgnoreCase)))
                return true;
            return HasExtension(sPath, config.BlockLevelExt);
        }

        /// <summary>
        /// The file's extension is in the ';'-separated list (dots optional).
        /// </summary>
        private static bool HasExtension(string sPath, string sExtensions)
        {
            string sExt = Path.GetExtension(sPath).TrimStart('.');
            return sExt != "" && (sExtensions ?? "").Split(';').Any(e => string.Equals(e.Trim().TrimStart('.'), sExt, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Without a local base, the file becomes the base and is sent whole; otherwise its xdelta3 delta
        /// against the base is sent. False when the delta cannot be made (the file waits for the next pass).
        /// </summary>
        private static bool bQueueBlockLevel(XmlElement xQueued, string sPath, string sReadPath)
        {
            string sBase = xdeltaManager.GetBaseFilePath(sPath);
            string sUpload = sBase;
            if (File.Exists(sBase))
                sUpload = xdeltaManager.CreateDelta(sBase, sReadPath);
            else
            {
                Directory.CreateDirectory(Path.GetDirectoryName(sBase));
                File.Copy(sReadPath, sBase, true);
            }
            if (sUpload == null)
                return false;
            xQueued.SetAttribute("BlockLevel", sUpload == sBase ? "base" : "delta");
            xQueued.SetAttribute("Upload", sUpload);
            xQueued.SetAttribute("Size", new FileInfo(sPath).Length.ToString());
            return true;
        }

        /// <summary>
        /// The hybrid copy: &lt;hybrid folder&gt;/&lt;the server's path of the file&gt;, as the hybrid restore reads it.
        /// </summary>
        private static void vCopyToHybrid(string sPath, string sReadPath, string sHybridFolder)
        {
            try
            {
                string sCopy = Path.Combine(sHybridFolder, DalvoniaManager.sGetRemotePath(sPath));
                Directory.CreateDirectory(Path.GetDirectoryName(sCopy));
                File.Copy(sReadPath, sCopy, true);
                File.SetLastWriteTimeUtc(sCopy, File.GetLastWriteTimeUtc(sPath));
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("Hybrid copy of " + sPath + " failed", ex);
            }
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
                // A block-level base the server did not get is made again next time.
                File.Delete(xdeltaManager.GetBaseFilePath(sPath));
                CoreStaticMembers.ologger.LogError("Backup of " + sPath + " failed: " + code);
                return;
            }
            VersioningInfoEx sent;
            if (_sentItems.TryGetValue(sPath, out sent))
                CoreStaticMembers.oVersioningManager.SetBackedUp(sent);
            CoreStaticMembers.ologger.LogToFile("Backed up " + sPath + ": " + sHow);
        }
    }
}
