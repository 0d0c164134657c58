using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Dalvonia.CommonTypes;
using DalvoniaListViewLib;
using DalvoniaSharedLib;
using JalteTra;
using QuavaNix;
using ZetaLongPaths;

namespace Dalvonia
{
    public partial class RestoreForm
    {
        ManualResetEvent _abortEvent = new ManualResetEvent(false);
        ManualResetEvent _retryEvent = new ManualResetEvent(false);
        ManualResetEvent _eventProcessingOnlineError = new ManualResetEvent(false);
        List<string> _restoreNames = new List<string>();
        Dictionary<ulong, int> _restoreStatusCount = new Dictionary<ulong, int>();
        Dictionary<ulong, ProgressBytes> _currentFilesProgress = new Dictionary<ulong, ProgressBytes>();
        DateTime _lastProgress;
        DateTime _restoreStartTime;
        readonly object _lockVerify = new object(), _feederLock = new object(), next_click_lock = new object(), _globalDownloadEventsLock = new object(), _ndownloadcountlock = new object();
        List<ulong> _currentDownloadBatchFinishedIDs = new List<ulong>();
        Dictionary<string, List<int>> _lastNonConfirmedIDs = new Dictionary<string, List<int>>();
        List<ulong> _csAbortFiles = new List<ulong>();
        string sRestoreHybridCredentialsUsername;
        string sRestoreHybridCredentialsPassword;
        bool ContinueOldCSRestore = false;

        public event RestoreStartedDelegate RestoreStartedEvent;

        /// <summary>
        /// The restored files of the last restore and their outcome.
        /// </summary>
        static string RestoreLogPath
        {
            get { return System.IO.Path.Combine(Settings.GetInstance()._DalvoniaPaths.LogsFolder, "Restore.log"); }
        }

        void btnHybridChange_Click(object sender, EventArgs e)
        {
            using (QuavaNix.HybridLocationSelector selector = new QuavaNix.HybridLocationSelector(txtResOptHybridPath.Text, sRestoreHybridCredentialsEnabled, sRestoreHybridCredentialsUsername, sRestoreHybridCredentialsPassword))
            {
                selector.ShowDialog(this);
                txtResOptHybridPath.Text = selector.HybridLocationPath;
                sRestoreHybridCredentialsEnabled = selector.HybridCredentialsEnabled;
                sRestoreHybridCredentialsUsername = selector.HybridCredentialsUsername;
                sRestoreHybridCredentialsPassword = selector.HybridCredentialsPassword;
            }
        }

        void ckbResOptHybrid_CheckedChanged(object sender, EventArgs e)
        {
            btnHybridChange.Enabled = ckbResOptHybrid.Checked;
            btnHybridChange.BackColor = Theme.ThemeLoader.GetColor(btnHybridChange.Enabled ? Theme.ColorIds.Orange_BackColor : Theme.ColorIds.Peach_BackColor);
        }

        void DateRangeOptionChanged(object sender, EventArgs e)
        {
            ckbRangeFrom.Enabled = ckbRangeTo.Enabled = rdbUseLastBackupDate.Enabled = rdbUseLastModDate.Enabled = ckbEnableDateRange.Checked;
            dateTimePickFrom.Enabled = ckbEnableDateRange.Checked && ckbRangeFrom.Checked;
            dateTimePickTo.Enabled = ckbEnableDateRange.Checked && ckbRangeTo.Checked;
        }

        /// <summary>
        /// A click in the versions column (the file's versions, the current one included) lists its
        /// older versions; choosing one restores that version alone.
        /// </summary>
        void myListView1_MouseClick(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo hit = myListView1.HitTest(e.Location);
            MyListViewItem item = hit.Item as MyListViewItem;
            XmlNode xMessage;
            if (item == null || item.IsFolder || hit.SubItem == null || item.SubItems.IndexOf(hit.SubItem) != _versions.Index || Convert.ToInt32(hit.SubItem.Text) < 2
                || MetaFunctionHandler.Call(_UserInfo.Server, out xMessage, "Action", "ListVersionsForDownload", "AccountEmail", _UserInfo.UserName,
                    "AccountPassWord", _UserInfo.Password, "GUID", _UserInfo.GUID, "Path", item.ItemPath) != DalvoniaErrorCodes.Success)
                return;
            ContextMenuStrip menu = new ContextMenuStrip();
            foreach (XmlNode xVersion in xMessage.SelectNodes("Versions/Version"))
            {
                FileVersion version = new FileVersion { SelectedFile = item.ItemPath, VersionNumber = Convert.ToInt32(xVersion.Attributes["Number"].Value) };
                menu.Items.Add(DateTime.FromFileTimeUtc(Convert.ToInt64(xVersion.Attributes["B_Date"].Value)).ToLocalTime().ToString("g"), null, (s, a) =>
                {
                    _fileVersion = version;
                    IsVersionRestore = true;
                    GotoPage(Pages.PageOption);
                });
            }
            menu.Show(myListView1, e.Location);
        }

        void RestoreForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_CurrentPage == Pages.PageProgress && !_bFormClosing && !AbortRestoreAndClose())
            {
                e.Cancel = true;
                return;
            }
            _bFormClosing = true;
        }

        /// <summary>
        /// The files twin of StartSQLPopulation: a new restore starts from clean counters.
        /// </summary>
        void StartPopulation(Dictionary<string, RestoreWorkers.RestoreMachineItemInfo> filesToPopulate, Dictionary<string, RestoreWorkers.RestoreMachineSQLItemInfo> SQLfilesToPopulate = null)
        {
            _abortEvent.Reset();
            _retryEvent.Reset();
            _bPopulationAborted = false;
            _totalItemsFinished = _totalSizeProcessed = _totalFailedCount = _totalFilesCount = _totalRestoreSize = _downloadSpeed = 0;
            _currentDownloadBytes = _currentCopyBytes = _currentDBRestoredBytes = 0;
            _currentFilesProgress.Clear();
            _restoreStatusCount.Clear();
            _restoreStartTime = DateTime.Now;
            _RestoreLogger = new Logger("Restore", new LogSettings(true, LogActionType.WriteToFile, RestoreLogPath, false, true, true));
            StartSQLPopulation(SQLfilesToPopulate, filesToPopulate);
        }

        /// <summary>
        /// After population: feeds the downloads (cold storage: as the server readies the files),
        /// waits until every file is restored or the restore is aborted, then fills the finish page.
        /// </summary>
        void StartRestore()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(string.Empty);
            _restoreFinishEvent = new GCountdownEvent(FilesRestore ? _restoreWorker.GetRestoreFilesCount() - _restoreWorker.GetFinishedItemsCount() : 1);
            if (_restoreWorker.bIsColdStorageRestore)
            {
                ColdStorageCheckListElapsed(null, null);
            }
            else
            {
                _downloadFeederThread = new Thread(DownloadFeeder) { Name = "DownloadFeeder", IsBackground = true };
                _downloadFeederThread.Start();
            }
            WaitHandle.WaitAny(new WaitHandle[] { _restoreFinishEvent.GetHandle(), _abortEvent });
            _restoreWorker.AbortWorker(true);
            FinalizeRestore();
        }

        /// <summary>
        /// Downloads the restore list in batches of MAX_FILES_PER_DOWNLOAD; current files found in the
        /// hybrid folder (its layout: drive letter, then the path; it holds no older versions) go
        /// with the first batch without a download. A batch stopped by a connection error goes again, without the files it
        /// finished, when Retry sets _retryEvent.
        /// </summary>
        void DownloadFeeder()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(string.Empty);
            Dictionary<ulong, RestoreFileInfoItem> hybridList = new Dictionary<ulong, RestoreFileInfoItem>();
            List<RestoreWorkers.DownloadFileInfo> downloadList = new List<RestoreWorkers.DownloadFileInfo>();
            foreach (ulong key in _restoreWorker.GetRestoreListKeys().Where(k => !_restoreWorker.IsItemRestoreFinished(k)))
            {
                RestoreFileInfoItem item = _restoreWorker.GetItemInRestoreListByID(key);
                string sHybridFile = System.IO.Path.Combine(_restoreWorker.Options.sHybridLocation ?? string.Empty, item.FilePath);
                if (_restoreWorker.Options.sRestoreHybrid && !item.IsOlderVersion && !item.IsBlockSource && !item.IsBlockFile && File.Exists(sHybridFile))
                {
                    item.TempCacheLocation = sHybridFile;
                    hybridList[key] = item;
                }
                else
                {
                    item.TempCacheLocation = _restoreWorker.Options.sDownloadCacheFolder + key;
                    downloadList.Add(new RestoreWorkers.DownloadFileInfo { sURL = item.DownloadURL, fileID = key, size = item.FileSizeCompressed, sDownloadDestination = item.TempCacheLocation });
                }
                _restoreWorker.AddOrUpdateItemInRestoreList(key, item, true);
            }
            Settings settings = Settings.GetInstance();
            settings._Configurations.TempServiceURL = _restoreWorker.TempServer;
            for (int i = 0; (i == 0 || i < downloadList.Count) && !IsAbort(); i += RestoreWorkers.MAX_FILES_PER_DOWNLOAD)
            {
                List<RestoreWorkers.DownloadFileInfo> batch = downloadList.Skip(i).Take(RestoreWorkers.MAX_FILES_PER_DOWNLOAD).ToList();
                Dictionary<ulong, RestoreFileInfoItem> hybrid = i == 0 ? hybridList : null;
                int nWaitRetVal;
                do
                {
                    _downloadHandler = new DownloadHandler { IsRestore = true, IsRemoteRestore = _restoreWorker.IsRemoteRestore, MultiThreadedDownload = _restoreWorker.MultiThreadedDownload };
                    _downloadHandler.SetSettings(settings);
                    _downloadHandler.eventDownloadComplete += DownloadComplete;
                    _downloadHandler.eventDownloadProgress += DownloadProgress;
                    _downloadHandler.eventDownloadError += DownloadError;
                    _downloadHandler.ReportSpeedEvent += UpdateDownloadSpeed;
                    lock (_ndownloadcountlock)
                    {
                        _ncdownloadCount = batch.Count;
                    }
                    _downloadBatchEvent = new GCountdownEvent(batch.Count + (hybrid == null ? 0 : hybrid.Count));
                    Dictionary<ulong, RestoreFileInfoItem> batchHybrid = hybrid;
                    _downloadThread = new Thread(() => DoDownload(batch, batchHybrid)) { Name = "Download", IsBackground = true };
                    _downloadThread.Start();
                    nWaitRetVal = WaitHandle.WaitAny(new WaitHandle[] { _downloadBatchEvent.GetHandle(), _retryEvent, _abortEvent });
                    _downloadHandler.vDownloadAbort(true);
                    if (_downloadThread.IsAlive)
                    {
                        _downloadThread.Abort();
                        _downloadThread.Join();
                    }
                    hybrid = null;
                    lock (DownloadFinishLock)
                    {
                        batch.RemoveAll(f => _currentDownloadBatchFinishedIDs.Contains(f.fileID));
                        _currentDownloadBatchFinishedIDs.Clear();
                    }
                    _retryEvent.Reset();
                    lock (_restoreNames)
                    {
                        _restoreNames.Clear();
                    }
                } while (nWaitRetVal == 1);
            }
        }

        void SetCalculatingState()
        {
            if (InvokeRequired)
            {
                Invoke(new SetCSCalculatingDelegate(SetCalculatingState));
                return;
            }
            Func<string, string> text = key => GHelper.GetResourceString(key, true);
            lblPanelProgressRestoreTitle.Text = lblRestoreFinishedPanelTitle.Text = text("RESTORE_TITLE");
            lblRestoreStatusTitle.Text = lblRestoreFinishedStatusTitle.Text = text("RESTORE_STATUS_TITLE");
            lblRestoredCountTitle.Text = lblRestoreFinishedRestoredTitle.Text = text("RESTORE_FILES_TITLE");
            lblRestoreSizeTitle.Text = lblRestoreFinishedSizeTitle.Text = text("RESTORE_SIZE_TITLE");
            lblRestoreSpeedTitle.Text = lblRestoreFinishedSpeedTitle.Text = text("RESTORE_SPEED_TITLE");
            lblFailedCountTitle.Text = lblRestoreFinishedFailedTitle.Text = text("RESTORE_FAILED_TITLE");
            btnAbortRestore.Text = text("RESTORE_BTN_ABORT");
            btnShowLog.Text = text("VIEW_LOG");
            btnFinish.Text = text("RESTORE_BTN_FINISH");
            lblFileNameStatus.Text = text("RESTORE_STATUS_READYING");
            lblRestoredFilesCount.Text = lblFailedCount.Text = string.Format(text("IDS_FILES_COUNT"), 0);
            lblRestoreSize.Text = lblRestoreSpeed.Text = text("IDS_NOT_AVAILABLE");
            lblRestoreProgress.Text = "0%";
            panelProgressBar.Width = 10;
        }

        /// <summary>
        /// Fills the finish page and the restore log. Files not restored, an aborted restore's
        /// unfinished ones included, count as failed.
        /// </summary>
        void FinalizeRestore()
        {
            if (_bFormClosing)
                return;
            if (InvokeRequired)
            {
                Invoke(_delFinalize ?? (_delFinalize = FinalizeRestore));
                return;
            }
            StopRetryTimer();
            StopColdStorageListTimer();
            if (_abortFilesTimer != null)
                _abortFilesTimer.Stop();
            HideNonBlockingErrorMessage();
            _restoreWorker.AbortWorker();
            ulong restored = 0, restoredSize = 0;
            foreach (ulong key in _restoreWorker.GetFinishedItemsKeys())
            {
                RestoreWorkers.FinishedItems item = _restoreWorker.GetFinishedItemById(key);
                _RestoreLogger.LogToFile(item.ItemPath + (item.IsSuccess ? "" : " " + item.ErrorCode), item.IsSuccess ? LogActionStatus.Normal : LogActionStatus.Failed, LogActionType.FILE);
                if (item.IsSuccess)
                {
                    restored++;
                    restoredSize += _restoreWorker.GetItemInRestoreListByID(key).FileSizeFlat;
                }
            }
            bool bAborted = IsAbort() || _bPopulationAborted;
            ulong failed = FilesRestore ? _totalFilesCount - restored : _totalFailedCount;
            int percent = _totalFilesCount == 0 ? (bAborted ? 0 : 100) : (int)(restored * 100 / _totalFilesCount);
            double seconds = (DateTime.Now - _restoreStartTime).TotalSeconds;
            string format = GHelper.GetResourceString("IDS_FILES_COUNT", true);
            _RestoreLogger.LogToFile(string.Format("Restored {0} of {1} files, {2} failed", restored, _totalFilesCount, failed));
            lblRestoreFinishedState.Text = GHelper.GetResourceString(bAborted ? "RESTORE_STATUS_ABORTED" : "RESTORE_FINISHED", true);
            if (!FilesRestore && _sSQLRestoreError != null)
                lblRestoreFinishedState.Text = _sSQLRestoreError;
            lblRestoreFinishedRestored.Text = string.Format(format, restored + "/" + _totalFilesCount);
            lblRestoreFinishedSize.Text = GHelper.SizeFormat(restoredSize);
            lblRestoreFinishedSpeed.Text = _currentDownloadBytes > 0 && seconds > 0 ? GHelper.SpeedFormat((ulong)(_currentDownloadBytes / seconds)) : GHelper.GetResourceString("IDS_NOT_AVAILABLE", true);
            lblRestoreFinishedFailed.Text = string.Format(format, failed);
            lblFinishProgressPercent.Text = percent + "%";
            panelFinishProgBar.Width = panalFinishProgBarContainer.Width * percent / 100;
            _progressSet = _progressSet ?? new RestoreProgress();
            _progressSet.progressState = RestoreProgressState.Idle;
            _progressSet.FinishedCount = restored;
            _progressSet.TotalCount = _totalFilesCount;
            _progressSet.FinishedSize = restoredSize;
            _progressSet.FailedCount = failed;
            _progressSet.ProgressPercentage = percent;
            _progressSet.LogPath = RestoreLogPath;
            IsVersionRestore = false;
            GotoPage(Pages.PageFinish);
        }

        void BtnAbortRestoreClick(object sender, EventArgs e)
        {
            if (AbortRestoreAndClose())
                lblFileNameStatus.Text = GHelper.GetResourceString("RESTORE_STATUS_ABORTING", true);
        }

        public bool ForceCloseUI(bool bAbortedByUser, bool bForceInvoke)
        {
            if (InvokeRequired)
                return (bool)Invoke(new ForceCloseUIDel(ForceCloseUI), bAbortedByUser, bForceInvoke);
            if (bAbortedByUser && !AbortRestoreAndClose())
                return false;
            _bFormClosing = true;
            Close();
            return true;
        }

        /// <summary>
        /// Asks whether to cancel the account's earlier cold-storage restore that the server still
        /// prepares, so that this one can start.
        /// </summary>
        bool IsForceCancelPreviousJobs()
        {
            if (InvokeRequired)
                return (bool)Invoke(new ShowPendingCSJobsDelegate(IsForceCancelPreviousJobs));
            return GHelper.GMessageBox(GHelper.GetResourceString("IDS_CS_PENDING_JOB", true), GHelper.GetResourceString("APP_TITLE", true),
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
        }

        /// <summary>
        /// Deletes the saved cold-storage restore job.
        /// </summary>
        void ClearCSData()
        {
            string sJobPath = Settings.GetInstance()._DalvoniaPaths.CSRestoreJobPath;
            if (ZlpIOHelper.DirectoryExists(sJobPath))
                ZlpIOHelper.DeleteDirectory(sJobPath, true);
        }

        void CheckStartCSAbortFilesTimer()
        {
            if (_abortFilesTimer == null)
            {
                _abortFilesTimer = new System.Timers.Timer(60000D);
                _abortFilesTimer.Elapsed += (s, e) => SendCSAbortFiles();
            }
            _abortFilesTimer.Start();
        }

        void AddCSFileToAbortList(ulong fileID)
        {
            lock (_csAbortFiles)
            {
                if (!_csAbortFiles.Contains(fileID))
                    _csAbortFiles.Add(fileID);
            }
        }

        /// <summary>
        /// Tells the server which cold-storage files of the jobs it need not prepare any more.
        /// </summary>
        void SendCSAbortFiles()
        {
            ulong[] ids;
            lock (_csAbortFiles)
            {
                ids = _csAbortFiles.ToArray();
            }
            MachineInfo info = _restoreWorker.GetMachineInfo();
            XmlNode xMessage;
            foreach (string jobID in _restoreWorker.sColdStorageJobIDs.Keys.ToList())
            {
                if (ids.Length == 0 || MetaFunctionHandler.Call(_restoreWorker.TempServer, out xMessage, "Action", "AbortColdStorageFiles", "AccountEmail", info.AccountEmail,
                        "AccountPassWord", info.AccountPassWord, "GUID", info.MachineGUID, "JobID", jobID, "FileIDs", string.Join(",", ids)) != DalvoniaErrorCodes.Success)
                    return;
            }
            lock (_csAbortFiles)
            {
                _csAbortFiles.RemoveAll(ids.Contains);
            }
        }
    }
}
