/*
 * Asks the server which cold storage jobs have files ready, then downloads those files in batches.
 * SendColdStorageListCheckRequest asks one handler per job for its success keys, failed keys and
 * last received IDs, and stores each successful job's IDs in _lastNonConfirmedIDs for the next
 * request. It marks failed files through UpdateCSFailedFiles, then does one of four things: starts
 * ColdStorageDownloadFeeder on a new thread, checks again at once, restarts the list timer, or
 * ends the restore. The feeder records the ready keys in the database, sets each item's cache
 * paths, and runs each batch on a DoDownload thread. It waits on the batch countdown, the retry
 * event or the abort event, and when a feed ends without an abort it calls
 * ColdStorageCheckListElapsed so the list is asked for again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Web;
using CoreStaticMembers = Dalvonia.CommonTypes.CoreStaticMembers;
using System.Collections.Concurrent;

namespace Dalvonia
{
    /// <summary>
    ///  Restore Form
    /// </summary>
    public partial class RestoreForm : Form
    {
        #region Cold Storage Methods

        /// <summary>
        /// Runs one round of the list check over every job in sColdStorageJobIDs and picks the next
        /// step from the combined result. Keys and failure counts are summed only from jobs whose
        /// call returned Success, while the received-data flag and IsThereMore are gathered from
        /// every job. An exception anywhere is only logged, so in that case the list timer is not
        /// restarted from this method.
        /// </summary>
        private void SendColdStorageListCheckRequest()
        {
            try
            {
                CoreStaticMembers.ologger.LogToFile("Checking if any cold storage job has completed");
                // Loads online settings for the account and machine of the current restore, with
                // the four trailing arguments empty. The object returned here is handed to each
                // job's handler below.
                Settings mSettingsOnline = Settings.GetInstance();
                mSettingsOnline.LoadOnlineSettings(
                    _restoreWorker.GetMachineInfo().AccountEmail,
                    _restoreWorker.GetMachineInfo().AccountPassWord,
                    _restoreWorker.GetMachineInfo().MachineGUID,
                    "",
                    "",
                    "",
                    "");

                // Cleared before the loop, so with no jobs no handler from an earlier round is
                // left in the field.
                _csListCompHandler = null;

                // Posts a FILE_OPEN_START progress with zero file ID, empty name and zero sizes to
                // ComputeProgress. BeginInvoke queues the call on the form's UI thread and does
                // not wait for it.
                ProgressInfo progressInfo = new ProgressInfo();
                progressInfo.type = ProgressInfo.ProgressType.FILE_OPEN_START;
                progressInfo.fileId = 0;
                progressInfo.fileName = String.Empty;
                progressInfo.ProgressSizeBytes = 0;
                progressInfo.TotalFileSizeBytes = 0;
                ComputeProgressDelegate delg = new ComputeProgressDelegate(ComputeProgress);
                this.BeginInvoke(delg, new object[] { progressInfo });

                // successKeys, failedKeys and totalFailedCount gather results over all successful
                // jobs of this round, while success_lst, failed_lst and fails hold only the job
                // being handled.
                List<ulong> successKeys = new List<ulong>();
                List<ulong> failedKeys = new List<ulong>();
                ulong totalFailedCount = 0;
                DalvoniaSharedLib.DalvoniaErrorCodes code = DalvoniaSharedLib.DalvoniaErrorCodes.Success;
                List<ulong> success_lst = new List<ulong>();
                List<ulong> failed_lst = new List<ulong>();
                Dictionary<string, List<int>> lastCSIDs = new Dictionary<string, List<int>>();
                ulong fails = 0;
                // True once any job reports more; with no job to ask it stays true, so the list
                // check is repeated later.
                bool IsThereMore = _restoreWorker.sColdStorageJobIDs.Count == 0;
                bool isAnydataReceived = false;
                // Each job's results replace the previous job's, so code and lastCSIDs after the
                // loop hold only the last job's values.
                foreach (var item in _restoreWorker.sColdStorageJobIDs)
                {
                    success_lst.Clear();
                    failed_lst.Clear();
                    fails = 0;
                    // A new handler is made for each job, so one job's keys and flags do not carry
                    // into the next.
                    _csListCompHandler = new ColdStorageListCompleteHandler();
                    //Temp fix for the issue, while tempserver does not work properly.
                    mSettingsOnline._Configurations.TempServiceURL = _restoreWorker.TempServer;
                    _csListCompHandler.SetSettings(mSettingsOnline);
                    _csListCompHandler.SetWorker(_restoreWorker);

                    CoreStaticMembers.ologger.LogToFile("passing last confirmed IDs to method");
                    // Only the logging is guarded here: a job with no entry yet in
                    // _lastNonConfirmedIDs can make the lookup throw, and that must not stop the
                    // request.
                    try
                    {
                        CoreStaticMembers.ologger.LogToFile("PASSING -- Count for _lastNonConfirmedIDs of Job " + item.Key + " = " + _lastNonConfirmedIDs[item.Key].Count);
                    }
                    catch (Exception ex)
                    {
                        CoreStaticMembers.ologger.LogException("Exception counting number of last confirmed items for job id: " + item.Key + ", ExMessage: " + ex.Message);
                    }
                    CoreStaticMembers.ologger.LogToFile("Before SetLastReceivedIDs");
                    // The whole map for all jobs is passed, not only this job's list.
                    _csListCompHandler.SetLastReceivedIDs(_lastNonConfirmedIDs);
                    CoreStaticMembers.ologger.LogToFile("After SetLastReceivedIDs");
                    _csListCompHandler.vSendOnlineHandlerRequest(_restoreWorker.GetMachineInfo(), item.Key);

                    // The results are read from the handler right after the request returns.
                    code = _csListCompHandler.GetLastError();
                    success_lst = _csListCompHandler.GetSuccessKeys();
                    failed_lst = _csListCompHandler.GetFailedKeys();
                    fails = _csListCompHandler.GetFailedCount();
                    lastCSIDs = _csListCompHandler.GetLastCSIDs();
                    IsThereMore |= _csListCompHandler.IsThereMore();

                    CoreStaticMembers.ologger.LogToFile("Error code from retrieving CS files: " + code.ToString());
                    CoreStaticMembers.ologger.LogToFile("Last recieved jobIDs count: " + lastCSIDs.Count());
                    CoreStaticMembers.ologger.LogToFile("bIsthereMore: " + IsThereMore.ToString());
                    // Latches to true after the first job that received data; later jobs cannot
                    // turn it back to false.
                    if (!isAnydataReceived)
                        isAnydataReceived = _csListCompHandler.IsAnyDataReceived;

                    // A failed job adds no keys and keeps its old entry in _lastNonConfirmedIDs,
                    // so the same IDs are sent again in the next round.
                    if (code == DalvoniaSharedLib.DalvoniaErrorCodes.Success)
                    {
                        successKeys.AddRange(success_lst);
                        failedKeys.AddRange(failed_lst);
                        totalFailedCount += fails;

                        CoreStaticMembers.ologger.LogToFile(string.Format("Remove job {1} from _lastNonConfirmedIDs, the count before remove is {0}", _lastNonConfirmedIDs.Count, item.Key));
                        // Only this job's entry is replaced; the other jobs keep their IDs for
                        // their next request.
                        _lastNonConfirmedIDs.Remove(item.Key);
                        // A fresh list is stored and filled by AddRange, so the entry is a copy
                        // and not the handler's own list.
                        _lastNonConfirmedIDs[item.Key] = new List<int>();
                        // When the handler returned no IDs for this job, an empty list is added
                        // here so the lookup and AddRange below find one, and the job's entry ends
                        // up empty.
                        if (!lastCSIDs.ContainsKey(item.Key))
                            lastCSIDs[item.Key] = new List<int>();
                        CoreStaticMembers.ologger.LogToFile(string.Format("Adding lr items of count {0} to _lastNonConfirmedIDs dict for jobID {1}", lastCSIDs[item.Key].Count, item.Key));
                        _lastNonConfirmedIDs[item.Key].AddRange(lastCSIDs[item.Key]);
                        CoreStaticMembers.ologger.LogToFile("Count for _lastNonConfirmedIDs of Job " + item.Key + " = " + _lastNonConfirmedIDs[item.Key].Count);
                    }
                }

                // On abort nothing is reported or scheduled, and the keys gathered this round are
                // not downloaded.
                if (IsAbort())
                {
                    return;
                }
                // The keys received from the jobs that answered are handled even when the last
                // job failed, since their IDs are confirmed with the next request.
                if (code == DalvoniaSharedLib.DalvoniaErrorCodes.Success || isAnydataReceived)
                {
                    // With no jobs in sColdStorageJobIDs the loop is skipped: code stays Success,
                    // no data or keys arrive and IsThereMore is true, so this branch ends in
                    // CheckStartColdStorageListTimer and the list is checked again later.
                    HideNonBlockingErrorMessage();
                    // Failed files are marked before any feeder starts, even when no key
                    // succeeded.
                    if (failedKeys.Count > 0 || totalFailedCount > 0)
                    {
                        UpdateCSFailedFiles(failedKeys, totalFailedCount);
                    }
                    if (successKeys.Count > 0)
                    {
                        // The timer is stopped so no new list check runs while the feeder works;
                        // the feeder calls ColdStorageCheckListElapsed itself when it ends without
                        // an abort.
                        StopColdStorageListTimer();
                        // The lambda captures successKeys, so the feeder works on this round's
                        // combined list.
                        _ThisForm._downloadFeederThread = new Thread(() => ColdStorageDownloadFeeder(successKeys));
                        _ThisForm._downloadFeederThread.Start();
                        // Polls every 500 ms until the new thread reports alive, so this method
                        // returns only after the feeder has started.
                        while (!_ThisForm._downloadFeederThread.IsAlive)
                            Thread.Sleep(500);
                    }
                    else
                    {
                        if (isAnydataReceived)
                        {
                            // Data arrived but nothing was ready to download, so the check runs
                            // again at once instead of waiting for the timer.
                            ColdStorageCheckListElapsed(null, null);
                        }
                        else if (!IsThereMore)
                        {
                            // Nothing more is expected from the server, so the restore is ended,
                            // but only after the worker has finished the files it is still
                            // processing, checked every 500 ms.
                            while (_restoreWorker.IsProcessingFiles())
                            {
                                Thread.Sleep(500);
                            }
                            CoreStaticMembers.ologger.LogToFile("No more files to restore, server is done and no pending copy files found.... Aborting Restore!!!");
                            // Setting _abortEvent also wakes a feeder that is waiting on it in
                            // WaitAny.
                            if (_abortEvent != null) _abortEvent.Set();
                            if (_restoreWorker != null) _restoreWorker.AbortWorker();
                        }
                        else
                            CheckStartColdStorageListTimer();
                    }
                }
                else
                {
                    // Reached only when the last job failed and no job received data. The error is
                    // shown without blocking and the timer is restarted, so the list is asked for
                    // again.
                    CoreStaticMembers.ologger.LogError("Failed to list completed Cold Storage files. Possible connection error");
                    CoreStaticMembers.ologger.LogError("Error listing CS files: " + code.ToString());
                    ShowNonBlockingErrorMessage(GetRestoreErrorString(code),
                                                GetRestoreErrorLinkID(code),
                                                GetRestoreErrorLinkString(code));
                    CheckStartColdStorageListTimer();
                }
            }
            catch (Exception e)
            {
                CoreStaticMembers.ologger.LogException("Exception while SendColdStorageListCheckRequest : " + e, e);
            }
        }

        /// <summary>
        /// Marks the file of each failed key as not restored, reports it finished with
        /// RestoreFileNotInCloud if it is not finished yet, and adds it to the abort list. Failures
        /// the server counted without a key only change the totals and the finish countdown.
        /// </summary>
        private void UpdateCSFailedFiles(IEnumerable<ulong> failedKeys, ulong nUnknownFailsCount)
        {
            foreach (ulong key in failedKeys)
            {
                // A return of 0 makes the key itself the file ID.
                ulong fileID = _restoreWorker.GetFileIdFromOffset(key);
                if (fileID == 0)
                    fileID = key;

                RestoreFileInfoItem item = _restoreWorker.GetItemInRestoreListByID(fileID);
                // The flag is set on the item fetched from the list and then stored back with
                // AddOrUpdateItemInRestoreList.
                item.IsRestoreSuccess = false;
                _restoreWorker.AddOrUpdateItemInRestoreList(fileID, item, true);
                // DownloadComplete is called only for a file not yet finished, so a file already
                // reported by another path is not reported again.
                if (!_restoreWorker.IsItemRestoreFinished(fileID))
                {
                    DownloadComplete(DalvoniaSharedLib.DalvoniaErrorCodes.RestoreFileNotInCloud, fileID, DalvoniaSharedLib.RestoreErrors.Unknown, false);
                }
                AddCSFileToAbortList(fileID);
            }
            // Each failure without a key adds one to the failed total and signals the finish
            // countdown once.
            if (nUnknownFailsCount > 0)
            {
                CoreStaticMembers.ologger.LogError("Unknown failed files detected");
                // The lock guards _totalFailedCount against other threads. The total grows only
                // when FilesRestore is set, but the countdown is signalled either way. Example:
                // with nUnknownFailsCount of 3, the total rises by 3 when FilesRestore is set, and
                // Signal is called 3 times.
                lock (FailedCountLock)
                {
                    if (FilesRestore)
                        _totalFailedCount += nUnknownFailsCount;
                }
                for (ulong i = 0; i < nUnknownFailsCount; i++)
                {
                    _restoreFinishEvent.Signal();
                    CoreStaticMembers.ologger.LogToFile("Restore finished for unknown file.. Remaining files count: " + _restoreFinishEvent.GetRemainCount());
                }
            }
        }       

        /// <summary>
        /// Only sets _nConsecutiveListRetries back to 0; the code, keys, count and flag passed in
        /// are not read.
        /// </summary>
        private void CSListComplete(DalvoniaSharedLib.DalvoniaErrorCodes code, List<ulong> successKeys, List<ulong> failedKeys, ulong nUnknownFailsCount, bool IsThereMore)
        {
            _nConsecutiveListRetries = 0;
            
        }

        private void CSListError(DalvoniaSharedLib.DalvoniaErrorCodes code)
        {
            
        }

        /// <summary>
        /// Runs on its own thread and turns ready keys into batched downloads. keys must hold at
        /// least one entry, since its last element is read first; SendColdStorageListCheckRequest
        /// starts it only with a non-empty list. _feederLock lets one feed run at a time, so a
        /// second feed waits until the first returns.
        /// </summary>
        private void ColdStorageDownloadFeeder(List<ulong> keys)
        {
            // An empty culture name gives the invariant culture, so number and text formatting on
            // this thread do not depend on the user's settings.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(string.Empty);
            CoreStaticMembers.ologger.LogToFile("Begin Download feed");

            lock (_feederLock)
            {
                List<RestoreWorkers.DownloadFileInfo> DownloadList = new List<RestoreWorkers.DownloadFileInfo>();
                // Compared by value at the flush check, so any key equal to it, including an
                // earlier duplicate, closes the current batch.
                ulong lastKey = keys[keys.Count - 1];

                Settings mSettingsOnline = Settings.GetInstance();
                mSettingsOnline.LoadOnlineSettings(
                    _restoreWorker.GetMachineInfo().AccountEmail,
                    _restoreWorker.GetMachineInfo().AccountPassWord,
                    _restoreWorker.GetMachineInfo().MachineGUID,
                    "",
                    "",
                    "",
                    "");

                // Set before any key is handled, so it records that ready items arrived even if
                // every key is later skipped.
                _isAnyCSItemReceived = true;

                // Every key is recorded as ready in the database and committed before any download
                // starts.
                foreach (ulong key in keys)
                {
                    _restoreWorker.InsertCSReadyItemInDB(key);
                }
                _restoreWorker.ForceCommitAllPendingTransactions(true);

                foreach (ulong key in keys)
                {
                    // Same mapping as in UpdateCSFailedFiles: a 0 result makes the key the file
                    // ID. The key itself stays the ID of the download entry built below.
                    ulong fileID = _restoreWorker.GetFileIdFromOffset(key);
                    if (fileID == 0)
                        fileID = key;

                    RestoreFileInfoItem item = _restoreWorker.GetItemInRestoreListByID(fileID);

                    // Fake-complete items are reported as copied without a download and never
                    // added to a batch; the batch-flush check below still runs for them.
                    if (item.FakeComplete)
                    {
                        CopyComplete(fileID, true, 0);
                        goto flush;
                    }


                    // For a ranged file, the URL of the chunk matching this key replaces the file
                    // URL when the chunk info is valid.
                    string sUrl = item.DownloadURL;
                    if (item.IsRangedFile)
                    {
                        RestoreChunkInfo chunkInfo = item.GetChunkInfoFromId(key);
                        if (chunkInfo.IsValid)
                            sUrl = chunkInfo.DownloadURL;
                    }

                    // The destination is the cache folder string followed directly by the key's
                    // digits. For example, a folder "C:\Cache\" and key 42 give "C:\Cache\42".
                    RestoreWorkers.DownloadFileInfo fileInfo = new RestoreWorkers.DownloadFileInfo()
                    {
                        sURL = sUrl,
                        fileID = key,
                        size = item.FileSizeCompressed,
                        sDownloadDestination = _restoreWorker.Options.sDownloadCacheFolder + key.ToString()
                    };

                    if (item.IsRangedFile)
                    {
                        // The chunk is fetched again and checked for both validity and a non-empty
                        // URL. A chunk that fails either test is not downloaded, and its file is
                        // reported as not in the cloud.
                        RestoreChunkInfo chunkInfo = item.GetChunkInfoFromId(key);
                        if (!chunkInfo.IsValid || String.IsNullOrEmpty(chunkInfo.DownloadURL))
                        {
                            CoreStaticMembers.ologger.LogError("Could not get chunk download URL.... File: " + item.FilePath);
                            CoreStaticMembers.ologger.LogError("Skipping File: " + item.FilePath);
                            if (!_restoreWorker.IsItemRestoreFinished(fileID))
                            {
                                DownloadComplete(DalvoniaSharedLib.DalvoniaErrorCodes.RestoreFileNotInCloud, fileID, DalvoniaSharedLib.RestoreErrors.Unknown, false);
                            }
                            AddCSFileToAbortList(fileID);
                            // The file is not queued, but the batch-flush check below still runs,
                            // so on the last key any files already queued are downloaded.
                            goto flush;
                        }
                        // The cache location is set on the chunk info and written back with
                        // AddOrUpdateChunkInfo, so the item holds it.
                        chunkInfo.TempCacheLocation = fileInfo.sDownloadDestination;
                        item.AddOrUpdateChunkInfo(key, chunkInfo);
                    }
                    else
                    {
                        // A whole file with no URL is reported as failed and is not queued.
                        if (String.IsNullOrEmpty(sUrl))
                        {
                            CoreStaticMembers.ologger.LogError("File to be downloaded has no download URL: " + item.FilePath);
                            if (!_restoreWorker.IsItemRestoreFinished(fileID))
                            {
                                DownloadComplete(DalvoniaSharedLib.DalvoniaErrorCodes.RestoreFileNotInCloud, fileID, DalvoniaSharedLib.RestoreErrors.Unknown, false);
                            }
                            AddCSFileToAbortList(fileID);
                            // As with ranged files, the file is not queued but the final partial
                            // batch is still sent.
                            goto flush;
                        }
                        // For whole files the cache location is kept on the item itself.
                        item.TempCacheLocation = fileInfo.sDownloadDestination;
                    }
                    // Block files and block sources get a delta folder named by file ID, placed
                    // under DeltaCache in the download cache folder and joined through
                    // PathHelper.AddBS.
                    if (item.IsBlockFile || item.IsBlockSource)
                    {
                        item.TempDeltaRepository = _restoreWorker.Options.sDownloadCacheFolder;
                        item.TempDeltaRepository = DalvoniaSharedLib.PathHelper.AddBS(item.TempDeltaRepository);
                        item.TempDeltaRepository = item.TempDeltaRepository + "DeltaCache";
                        item.TempDeltaRepository = DalvoniaSharedLib.PathHelper.AddBS(item.TempDeltaRepository);
                        item.TempDeltaRepository = item.TempDeltaRepository + fileID.ToString();

                        // The delta list is keyed by file ID for a block source, but by
                        // Platform.ComputeHash of the file path for a block file. So each role
                        // copies its paths onto a different member of the DeltaItem, and a missing
                        // delta item is skipped.
                        if (item.IsBlockSource)
                        {
                            RestoreWorkers.DeltaItem delItem = _restoreWorker.GetItemFromDeltaListByID(fileID);
                            if (delItem != null)
                            {
                                delItem.BlockSourceItem.TempDeltaRepository = item.TempDeltaRepository;
                                delItem.BlockSourceItem.TempCacheLocation = item.TempCacheLocation;
                                _restoreWorker.AddOrUpdateItemInDeltaList(fileID, delItem, true);
                            }

                        }
                        else
                        {
                            ulong blockKey = Platform.ComputeHash(item.FilePath);
                            RestoreWorkers.DeltaItem delItem = _restoreWorker.GetItemFromDeltaListByID(blockKey);
                            if (delItem != null)
                            {
                                delItem.BLockItem.TempDeltaRepository = item.TempDeltaRepository;
                                delItem.BLockItem.TempCacheLocation = item.TempCacheLocation;
                                _restoreWorker.AddOrUpdateItemInDeltaList(blockKey, delItem, true);
                            }
                        }
                    }

                    CoreStaticMembers.ologger.LogToFile(String.Format("Downloading file: \"{0}\" to \"{1}\"", item.FilePath, item.TempCacheLocation));
                    if (item.IsBlockFile || item.IsBlockSource)
                    {
                        CoreStaticMembers.ologger.LogToFile(String.Format("Block level file will be temporarily stored in: {0}", item.TempDeltaRepository));
                    }

                    // The item is stored with its new cache paths before its entry joins the
                    // batch.
                    _restoreWorker.AddOrUpdateItemInRestoreList(fileID, item, true);

                    DownloadList.Add(fileInfo);

                    // A batch is sent when it reaches MAX_FILES_PER_DOWNLOAD entries or at the
                    // last key. With a limit of 10 and 25 keys all queued, batches of 10, 10 and 5
                    // are sent; if every key was skipped, the list stays empty and nothing is
                    // downloaded.
                    flush:
                    if ((DownloadList.Count == RestoreWorkers.MAX_FILES_PER_DOWNLOAD) || key == lastKey)
                    {
                        if (DownloadList.Count > 0)
                        {
                            // The list timer is stopped and pending database work is committed
                            // before the batch starts.
                            StopColdStorageListTimer();
                            _restoreWorker.ForceCommitAllPendingTransactions(true);

                            bool shouldRetry;
                            // Each pass builds a fresh DownloadHandler and download thread for the
                            // current list. A retry repeats the pass with only the files not yet
                            // finished.
                            do
                            {
                                // A download thread still running from before is stopped and
                                // joined first, so it is gone before _downloadHandler is replaced.
                                if (_downloadThread != null && _downloadThread.IsAlive)
                                {
                                    if (_downloadHandler != null)
                                    {
                                        _downloadHandler.vDownloadAbort(true);
                                    }
                                    _downloadThread.Abort();
                                    _downloadThread.Join();
                                }
                                _downloadHandler = null;
                                GC.Collect();
                                _downloadHandler = new DownloadHandler();
                                _downloadHandler.IsRestore = true;
                                _downloadHandler.IsRemoteRestore = _restoreWorker.IsRemoteRestore;
                                _downloadHandler.MultiThreadedDownload = _restoreWorker.MultiThreadedDownload;
                                //Temp fix for the issue, while tempserver does not work properly.
                                mSettingsOnline._Configurations.TempServiceURL = _restoreWorker.TempServer;

                                _downloadHandler.SetSettings(mSettingsOnline);

                                // Handlers are attached to each new instance. DownloadComplete is
                                // the same method used above to report skipped files.
                                _downloadHandler.eventDownloadComplete += new DownloadHandler.DownloadCompleteDelegate(DownloadComplete);
                                _downloadHandler.eventDownloadProgress += new DownloadHandler.DownloadProgressDelegate(DownloadProgress);
                                _downloadHandler.eventDownloadError += new DownloadHandler.DownloadErrorDelegate(DownloadError);
                                _downloadHandler.ReportSpeedEvent += UpdateDownloadSpeed;
                                lock (_ndownloadcountlock)
                                {
                                    // Set under _ndownloadcountlock to this pass's batch size,
                                    // which shrinks on a retry.
                                    _ncdownloadCount = DownloadList.Count;
                                    CoreStaticMembers.ologger.LogToFile(String.Format("*********** Download Count: {0} *******************", _ncdownloadCount));
                                }

                                CoreStaticMembers.ologger.LogToFile("######## DUMPING DOWNLOAD LST BEGIN");
                                foreach (RestoreWorkers.DownloadFileInfo file in DownloadList)
                                {
                                    CoreStaticMembers.ologger.LogToFile(String.Format("{0} ***** {1}", file.fileID, file.sURL));
                                }
                                CoreStaticMembers.ologger.LogToFile("######## DUMPING DOWNLOAD LST END");
                                // The countdown is made for this pass's size before the thread
                                // starts. WaitAny returns index 0 when its handle is signalled.
                                _downloadBatchEvent = new GCountdownEvent(DownloadList.Count);
                                // DoDownload gets the same list object rather than a copy, so the
                                // removals made on a retry apply to the next pass.
                                _downloadThread = new Thread(() => DoDownload(DownloadList, null));
                                _downloadThread.Start();


                                // Blocks the feeder until the batch finishes, a retry is signalled
                                // or the restore is aborted. When more than one handle is
                                // signalled, WaitAny returns the lowest index, so a finished batch
                                // wins over retry and abort.
                                int nWaitRetVal = WaitHandle.WaitAny(new WaitHandle[] { _downloadBatchEvent.GetHandle(), _retryEvent, _abortEvent });

                                switch (nWaitRetVal)
                                {
                                    //download batch finished successfully
                                    case 0:
                                        // Finished IDs are cleared under DownloadFinishLock so the
                                        // next batch starts with none.
                                        lock (DownloadFinishLock)
                                        {
                                            _currentDownloadBatchFinishedIDs.Clear();
                                        }

                                        // The handler and thread are stopped even after success,
                                        // so nothing from this batch still runs when the next one
                                        // starts.
                                        if (_downloadHandler != null)
                                        {
                                            _downloadHandler.vDownloadAbort(true);
                                        }
                                        if (_downloadThread.IsAlive)
                                        {
                                            _downloadThread.Abort();
                                            _downloadThread.Join();
                                        }
                                        // Emptied so the next batch fills from zero.
                                        DownloadList.Clear();
                                        lock (_restoreNames)
                                        {
                                            _restoreNames.Clear();
                                        }
                                        // Ends the do-while, and the key loop goes on to fill the
                                        // next batch.
                                        shouldRetry = false;
                                        _restoreWorker.ForceCommitAllPendingTransactions(true);
                                        break;

                                    //network connection recovered, resume downloads
                                    case 1:
                                        //resume download
                                        CoreStaticMembers.ologger.LogToFile("Retrying download");
                                        lock (DownloadFinishLock)
                                        {
                                            // Iterates over a copy so entries can be removed from
                                            // DownloadList inside the loop. Example: with 10 files
                                            // in the batch and 4 of their IDs finished, the next
                                            // pass downloads the other 6 with a countdown of 6.
                                            foreach (RestoreWorkers.DownloadFileInfo dl in new List<RestoreWorkers.DownloadFileInfo>(DownloadList))
                                            {
                                                if (_currentDownloadBatchFinishedIDs.Contains(dl.fileID))
                                                {
                                                    DownloadList.Remove(dl);
                                                }
                                            }
                                            _currentDownloadBatchFinishedIDs.Clear();
                                        }                                        
                                        if (_downloadHandler != null)
                                        {
                                            _downloadHandler.vDownloadAbort(true);
                                            _downloadHandler = null;
                                        }
                                        if (_downloadThread.IsAlive)
                                        {
                                            _downloadThread.Abort();
                                            _downloadThread.Join();
                                        }
                                        // Reset so the next WaitAny does not return at once on the
                                        // same retry signal.
                                        _retryEvent.Reset();
                                        // Repeats the pass with the trimmed list and a new
                                        // handler.
                                        shouldRetry = true;
                                        lock (_restoreNames)
                                        {
                                            _restoreNames.Clear();
                                        }

                                        _restoreWorker.ForceCommitAllPendingTransactions(true);
                                        break;

                                    //abort
                                    case 2:
                                        // The batch is stopped and the retry loop ends;
                                        // DownloadList is not cleared, and the abort check after
                                        // the loop then leaves the key loop.
                                        CoreStaticMembers.ologger.LogToFile("Download aborted");
                                        if (_downloadHandler != null)
                                        {
                                            _downloadHandler.vDownloadAbort(true);
                                        }
                                        if (_downloadThread.IsAlive)
                                        {
                                            _downloadThread.Abort();
                                            _downloadThread.Join();
                                        }
                                        lock (_restoreNames)
                                        {
                                            _restoreNames.Clear();
                                        }
                                        shouldRetry = false;
                                        break;
                                    default:
                                        shouldRetry = false;
                                        break;
                                }
                            } while (shouldRetry);
                            // An abort ends the feed: no further batch is started.
                            if (IsAbort())
                                break;
                        }
                    }
                }
                // Only a feed that was not aborted asks for the next list at once and commits the
                // database.
                if (!IsAbort())
                {
                    ColdStorageCheckListElapsed(null,null);
                    _restoreWorker.ForceCommitAllPendingTransactions(true);
                }
                // The last handler is stopped whether or not the feed was aborted.
                if (_downloadHandler != null)
                {
                    _downloadHandler.vDownloadAbort(true);
                }
                CoreStaticMembers.ologger.LogToFile("END Download feed");
            }

        }

        #endregion
    }//end main class
}
