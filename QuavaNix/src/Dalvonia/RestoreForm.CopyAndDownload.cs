/*
 * Handles the restore form's side of the download and copy pipeline. Callbacks from the download
 * handler and the copy and delta workers record each file's outcome, move downloaded items into
 * the copy queue, and pair the two halves of a delta item. Progress is pushed to the UI thread
 * through ComputeProgress. DownloadComplete takes _globalDownloadEventsLock, maps chunk ids to
 * their parent file and, when a batch countdown exists, signals it in its finally block even after
 * an exception or early return. CopyComplete signals the restore-finish countdown once a file's
 * work is over. Online errors reach the UI thread through DownloadError and raise a non-blocking
 * retry/cancel message, while a retry timer and a cold-storage list timer drive later attempts.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Threading;
using Transitions;
using System.Resources;
using global::Dalvonia.CommonTypes;
using System.Timers;
using Dalvonia.Forms;
using Microsoft.Win32;
using System.Security.Cryptography;
using DalvoniaSharedLib;
using ZetaLongPaths;
using System.Security.Authentication;
using JalteTra;
using System.Linq;
using QuavaNix;

namespace Dalvonia
{
    /// <summary>
    /// Summary description for RestoreForm.
    /// </summary>
    public partial class RestoreForm : System.Windows.Forms.Form
    {
        #region HybridBackup core interactions

        /// <summary>
        /// Final step for one item after its copy, or after a failed or copy-free download when
        /// DownloadComplete calls it directly. It takes one of three paths: a plain file in a files
        /// restore is written to the finished list; a SQL restore marks its backup file done and
        /// starts RestoreSQLDB once every entry is done; block-source and block-file items are
        /// paired through the delta list. bRestoreFinished decides whether the restore-finish
        /// countdown is signalled. That signal sits outside the _bFormClosing check, so it still
        /// fires while the form is closing.
        /// </summary>
        void CopyComplete(ulong fileID, bool bSuccess, DalvoniaSharedLib.RestoreErrors err)
        {
            // Changes made to item below only reach the restore list where they are written back
            // with AddOrUpdateItemInRestoreList.
            RestoreFileInfoItem item = _restoreWorker.GetItemInRestoreListByID(fileID);
            bool bRestoreFinished = true;
            CoreStaticMembers.ologger.LogToFile("Copy complete event for file: " + item.FilePath);
            CoreStaticMembers.ologger.LogToFile("Copy queue count after completion: " + _restoreWorker.GetCopyQueueCount());

            if (!this._bFormClosing)
            {
                bool bNeedStatusSave = false;
                // The finished list and the delta list are keyed by this hash of FilePath rather
                // than by fileID. The two halves of a delta pair therefore meet at the same delta
                // entry only when they share a FilePath.
                ulong pathHash = Platform.ComputeHash(item.FilePath);

                // Plain file in a files restore: it is neither a block source nor a block file.
                if (!item.IsBlockSource && !item.IsBlockFile && FilesRestore)
                {
                    // enqueue file
                    RestoreWorkers.FinishedItems fItem = new RestoreWorkers.FinishedItems();
                    fItem.IsSuccess = bSuccess;
                    // The finished entry reports the restore destination when one was built, and
                    // otherwise the original backup path. It is read here, before RestoreLocation
                    // is cleared below.
                    fItem.ItemPath = (string.IsNullOrEmpty(item.RestoreLocation) ? item.FilePath : item.RestoreLocation);
                    fItem.ItemPathHash = pathHash;
                    fItem.ErrorCode = err;

                    _restoreWorker.AddFileToFinishedList(fItem.ItemPathHash, fItem, true);

                    // Upate item in restore list, clearing temporary chunk info
                    item.DownloadURL = null;
                    item.TempCacheLocation = null;
                    item.RestoreLocation = null;
                    item.TempDeltaRepository = null;
                    item.ClearChunks();
                    item.IsRestoreSuccess = bSuccess;
                    _restoreWorker.AddOrUpdateItemInRestoreList(fileID, item, true);
                    // Only this plain-file path sets the flag, so the cold-storage database row is
                    // removed only for plain files.
                    bNeedStatusSave = true;
                }
                else if (FilesRestore == false)
                {
                    // An id missing from the SQL list is ignored here, but the completion scan
                    // below still runs.
                    if (ListDBForDownload._ListSQLBackupFiles.ContainsKey(fileID))
                    {
                        ListDBForDownload._ListSQLBackupFiles[fileID].Completed = true;
                    }

                    // If the dictionary is empty, the scan finds nothing pending and the SQL
                    // restore thread starts.
                    bool bSQLCompleted = true;
                    foreach (KeyValuePair<ulong, RestoreWorkers.RestoreSQLItemInfo> dicValue in ListDBForDownload._ListSQLBackupFiles)
                    {
                        if (!dicValue.Value.Completed)
                        {
                            bSQLCompleted = false;
                            break;
                        }
                    }
                    if (bSQLCompleted)
                    {
                        // RestoreSQLDB runs on its own thread, so this callback returns without
                        // waiting for the database restore.
                        _SQLRestoreThread = new Thread(new ThreadStart(RestoreSQLDB));
                        _SQLRestoreThread.Start();
                        // Upate item in restore list, clearing temporary chunk info
                        item.DownloadURL = null;
                        item.TempCacheLocation = null;
                        item.RestoreLocation = null;
                        item.TempDeltaRepository = null;
                        item.ClearChunks();
                    }
                    item.IsRestoreSuccess = bSuccess;
                }
                else
                {
                    // XDelta item...
                    RestoreWorkers.DeltaItem deltaItem = _restoreWorker.GetItemFromDeltaListByID(pathHash);
                    // IsAnyItemFinished set means the other half already arrived and left its
                    // result in bIsLinkedItemRestoredSuccessfully.
                    if (deltaItem.IsAnyItemFinished)
                    {
                        // Both halves succeeded, so the delta step follows. The countdown is not
                        // signalled here because the pair is not done yet.
                        if (deltaItem.bIsLinkedItemRestoredSuccessfully && bSuccess)
                        {
                            bRestoreFinished = false;

                            bool bMakeCopy = true;

                            // In a cold-storage restore, the block source's destination must be
                            // reachable before the delta step is queued. The user is prompted to
                            // retry until it is reachable or they cancel.
                            if (_restoreWorker.bIsColdStorageRestore)
                            {
                                bool bVerifyResult = false;
                                bool bVerifyRetry = true;

                                do
                                {
                                    // No destination yet: one is built from the restore options
                                    // and written into both the restore list entry and the delta
                                    // entry at pathHash. Without this, a later callback would not
                                    // see the new location.
                                    if (string.IsNullOrEmpty(deltaItem.BlockSourceItem.RestoreLocation))
                                    {
                                        VerifyRestoreRequirements.BuildRestoreDestiantion(ref deltaItem.BlockSourceItem, _restoreWorker.Options);

                                        // update the restore item with restore location
                                        RestoreFileInfoItem fItem = _restoreWorker.GetItemInRestoreListByID(pathHash);
                                        fItem.RestoreLocation = deltaItem.BlockSourceItem.RestoreLocation;
                                        _restoreWorker.AddOrUpdateItemInRestoreList(pathHash, fItem, true);

                                        _restoreWorker.AddOrUpdateItemInDeltaList(pathHash, deltaItem, true);
                                    }

                                    // _lockVerify makes callback threads run the accessibility
                                    // check one at a time.
                                    lock (_lockVerify)
                                    {
                                        bVerifyResult = VerfiyDestinationAccessibility(deltaItem.BlockSourceItem.RestoreLocation);
                                    }

                                    if (!bVerifyResult)
                                    {
                                        // The Retry/Cancel prompt only appears when there is a
                                        // location to show. With an empty location the loop ends
                                        // at once as a failure.
                                        if (!string.IsNullOrEmpty(deltaItem.BlockSourceItem.RestoreLocation))
                                        {
                                            bVerifyRetry = GHelper.GMessageBox(
                                                string.Format(GHelper.GetResourceString("IDS_RESTORE_DESTINATION_ERR", true), deltaItem.BlockSourceItem.RestoreLocation),
                                                GHelper.GetResourceString("IDS_RESTORE_APP_TITLE", true),
                                                MessageBoxButtons.RetryCancel,
                                                MessageBoxIcon.Warning,
                                                MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Retry;
                                        }
                                        else
                                        {
                                            bVerifyRetry = false;
                                        }
                                    }

                                } while (!bVerifyResult && bVerifyRetry);

                                // User gave up or no destination could be built: the pair is
                                // recorded as failed with ERR_UNKNOWN, and, as no delta step
                                // follows, the countdown is signalled below.
                                if (!bVerifyResult)
                                {
                                    bSuccess = false;
                                    bRestoreFinished = true;
                                    // enqueue file
                                    RestoreWorkers.FinishedItems fItem = new RestoreWorkers.FinishedItems();
                                    fItem.IsSuccess = false;
                                    fItem.ItemPath = (string.IsNullOrEmpty(item.RestoreLocation) ? item.FilePath : item.RestoreLocation);
                                    fItem.ItemPathHash = pathHash;
                                    fItem.ErrorCode = DalvoniaSharedLib.RestoreErrors.ERR_UNKNOWN;

                                    _restoreWorker.AddFileToFinishedList(fItem.ItemPathHash, fItem, true);

                                    // update the restore item accordingly
                                    item.IsRestoreSuccess = false;
                                    _restoreWorker.AddOrUpdateItemInRestoreList(fileID, item, true);

                                    bMakeCopy = false;
                                }
                            }

                            // bMakeCopy is only false when the cold-storage check failed.
                            if (bMakeCopy)
                            {
                                // A FakeComplete item skips the delta queue, and XDeltaComplete is
                                // called at once for the pair's path hash, reporting success.
                                if (!item.FakeComplete)
                                {
                                    _restoreWorker.AddItemToDeltaQueue(deltaItem);
                                }
                                else
                                {
                                    XDeltaComplete(pathHash, true, RestoreErrors.NO_ERROR);
                                }
                            }
                        }
                        else
                        {
                            // At least one half failed, so the pair is recorded as failed with
                            // this call's error code. bRestoreFinished stays true, so the
                            // countdown is signalled by this second call only.
                            bSuccess = false;
                            // enqueue file
                            RestoreWorkers.FinishedItems fItem = new RestoreWorkers.FinishedItems();
                            fItem.IsSuccess = false;
                            fItem.ItemPath = (string.IsNullOrEmpty(item.RestoreLocation) ? item.FilePath : item.RestoreLocation);
                            fItem.ItemPathHash = pathHash;
                            fItem.ErrorCode = err;

                            _restoreWorker.AddFileToFinishedList(fItem.ItemPathHash, fItem, true);

                            // update the restore item accordingly
                            item.IsRestoreSuccess = false;
                            _restoreWorker.AddOrUpdateItemInRestoreList(fileID, item, true);
                        }
                    }
                    else
                    {
                        // First half of the pair to arrive: it stores its own success on both the
                        // restore item and the delta entry and waits for its partner. The
                        // countdown is not signalled.
                        bRestoreFinished = false;

                        deltaItem.IsAnyItemFinished = true;
                        deltaItem.bIsLinkedItemRestoredSuccessfully = bSuccess;
                        item.IsRestoreSuccess = bSuccess;
                        _restoreWorker.AddOrUpdateItemInRestoreList(fileID, item, true);
                        _restoreWorker.AddOrUpdateItemInDeltaList(pathHash, deltaItem, true);
                    }
                }

                // A failure is counted only in a files restore, and only for an item that is not a
                // block file or is a block source. For example, a failed block file that is not a
                // block source adds nothing to _totalFailedCount.
                if (!bSuccess)
                {
                    lock (FailedCountLock)
                    {
                        if ((!item.IsBlockFile || item.IsBlockSource) &&
                            FilesRestore)
                        {
                            _totalFailedCount++;
                        }
                    }

                    // A failed ranged file is added to the abort list, presumably so that its
                    // remaining chunks are dropped.
                    if (item.IsRangedFile)
                        this.AddCSFileToAbortList(fileID);
                }

                // bNeedStatusSave is only set on the plain-file path, so only finished plain files
                // leave the cold-storage ready list in the database.
                if (this._restoreWorker.bIsColdStorageRestore && bNeedStatusSave)
                {
                    _restoreWorker.RemoveReadyCSItemFromDB(fileID);
                }

                if (item.IsRangedFile)
                {
                    // Ranged files force pending transactions to be committed, so their chunk
                    // state is stored now rather than later.
                    _restoreWorker.ForceCommitAllPendingTransactions(true);
                }

                // A COPY progress record marked complete, with progress equal to the full flat
                // size.
                ProgressInfo pinfo = new ProgressInfo();
                pinfo.type = ProgressInfo.ProgressType.COPY;
                pinfo.fileId = fileID;
                pinfo.fileName = ZlpPathHelper.GetFileNameFromFilePath(item.RestoreLocation);
                pinfo.ProgressSizeBytes = item.FileSizeFlat;
                pinfo.TotalFileSizeBytes = item.FileSizeFlat;
                pinfo.bComplete = true;
                pinfo.bSuccess = bSuccess;

                ComputeProgressDelegate mydel = new ComputeProgressDelegate(this.ComputeProgress);
                Object[] myparams = new Object[1];
                myparams[0] = pinfo;
                // Invoke blocks this worker thread until ComputeProgress has run on the UI thread.
                this.Invoke(mydel, new object[] { myparams });
            }

            if (bRestoreFinished)
            {
                // The restore-finish countdown is only used for files restores, so a SQL restore
                // never signals it here.
                if (_restoreWorker.IsFilesRestore)
                {
                    _restoreFinishEvent.Signal();
                    CoreStaticMembers.ologger.LogToFile("Restore finished for file: " + item.FilePath + 
                                        " Remaining files count: " + _restoreFinishEvent.GetRemainCount());
                }
            }
        }

        /// <summary>
        /// Called by the download handler when a whole file or one chunk finishes, and by
        /// DoDownload for hybrid items that are already available. fileID may be a chunk id. A
        /// successful download that needs a copy is queued for copying, and every other outcome
        /// goes straight to CopyComplete. The batch countdown is signalled in finally for every
        /// call.
        /// </summary>
        void DownloadComplete(DalvoniaSharedLib.DalvoniaErrorCodes code, ulong fileID, DalvoniaSharedLib.RestoreErrors error, bool bNeedCopy = true)
        {
            try
            {
                // Lock order is _globalDownloadEventsLock first, then _ndownloadcountlock.
                // DownloadProgress and DownloadError take the same outer lock, so download events
                // are handled one at a time.
                lock (_globalDownloadEventsLock)
                {
                    lock (_ndownloadcountlock)
                    {
                        // The active download count never drops below zero, even when more
                        // completions arrive than downloads were counted.
                        if (_ncdownloadCount > 0)
                        {
                            _ncdownloadCount--;
                            CoreStaticMembers.ologger.LogToFile(string.Format("***********%%Download Complete%% Download Count: {0} *******************", _ncdownloadCount));
                        }
                    }

                    bool bIsOffset = false;
                    // GetFileIdFromOffset returns 0 when fileID is a whole-file id, and the parent
                    // file's id when it is a chunk id. For example, chunk id 5012 of file 5000
                    // gives finalFileID 5000 and bIsOffset true.
                    ulong offsetFileID = _restoreWorker.GetFileIdFromOffset(fileID);
                    ulong finalFileID;
                    if (offsetFileID == 0)
                    {
                        finalFileID = fileID;
                    }
                    else
                    {
                        finalFileID = offsetFileID;
                        bIsOffset = true;
                    }

                    RestoreFileInfoItem item = _restoreWorker.GetItemInRestoreListByID(finalFileID);

                    CoreStaticMembers.ologger.LogToFile(string.Format("Download Completed for File: {0} ### Error: {1}", item.FilePath, code.ToString()));

                    // mark completion object
                    if (this._bFormClosing == false)
                    {
                        // An empty FilePath means the id was not in the restore list. That case
                        // goes to the else branch, which signals the restore-finish countdown and
                        // returns.
                        if (!string.IsNullOrEmpty(item.FilePath))
                        {
                            lock (DownloadFinishLock)
                            {
                                // The raw id, which is the chunk id for ranged files, is added to
                                // the batch's finished set once only. The step is skipped when no
                                // batch set exists.
                                if (_currentDownloadBatchFinishedIDs != null &&
                                    !_currentDownloadBatchFinishedIDs.Contains(fileID))
                                    _currentDownloadBatchFinishedIDs.Add(fileID);
                            }
                            if (bNeedCopy && code == DalvoniaSharedLib.DalvoniaErrorCodes.ERR_GENERAL_SUCCESS)
                            {
                                // A successful download clears any pending connection error
                                // message and stops the retry timer.
                                HideNonBlockingErrorMessage();

                                bool bAddItemForCopy = true;
                                RestoreWorkers.CopyItem copyItem = new RestoreWorkers.CopyItem();
                                copyItem.RestoreItem = item;
                                // For a ranged file, only the chunk identified by the raw id is
                                // copied, using its byte range and cache location. An unknown
                                // chunk is not queued, and it fails below with ERR_FILE_ACCESS.
                                if (item.IsRangedFile && bIsOffset)
                                {
                                    // Find the chunk in question
                                    RestoreChunkInfo chunkInfo = item.GetChunkInfoFromId(fileID);
                                    if (chunkInfo.IsValid)
                                    {
                                        copyItem.IsRanged = true;
                                        copyItem.RangeOffsetId = fileID;
                                        copyItem.RangeStart = chunkInfo.RangeStart;
                                        copyItem.RangeEnd = chunkInfo.RangeEnd;
                                        copyItem.ChunkLocation = chunkInfo.TempCacheLocation;
                                    }
                                    else
                                    {
                                        bAddItemForCopy = false;
                                    }
                                }

                                // Default error reported when the item is not queued. It stays
                                // ERR_FILE_ACCESS for an invalid chunk and becomes ERR_UNKNOWN
                                // when the destination check fails.
                                DalvoniaSharedLib.RestoreErrors copyError = DalvoniaSharedLib.RestoreErrors.ERR_FILE_ACCESS;
                                // Verify destination before starting copy thread...
                                if (_restoreWorker.bIsColdStorageRestore && bAddItemForCopy)
                                {
                                    bool bVerifyResult = false;
                                    bool bVerifyRetry = true;

                                    do
                                    {
                                        if (string.IsNullOrEmpty(item.RestoreLocation))
                                        {
                                            // The built destination is stored back under the
                                            // parent id, so later chunks of the same file find
                                            // RestoreLocation already set.
                                            VerifyRestoreRequirements.BuildRestoreDestiantion(ref item, _restoreWorker.Options);
                                            _restoreWorker.AddOrUpdateItemInRestoreList(finalFileID, item, true);
                                        }

                                        lock (_lockVerify)
                                        {
                                            bVerifyResult = VerfiyDestinationAccessibility(item.RestoreLocation);
                                        }

                                        if (!bVerifyResult)
                                        {
                                            if (!string.IsNullOrEmpty(item.RestoreLocation))
                                            {
                                                bVerifyRetry = GHelper.GMessageBox(
                                                    string.Format(GHelper.GetResourceString("IDS_RESTORE_DESTINATION_ERR", true), item.RestoreLocation),
                                                    GHelper.GetResourceString("IDS_RESTORE_APP_TITLE", true),
                                                    MessageBoxButtons.RetryCancel,
                                                    MessageBoxIcon.Warning,
                                                    MessageBoxDefaultButton.Button1) == System.Windows.Forms.DialogResult.Retry;
                                            }
                                            else
                                            {
                                                bVerifyRetry = false;
                                            }
                                        }

                                    } while (!bVerifyResult && bVerifyRetry);

                                    if (!bVerifyResult)
                                    {
                                        bAddItemForCopy = false;
                                        copyError = RestoreErrors.ERR_UNKNOWN;
                                        CoreStaticMembers.ologger.LogError("Destination is inaccessible: "+item.RestoreLocation);
                                    }
                                }

                                if (bAddItemForCopy)
                                {
                                    CoreStaticMembers.ologger.LogToFile("Current copy queue count: " + _restoreWorker.GetCopyQueueCount());
                                    CoreStaticMembers.ologger.LogToFile("Adding file to copy queue: " + copyItem.RestoreItem.FilePath);
                                    _restoreWorker.AddItemToCopyQueue(copyItem);
                                    CoreStaticMembers.ologger.LogToFile("Copy queue count after addition: " + _restoreWorker.GetCopyQueueCount());
                                }
                                else
                                {
                                    // A download that cannot be copied ends as a failure at once,
                                    // under the parent id.
                                    this.CopyComplete(finalFileID, false, copyError);
                                }
                            }
                            else
                            {
                                // Error code for the no-copy path. ERR_INCOMPLETE_TASK is kept,
                                // and otherwise the code becomes NO_ERROR on success or
                                // ERR_DOWNLOAD on failure. For example, code ERR_GENERAL_SUCCESS
                                // with bNeedCopy false reports success with NO_ERROR.
                                if (error != RestoreErrors.ERR_INCOMPLETE_TASK)
                                {
                                    error = (code == DalvoniaErrorCodes.ERR_GENERAL_SUCCESS) ? RestoreErrors.NO_ERROR : RestoreErrors.ERR_DOWNLOAD;
                                }
                                this.CopyComplete(finalFileID, (code == DalvoniaErrorCodes.ERR_GENERAL_SUCCESS), error);
                            }

                            // A DOWNLOAD progress record marked as fully transferred. Ranged files
                            // report FillSize, and whole files report their compressed size.
                            ProgressInfo pinfo = new ProgressInfo();
                            pinfo.type = ProgressInfo.ProgressType.DOWNLOAD;
                            pinfo.fileName = ZlpPathHelper.GetFileNameFromFilePath(item.RestoreLocation);
                            if (item.IsRangedFile)
                            {
                                pinfo.fileId = fileID;
                                pinfo.ProgressSizeBytes = item.FillSize;
                                pinfo.TotalFileSizeBytes = item.FillSize;
                            }
                            else
                            {
                                pinfo.fileId = fileID;
                                pinfo.ProgressSizeBytes = item.FileSizeCompressed;
                                pinfo.TotalFileSizeBytes = item.FileSizeCompressed;
                            }
                            ComputeProgressDelegate mydel = new ComputeProgressDelegate(this.ComputeProgress);
                            Object[] myparams = new Object[1];
                            myparams[0] = pinfo;
                            // BeginInvoke queues the update and returns without waiting for the UI
                            // thread, while the global lock is still held.
                            this.BeginInvoke(mydel, new object[] { myparams });
                        }
                        else
                        {
                            // Unknown item: its restore slot is counted as finished so the
                            // countdown cannot stall. The return still passes through finally,
                            // which signals the batch countdown.
                            CoreStaticMembers.ologger.LogToFile("Downloaded item cannot be found in restore list", LogActionStatus.ERROR, LogActionType.ACT_IO);
                            _restoreFinishEvent.Signal();
                            CoreStaticMembers.ologger.LogToFile("Restore finished for file: " + item.FilePath +
                                        " Remaining files count: " + _restoreFinishEvent.GetRemainCount());
                            return;
                        }

                        if (code != DalvoniaErrorCodes.ERR_GENERAL_SUCCESS)
                        {
                            CoreStaticMembers.ologger.LogToFile("Downloaded Failed: " + item.FilePath, LogActionStatus.ERROR, LogActionType.ACT_IO);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CoreStaticMembers.ologger.LogException("Exception downloading file: " + fileID, e);
            }
            finally
            {
                // Signalled once per call, whether the call succeeded, failed or threw.
                // DoDownload's hybrid items therefore count toward the batch as well.
                if (_downloadBatchEvent != null)
                {
                    CoreStaticMembers.ologger.LogToFile("@@@@@@@@ SIGNALING COMPLETE EVENT COUNTDOWN");
                    _downloadBatchEvent.Signal();
                    CoreStaticMembers.ologger.LogToFile("Remaining files in batch: " + _downloadBatchEvent.GetRemainCount());
                }
            }
        }

        /// <summary>
        /// Progress callback from the download handler. A chunk id is mapped to its parent file,
        /// and the bytes transferred are reported against the file's compressed size. Any exception
        /// is swallowed, so a failed progress update never reaches the handler.
        /// </summary>
        public void DownloadProgress(string fileName, long transferred, long totalSize, int fileCount, long uploadedBuffer, ulong fileID)
        {
            try
            {
                lock (_globalDownloadEventsLock)
                {
                    // Any progress clears a showing connection error message and stops the retry
                    // timer.
                    HideNonBlockingErrorMessage();
                    ulong completeFileId = _restoreWorker.GetFileIdFromOffset(fileID);
                    if (completeFileId == 0)
                        completeFileId = fileID;

                    RestoreFileInfoItem item = _restoreWorker.GetItemInRestoreListByID(completeFileId);

                    if (!string.IsNullOrEmpty(item.FilePath) && _bFormClosing == false)
                    {
                        ProgressInfo pinfo = new ProgressInfo();
                        pinfo.type = ProgressInfo.ProgressType.DOWNLOAD;
                        // The raw id is reported, so chunk progress is keyed per chunk even though
                        // sizes come from the parent file.
                        pinfo.fileId = fileID;
                        pinfo.fileName = ZlpPathHelper.GetFileNameFromFilePath(item.RestoreLocation);
                        pinfo.ProgressSizeBytes = (ulong)transferred;
                        pinfo.TotalFileSizeBytes = item.FileSizeCompressed;
                        // The handler's uploadedBuffer value is passed on as the download speed.
                        pinfo.DownloadSpeed = (ulong)uploadedBuffer;
                        pinfo.Count = fileCount;

                        ComputeProgressDelegate mydel = new ComputeProgressDelegate(this.ComputeProgress);
                        Object[] myparams = new Object[1];
                        myparams[0] = pinfo;
                        this.BeginInvoke(mydel, new object[] { myparams });
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Starts one download round on a worker thread. Hybrid items in the optional dictionary go
        /// straight to DownloadComplete as successful downloads with a copy. Only the non-empty
        /// download list is handed to the download handler.
        /// </summary>
        void DoDownload(List<RestoreWorkers.DownloadFileInfo> downloadList,
            Dictionary<ulong, RestoreFileInfoItem> hybridlist = null)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(string.Empty);       // Reset current thread culture to user's region instead of UI language (otherwise exceptions might occour when current UI langugae is any Right-To-Left language).

            // Progres hybrid items
            if (hybridlist != null)
            {
                foreach (KeyValuePair<ulong, RestoreFileInfoItem> pair in hybridlist)
                {
                    // Items already finished are skipped, so they are not copied again.
                    if (_restoreWorker.IsItemRestoreFinished(pair.Key) == false)
                    {
                        DownloadComplete(DalvoniaSharedLib.DalvoniaErrorCodes.ERR_GENERAL_SUCCESS, pair.Key, RestoreErrors.NO_ERROR, true);
                    }
                }
            }

            //Do Normal Downloads
            if (downloadList.Count > 0)
            {
                _downloadHandler.DoDownload(_restoreWorker.GetMachineInfo(), downloadList);
            }
        }

        /// <summary>
        /// Runs on the UI thread through DownloadError. It reacts to the first online error only:
        /// it stops all transfers and shows the non-blocking message. It returns early while an
        /// error is already being processed, during an abort, or during a retry. Exceptions are
        /// swallowed.
        /// </summary>
        private void DownloadErrorHandler(object[] param)
        {
            try
            {
                if (null == param)
                    return;

                if (IsProcessingOnlineRestoreError() || IsAbort() || IsRetryingDownload())
                    return;

                // We set the event to indicate that the error is being processed
                _eventProcessingOnlineError.Set();
                if (null != _downloadHandler)
                {
                    // Stop any transfer and close streams in progress
                    ((OnlineHandlerBase)_downloadHandler).vDownloadAbort(true);
                }

                DalvoniaSharedLib.DalvoniaErrorCodes errorCode = DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_CONNECTION;
                // If param[0] is missing or is not an error code, the code stays
                // ERR_ONLINE_CONNECTION.
                try
                {
                    errorCode = (DalvoniaSharedLib.DalvoniaErrorCodes)param[0];
                }
                catch (Exception)
                {
                }
                
                ShowNonBlockingErrorMessage(GetRestoreErrorString(errorCode), GetRestoreErrorLinkID(errorCode), GetRestoreErrorLinkString(errorCode));
                // ShowNonBlockingErrorMessage does not wait for the user, so the processing flag
                // covers only the abort and the display of the message.
                _eventProcessingOnlineError.Reset();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps an error code to a localized message. Several codes share one resource: the three
        /// login and authentication codes share one, the overdue and quota codes share another, and
        /// any unlisted code gets the general error text.
        /// </summary>
        string GetRestoreErrorString(DalvoniaSharedLib.DalvoniaErrorCodes code)
        {
            switch (code)
            {
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_OLN_TRIAL_EXPIRED:
                    return GHelper.GetResourceString("IDS_ERR_ACCOUNT_EXPIRED_CONTACT", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_OLN_OVERDUE:
                    return GHelper.GetResourceString("IDS_ERR_ACCOUNT_SUSPENDED", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_OLN_QUOTA_EXCEEDED:
                    return GHelper.GetResourceString("IDS_ERR_ACCOUNT_SUSPENDED", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_AUTHENTICATION:
                    return GHelper.GetResourceString("ERR_ONLINE_AUTHENTICATION", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_LOGIN_EMPTY:
                    return GHelper.GetResourceString("ERR_ONLINE_AUTHENTICATION", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_MACHINE_ID_EMPTY:
                    return GHelper.GetResourceString("ERR_ONLINE_AUTHENTICATION", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_ARCHIVED_CONFIRM:
                    return GHelper.GetResourceString("ERR_ONLINE_ACCOUNT_ARCHIVED", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_DELETED:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_LOGIN_NOT_EXIST:
                    return GHelper.GetResourceString("ERR_ONLINE_ACCOUNT_DELETED", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_NOT_CONFIRMED:
                    return GHelper.GetResourceString("IDS_CONFIRM_EMAIL_STATUS", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_SUSPENDED:
                    return GHelper.GetResourceString("IDS_ERR_USER_SUSPENDED", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_CONNECTION:
                    return GHelper.GetResourceString("RESTORE_ERR_FAILED_CONNECTION", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_LOGIN_SEARCH_ONLY:
                    return GHelper.GetResourceString("IDS_SEARCH_ONLY_USER_ERROR", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_RESTORE_LIMIT_EXCEEDED:
                    return GHelper.GetResourceString("IDS_ACCOUNT_RESTORE_LIMIT_EXCEEDED", true);
                default:
                    return GHelper.GetResourceString("IDS_ERR_GENERAL", true);
            }
        }

        /// <summary>
        /// Returns a link id for the message window. The account-related codes share
        /// LINK_DALVONIA2_UNSPECIFIED, while the connection case and the default return the same
        /// fixed value.
        /// </summary>
        int GetRestoreErrorLinkID(DalvoniaSharedLib.DalvoniaErrorCodes code)
        {
            LinkBuilder linkBuilder = LinkBuilder.GetInstance();
            switch (code)
            {
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_OLN_TRIAL_EXPIRED:
                    return 298;
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_OLN_OVERDUE:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_OLN_QUOTA_EXCEEDED:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_AUTHENTICATION:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_LOGIN_EMPTY:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_MACHINE_ID_EMPTY:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_SUSPENDED:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_ARCHIVED_CONFIRM:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_DELETED:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_LOGIN_NOT_EXIST:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_NOT_CONFIRMED:
                    return LinkBuilder.LINK_DALVONIA2_UNSPECIFIED;
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_CONNECTION:
                    return 334;
                default:
                    return 334;
            }
        }

        /// <summary>
        /// Returns the link caption that matches GetRestoreErrorLinkID. The account-related codes
        /// get an empty string, while connection errors and any other code get the connection
        /// troubleshooting text.
        /// </summary>
        string GetRestoreErrorLinkString(DalvoniaSharedLib.DalvoniaErrorCodes code)
        {
            switch (code)
            {
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_OLN_TRIAL_EXPIRED:
                    return GHelper.GetResourceString("IDS_LINK_CONTACT_SUPPORT", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_OLN_OVERDUE:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_OLN_QUOTA_EXCEEDED:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_AUTHENTICATION:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_LOGIN_EMPTY:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_MACHINE_ID_EMPTY:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_SUSPENDED:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_ARCHIVED_CONFIRM:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_DELETED:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_LOGIN_NOT_EXIST:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_NOT_CONFIRMED:
                    return "";
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_CONNECTION:
                    return GHelper.GetResourceString("IDS_LNK_TROUBLESHOOT_CONNECTION", true);
                default:
                    return GHelper.GetResourceString("IDS_LNK_TROUBLESHOOT_CONNECTION", true);
            }
        }

        /// <summary>
        /// Shows or updates the single non-blocking error window on the UI thread, then starts the
        /// retry timer if it is not running. Off the UI thread it re-enters itself synchronously
        /// through Invoke. In non-interactive mode it only starts the retry timer.
        /// </summary>
        private void ShowNonBlockingErrorMessage(string message, int LinkID, string LinkText)
        {
            // delegate invocation
            if (this.InvokeRequired)
            {
                _nonBlockDel = new ShowNonBlockDel(this.ShowNonBlockingErrorMessage);
                this.Invoke(_nonBlockDel, new object[] { message, LinkID, LinkText });
                return;
            }

            if (this._bFormClosing)
            {
                return;
            }

            // if bar only mode, just show the retry timer
            if (!QuavaNix.QuavaNixMain.IsInteractive())
            {
                this.CheckStartRetryTimer();
                return;
            }

            bool bShouldDisplay = true;

            // The window is created again whenever the previous one is missing or disposed.
            // Otherwise it is reused.
            if (null == _simpleMsg ||
                _simpleMsg.IsDisposed || _simpleMsg.Disposing)
            {
                _simpleMsg = new SimpleErrorMessage(SimpleErrorMessage.SimpleError.UserSpecifiedError,
                                                    message,
                                                    SimpleErrorMessage.BlockMode.NonBlock,
                                                    SimpleErrorMessage.MessageButtons.ButtonsRetryCancel,
                                                    null);
                // Retry and Cancel handlers are attached only when the window is created, so
                // reusing it does not subscribe them twice.
                _simpleMsg.RetryEvent += RetryDownload;
                _simpleMsg.CancelEvent += CancelError;

                _simpleMsg.StartPosition = FormStartPosition.CenterScreen;

                _simpleMsg.ShowInTaskbar = true;
                _simpleMsg.ShowIcon = true;

                _simpleMsg.SetData(message, LinkID, LinkText);
            }
            else
            {
                // A window that is already visible with the same message, compared
                // case-insensitively, is left alone rather than shown and focused again.
                if (_simpleMsg.Visible == true &&
                    string.Compare(message, _simpleMsg.GetLastData(), true) == 0)
                {
                    bShouldDisplay = false;
                }
                else
                {
                    _simpleMsg.SetData(message, LinkID, LinkText);
                }
            }

            if (bShouldDisplay)
            {
                _simpleMsg.Show();
                _simpleMsg.Activate();
                _simpleMsg.Focus();
            }
            // The retry timer is started whether or not the window was shown again.
            this.CheckStartRetryTimer();
        }

        /// <summary>
        /// Hides the error window and stops the retry timer. It runs on the UI thread, using the
        /// cached delegate when called from a worker thread. The download callbacks call it on
        /// every success or progress, so activity cancels any pending automatic retry.
        /// </summary>
        private void HideNonBlockingErrorMessage()
        {
            // delegate invocation
            if (this.InvokeRequired)
            {
                if (null == _nonBlockHideDel)
                    _nonBlockHideDel = new HideNonBlock(this.HideNonBlockingErrorMessage);
                this.Invoke(_nonBlockHideDel);
                return;
            }

            if (_simpleMsg != null)
                _simpleMsg.Hide();

            this.StopRetryTimer();
        }

        /// <summary>
        /// The user's Retry button: the message is hidden and the timer handler runs at once on
        /// this thread instead of waiting for the timer.
        /// </summary>
        private void RetryDownload()
        {
            this.HideNonBlockingErrorMessage();
            this.RetryTimerElapsed(null, null);
        }

        /// <summary>
        /// The user's Cancel button: the message is hidden, and the abort is queued on the UI
        /// thread with BeginInvoke so the message window's event returns first.
        /// </summary>
        public void CancelError()
        {
            this.HideNonBlockingErrorMessage();
            this.BeginInvoke(new AbortRestoreDelegate(this.AbortRestore));
        }

        /// <summary>
        /// Runs the abort button's handler on the UI thread. The error message is hidden only if
        /// the abort actually took effect.
        /// </summary>
        public void AbortRestore()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new AbortRestoreDelegate(this.AbortRestore));
                return;
            }

            this.BtnAbortRestoreClick(null, null);
            if (this.IsAbort())
            {
                this.HideNonBlockingErrorMessage();
            }
        }

        /// <summary>
        /// Starts the retry timer unless it is already enabled. The timer and its Elapsed handler
        /// are created once and reused, so RetryTimerElapsed is never subscribed twice.
        /// </summary>
        private void CheckStartRetryTimer()
        {
            if (this.IsRetryTimerRunning())
            {
                CoreStaticMembers.ologger.LogToFile("Retry timer running, will not start a new instance");
                return;
            }
            if (_retryTimer == null)
            {
                _retryTimer = new System.Timers.Timer(300000D);//Timer 5 Minute
                _retryTimer.Elapsed += new ElapsedEventHandler(RetryTimerElapsed);
            }
            _retryTimer.Enabled = true;
            _retryTimer.Start();
            CoreStaticMembers.ologger.LogToFile("Retry timer started");
        }

        /// <summary>
        /// Only acts when the timer exists and is enabled, so calling it with no timer is harmless.
        /// </summary>
        private void StopRetryTimer()
        {
            if (IsRetryTimerRunning() == true)
            {
                CoreStaticMembers.ologger.LogToFile("Stopping retry timer");
                _retryTimer.Enabled = false;
                _retryTimer.Stop();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread when the retry timer fires, or directly from RetryDownload.
        /// It either wakes the waiting download session through _retryEvent or, for cold storage,
        /// starts a fresh list check.
        /// </summary>
        private void RetryTimerElapsed(object sender, ElapsedEventArgs e)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(string.Empty);       // Reset current thread culture to user's region instead of UI language (otherwise exceptions might occour when current UI langugae is any Right-To-Left language).

            CoreStaticMembers.ologger.LogToFile("Retry timer signaled");
            // re-enter the retry session if:
            // a. not already in retry session (or aborting restore)
            // b. the downloadfeeder thread is running
            if (IsRetryingDownload() || this.IsAbort())
            {
                CoreStaticMembers.ologger.LogToFile("In retry session or aborting restore... Do nothing");
                return;
            }

            // The timer is stopped first, so it does not fire again while this retry is in
            // progress.
            StopRetryTimer();

            // A retry is only signalled while a batch is still pending and the feeder thread is
            // alive to consume the signal. Once _retryEvent is set, IsRetryingDownload returns
            // true and new errors are ignored.
            if (null != _retryEvent &&
                null != _downloadBatchEvent &&
                _downloadBatchEvent.GetRemainCount() > 0 &&
                null != _downloadFeederThread &&
                _downloadFeederThread.IsAlive == true)
            {
                // we are in the post download error state, it is safe
                // to perform this retry
                _retryEvent.Set();
            }
            else
            {
                // we are in either some other session or the thing finished, it can be:
                // 1. a gap between 2 download sessions, we have to start a new one
                // 2. clean shutdown
                if (_restoreWorker.bIsColdStorageRestore)
                {
                    // The periodic list check is stopped and run at once, so the cold-storage list
                    // is checked again without waiting for the list timer.
                    StopColdStorageListTimer();
                    ColdStorageCheckListElapsed(null, null);
                }
            }
        }

        /// <summary>
        /// Running means the timer exists and is enabled.
        /// </summary>
        private bool IsRetryTimerRunning()
        {
            if (null != _retryTimer && true == _retryTimer.Enabled)
                return true;
            return false;
        }

        /// <summary>
        /// Checks weather we are currently processing an error.
        /// We are processing an error when using the online service,
        /// When a connection error occour(this includes connection cirsuit connection timeout,
        /// server unavailable and other types of such problems) we immediately abort any transfer
        /// in progress, need to follow the same process as cold storage does but can't share same procedure,
        /// This method is to check whether we are in the process of showing the non blocking
        /// error message, and we have also aborted any transfer in progress
        /// </summary>
        /// <returns></returns>
        private bool IsProcessingOnlineRestoreError()
        {
            // WaitOne with a zero timeout reports the event's state without waiting.
            return _eventProcessingOnlineError.WaitOne(0);
        }

        /// <summary>
        /// With no retry event there can be no retry in progress.
        /// </summary>
        private bool IsRetryingDownload()
        {
            if (null == _retryEvent)
                return false;
            return _retryEvent.WaitOne(0);
        }

        /// <summary>
        /// Entry point for download errors from worker threads. Under the global download lock, it
        /// runs DownloadErrorHandler synchronously on the UI thread through Invoke. Nothing happens
        /// while the form is closing, and exceptions are swallowed.
        /// </summary>
        private void DownloadError(DalvoniaErrorCodes code)
        {
            try
            {
                lock (_globalDownloadEventsLock)
                {
                    if (false == this._bFormClosing)
                    {
                        object[] myparams = new object[1];
                        myparams[0] = code;
                        DownloadErrorHandlerDelegate mydel = new DownloadErrorHandlerDelegate(this.DownloadErrorHandler);
                        this.Invoke(mydel, new object[] { myparams });
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts the cold-storage list timer unless it is already enabled. As with the retry
        /// timer, the timer and its handler are created once.
        /// </summary>
        private void CheckStartColdStorageListTimer()
        {
            if (IsColdStorageListTimerRunning())
                return;

            CoreStaticMembers.ologger.LogToFile("Starting List Timer");
            if (_coldStorageListCheckTimer == null)
            {
                _coldStorageListCheckTimer = new System.Timers.Timer(900000D);//Timer 15 Minute
                _coldStorageListCheckTimer.Elapsed += new ElapsedEventHandler(ColdStorageCheckListElapsed);
            }
            _coldStorageListCheckTimer.Enabled = true;
            _coldStorageListCheckTimer.Start();
        }

        /// <summary>
        /// Disables the list timer if it exists. A timer that was never created is ignored.
        /// </summary>
        private void StopColdStorageListTimer()
        {
            if (_coldStorageListCheckTimer != null)
            {
                _coldStorageListCheckTimer.Enabled = false;
                _coldStorageListCheckTimer.Stop();
            }
        }

        /// <summary>
        /// Running means the timer exists and is enabled.
        /// </summary>
        private bool IsColdStorageListTimerRunning()
        {
            if (_coldStorageListCheckTimer != null && _coldStorageListCheckTimer.Enabled)
                return true;
            return false;
        }

        /// <summary>
        /// Body of the cold-storage list check thread. It stops the list timer, forces pending
        /// transactions to be committed, and polls every 500 ms until the feeder thread has ended.
        /// Only then does it send the list check request, under _feederLock.
        /// </summary>
        private void CheckListThread()
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(string.Empty);       // Reset current thread culture to user's region instead of UI language (otherwise exceptions might occour when current UI langugae is any Right-To-Left language).

            this.StopColdStorageListTimer();
            this._restoreWorker.ForceCommitAllPendingTransactions(true);
            while(this._downloadFeederThread != null && this._downloadFeederThread.IsAlive == true)
            {
                Thread.Sleep(500);
            }
            lock(this._feederLock)
            {
                // Holding _feederLock keeps the request from overlapping other work that uses the
                // same lock.
                this.SendColdStorageListCheckRequest();
            }
        }

        /// <summary>
        /// Handler for the list timer, also called directly from RetryTimerElapsed with null
        /// arguments. It starts CheckListThread on a new thread stored on _ThisForm, so the caller
        /// returns without waiting for the feeder thread to end.
        /// </summary>
        private void ColdStorageCheckListElapsed(object sender, ElapsedEventArgs e)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(string.Empty);       // Reset current thread culture to user's region instead of UI language (otherwise exceptions might occour when current UI langugae is any Right-To-Left language).

            this._ThisForm._csListCheckThread = new Thread(new ThreadStart(this.CheckListThread));
            this._ThisForm._csListCheckThread.Start();
        }
        #endregion
    }
}
