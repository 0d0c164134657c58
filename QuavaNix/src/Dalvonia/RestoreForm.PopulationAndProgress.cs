/*
 * Runs the population of SQL items, and optionally file items, through a hidden PopulateFiles
 * window, then turns restore progress reports into the on-screen progress display.
 * StartSQLPopulation polls that window every 500 ms until it stops. While polling it handles user
 * abort and restarts after a failure, optionally forcing a restart when the server reports a
 * pending call. On success it filters the delta list and computes weighted totals, replays
 * finished work when a cold-storage restore is continued, and hands off to StartRestore on a new
 * thread. CopyProgress and XDeltaComplete build ProgressInfo records and pass them through Invoke
 * to ComputeProgress, which turns per-file progress into running byte counters and drives
 * UpdateProgressUI; both methods share LockProgress, SpeedLock, _restoreNames and
 * _restoreStatusCount.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using JalteTra;
using GetFilesAndFolders;
using Microsoft.WindowsAPICodePack.Dialogs;
using Transitions;
using ZetaLongPaths;
using Dalvonia;
using Dalvonia.CommonTypes;
using Clipboard = System.Windows.Forms.Clipboard;
using Control = System.Windows.Forms.Control;
using File = System.IO.File;
using Label = System.Windows.Forms.Label;
using ListViewItem = System.Windows.Forms.ListViewItem;
using Timer = System.Threading.Timer;
using QuavaNix;
using DalvoniaSharedLib;
using Type = System.Type;

namespace Dalvonia {
    public partial class RestoreForm : Form {
        #region Event Handlers

        /// <summary>
        /// Blocks its calling thread in a 500 ms polling loop and does all form work through
        /// Invoke, so calling it on the UI thread would freeze the window for the whole population.
        /// It ends either by finalizing the UI as failed, or by closing the application, or by
        /// starting StartRestore on a new thread.
        /// </summary>
        void StartSQLPopulation(Dictionary<string, RestoreWorkers.RestoreMachineSQLItemInfo> SQLfilesToPopulate, Dictionary<string, RestoreWorkers.RestoreMachineItemInfo> filesToPopulate = null)
        {
            CoreStaticMembers.ologger.LogToFile("StartPopulation -- BEGIN");

            // An empty culture name gives the invariant culture, so numbers formatted or parsed
            // later on this thread do not depend on the machine's regional settings.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(string.Empty);
            // Reloads stored settings here because the IsSystemBackup checks further down read
            // them.
            Settings.GetInstance().LoadState();

            //sends notification to the autostart mediator for the application to not close immediately after each restore no matter!
            if (RestoreStartedEvent != null)
            {
                // BeginInvoke raises the event asynchronously, so a slow handler cannot hold up
                // the start of population.
                RestoreStartedEvent.BeginInvoke(null, null);
            }
            QuavaNixMain.ShowTray();

            // Check if this is a cold storage restore
            if (_restoreWorker.bIsColdStorageRestore)
            {
                // Cold-storage restores start this abort-file check before population begins.
                CheckStartCSAbortFilesTimer();
            }
            
            // Puts the form into its calculating state while the totals are still unknown.
            SetCalculatingState();

            // The hidden window is made and shown on the UI thread: under Mono two threads laying out
            // text at once (libgdiplus with pango) corrupt the heap.
            PopulateFiles populateForm = (PopulateFiles)Invoke(new Func<PopulateFiles>(() => new PopulateFiles(_ThisForm._restoreWorker, ContinueOldCSRestore)));

            // Centers on the parent so the window is placed sensibly if it is ever made visible.
            populateForm.StartPosition = FormStartPosition.CenterParent;

            // Dont show in taskbar, but IS able to be activated
            populateForm.ShowInTaskbar = false;

            // Marked invisible before Show, so the Show call below does not leave a visible window
            // behind once Hide has run.
            populateForm.Visible = false;

            // SQL items are always handed over; file items are added only when the caller supplied
            // them.
            populateForm.SetSQLFilesToPopulate(SQLfilesToPopulate);
            if (filesToPopulate != null)
                populateForm.SetFilesToPopulate(filesToPopulate);

            // Passes the form's user info to the population window before it starts running.
            populateForm.SetUserInfo(_ThisForm._UserInfo);

            // Both Show and Hide go through Invoke because the window was created on, and belongs
            // to, the UI thread.
            Invoke(new MethodInvoker(populateForm.Show));

            // Populate starts at Show, so hide it
            Invoke(new MethodInvoker(populateForm.Hide));

            // Start populating files
            populateForm.StartPopulating(false);

            // Starts false and becomes true only after the user agrees to force-cancel previous
            // jobs; once set, it stays true for every later restart inside the loop.
            bool bForceResumeCS = false;

            // Raised only for the duration of the polling loop and cleared as soon as the loop
            // exits.
            isPopulating = true;             
            // Enter population detect loop
            while (populateForm.IsRunning())
            {
                // Abort is checked once per poll. Breaking out still leads to the exit-code check
                // below, which then takes the failure path.
                if (IsAbort())
                {
                    populateForm.AbortJob();
                    break;
                }

                // A failure restarts population. Only ERR_SERVER_CALL_PENDING asks the user first;
                // any other reason restarts at once with the current force flag.
                if (populateForm.Failed)
                {
                    // We will try to resume the CS job -- Ask the user to confirm
                    if (populateForm.FailReason == DalvoniaSharedLib.DalvoniaErrorCodes.ERR_SERVER_CALL_PENDING)
                    {
                        // Populate thread will only fire this event if we are starting a new CS restore
                        // In this case we need to Force Cancel a previous CS job so that we can start this one
                        if (IsForceCancelPreviousJobs())
                        {
                            // Mark that we need to call Server.Resume with force abort flag
                            bForceResumeCS = true;
                            // Clear the sJob ID from restoreEngine
                            // If we dont clear this, the code comparing the delta with the original file, wont work properly
                            // since the sID has changed.
                            _restoreWorker.sColdStorageJobIDs = new Dictionary<string, string>();
                        }
                        else
                        {
                            // The user declined to cancel the earlier job, so population is
                            // aborted and polling stops.
                            populateForm.AbortJob();
                            break;
                        }

                    }

                    // Passes the force flag so the restarted run can cancel the previous
                    // cold-storage job when the user approved it.
                    populateForm.StartPopulating(bForceResumeCS);

                    // Cleared after the restart so the same failure is not handled again on the
                    // next poll.
                    populateForm.Failed = false;
                }

                CoreStaticMembers.ologger.LogToFile("Population still running. Waiting to finish");
                CoreStaticMembers.ologger.LogToFile("Failed: " + populateForm.Failed);
                CoreStaticMembers.ologger.LogToFile("ExitCode: " + populateForm.GetExitCode());
                // Polling interval; abort and failure are therefore noticed within about half a
                // second.
                Thread.Sleep(500);
            }
            CoreStaticMembers.ologger.LogToFile("Population finished");
            // Cleared before the result is examined, whether population succeeded, failed or was
            // aborted.
            isPopulating = false;

            // Check population of SQL results
            PopulateFiles.ExitCode populationExitCode = populateForm.GetExitCode();
            // Any exit code other than ErrSuccess ends here, without the restore thread ever being
            // started.
            if (populationExitCode.ExitError != PopulateFiles.PopulationError.ErrSuccess)
            {
                CoreStaticMembers.ologger.LogToFile("Population failed with error code: " + populationExitCode.ExitError);

                // Integrity failure of a continued cold-storage job: interactive or system-backup
                // runs discard the stored job and continue to the abort path below, while other
                // runs close the UI and the application.
                if (ContinueOldCSRestore && populateForm.IsFailIntegrity())
                {
                    if (Environment.UserInteractive || Settings.GetInstance().IsSystemBackup())
                    {
                        // Clears the worker before the local cold-storage data is deleted.
                        _restoreWorker.ClearWorker();

                        // Delete all csrestore files from local disk
                        ClearCSData();
                    }
                    else
                    {
                        CoreStaticMembers.ologger.LogError("Failed verifying job integrity, exiting application");

                        // Closes the UI and then the application; the return stops anything after
                        // this from running.
                        ForceCloseUI(false, true);

                        QuavaNixMain.CloseApp();
                        return;
                    }
                }

                // Abort the population
                _bPopulationAborted = true;

                // After this log line the UI is finalized as if the restore had ended, and the
                // method returns without creating the restore thread.
                CoreStaticMembers.ologger.LogToFile("Failed to populate files: " + populationExitCode.ExitError);

                // Set everything in the UI as if it has finished

                FinalizeRestore();

                return;
            }

            // Takes the worker that population filled in; the filtering and totals below depend on
            // its lists.
            _ThisForm._restoreWorker = populateForm.GetFinishedWorker();

            // Filter out all unneccessary files
            CoreStaticMembers.ologger.LogToFile("Filtering delta list");
            // Filtering runs before the counts and sizes are read, so the totals cover only the
            // items that are left.
            _restoreWorker.FilterDeltaList(false);
            CoreStaticMembers.ologger.LogToFile("Delta list filteration completed");


            // A SQL restore counts as a single item, so its file count is fixed at 1.
            _totalFilesCount = FilesRestore ? (ulong)_restoreWorker.GetRestoreFilesCount() : 1;
            CoreStaticMembers.ologger.LogToFile("Total files count: " + _totalFilesCount);

            // The weights here match the ones in ComputeProgress, so processed bytes can reach
            // this total. Files: download 1000 and copy 2000 give 700 + 600 = 1300. SQL: copy
            // 1000, download 500 and DB restore 1000 give 400 + 100 + 400 = 900.
            _totalRestoreSize = FilesRestore ? (ulong)(0.7 * _restoreWorker.nTotalDownloadSize + 0.3 * _restoreWorker.nTotalCopySize) : (ulong)((float)(0.4 * _restoreWorker.nTotalCopySize) + (float)(0.2 * _restoreWorker.nTotalDownloadSize) + (float)(0.4 * _restoreWorker.nTotalDBRestoreSize));
            CoreStaticMembers.ologger.LogToFile("total restore size: " + _totalRestoreSize);
            // An ERR_TYPE record matches no byte counter in ComputeProgress, so this first call
            // mostly refreshes the display against the new totals when the update throttle allows.
            var progressInfo = new ProgressInfo() { type = ProgressInfo.ProgressType.ERR_TYPE };

            // The same delegate is reused for the cold-storage replays below.
            ComputeProgressDelegate d = ComputeProgress;
            this.Invoke(d, new object[] {new object[] {progressInfo}});

            if (ContinueOldCSRestore) // if this is a continued CS restore, load existing restore items
			{
				CoreStaticMembers.ologger.LogToFile("Verifying CS restore files");
				// Totals of work that a continued cold-storage restore had already finished,
				// rebuilt from the worker's finished list.
				ulong downloadBytes = 0;
				ulong copyBytes = 0;
				ulong blockSourceBytes = 0;

				// The failed count is rebuilt from scratch out of the finished list, not added to
				// the existing value.
				_totalFailedCount = 0;
				CoreStaticMembers.ologger.LogToFile("Verifying finished items");
				// Each finished key is looked up in the restore list to get its sizes.
				foreach (ulong key in _restoreWorker.GetFinishedItemsKeys())
				{
					RestoreFileInfoItem item = _restoreWorker.GetItemInRestoreListByID(key);
					CoreStaticMembers.ologger.LogToFile("File restore done: " + item.FilePath);

					// For downloads, a ranged file counts its fill size and other files count
					// their compressed size; every finished file adds its flat size to the copy
					// total.
					ulong copyBytesThisFile = item.IsRangedFile ? item.FillSize : item.FileSizeCompressed;
					downloadBytes += copyBytesThisFile;
					copyBytes += item.FileSizeFlat;
					CoreStaticMembers.ologger.LogToFile("Total download bytes finished: " + downloadBytes);
					CoreStaticMembers.ologger.LogToFile("Total copy bytes finished: " + copyBytes);

					// A block-source item adds the flat sizes of both its source and its block
					// file, the same sum that XDeltaComplete reports on completion.
					if(item.IsBlockSource)
					{
						var DeltaItem = _restoreWorker.GetItemFromDeltaListByID(key);
						blockSourceBytes += (DeltaItem.BlockSourceItem.FileSizeFlat + DeltaItem.BLockItem.FileSizeFlat);
						CoreStaticMembers.ologger.LogToFile("Total BL bytes finished: " + blockSourceBytes);
					}


					RestoreWorkers.FinishedItems finishedItem = _restoreWorker.GetFinishedItemById(key);
					// Items finished without success are counted as failed only in a files
					// restore.
					if (finishedItem != null && !finishedItem.IsSuccess)
					{
						CoreStaticMembers.ologger.LogToFile("File failed to restore: " + finishedItem.ItemPath);
						if (FilesRestore)
							_totalFailedCount++;
						continue;
					}

				}


                Thread.Sleep(1000);
				// update UI
				CoreStaticMembers.ologger.LogToFile("Updating restore UI values");
				// Sent even when no download bytes remain but items have finished, so the finished
				// count is refreshed through the completion path.
				if ((downloadBytes > 0) || (_restoreWorker.GetFinishedItemsCount() > 0))
				{
					// The ProgressInfo object is reused with an unchanged fileId, so all three
					// replays hit the same per-file entry in ComputeProgress. Progress equal to
					// total passes the size check, and bForceRefresh skips the update throttle.
					progressInfo.type = ProgressInfo.ProgressType.DOWNLOAD;
					progressInfo.ProgressSizeBytes = downloadBytes;
					progressInfo.TotalFileSizeBytes = downloadBytes;
					progressInfo.bComplete = true;
					progressInfo.bForceRefresh = true;
					this.Invoke(d, new object[] {new object[] {progressInfo}});
				}

				if(copyBytes > 0)
				{
					// Replays the finished copy bytes into the copy counter.
					progressInfo.type = ProgressInfo.ProgressType.COPY;
					progressInfo.ProgressSizeBytes = copyBytes;
					progressInfo.TotalFileSizeBytes = copyBytes;
					progressInfo.bComplete = true;
					progressInfo.bForceRefresh = true;
					this.Invoke(d, new object[] { new object[] { progressInfo } });
				}

				if(blockSourceBytes > 0)
				{
					// Block-source bytes also go into the copy counter in ComputeProgress.
					progressInfo.type = ProgressInfo.ProgressType.BLOCK_SOURCE;
					progressInfo.ProgressSizeBytes = blockSourceBytes;
					progressInfo.TotalFileSizeBytes = blockSourceBytes;
					progressInfo.bComplete = true;
					progressInfo.bForceRefresh = true;
					this.Invoke(d, new object[] { new object[] { progressInfo } });
				}
			}

            CoreStaticMembers.ologger.LogToFile("Populating files finished. Start restore process");
            // Start download process
            _startRestoreThread = new Thread(StartRestore);
            _startRestoreThread.Start();
        }

        /// <summary>
        /// Tests _abortEvent with a zero timeout, so the answer comes back at once and the caller
        /// never blocks.
        /// </summary>
        private bool IsAbort()
        {
            return _abortEvent.WaitOne(0);
        }

        #endregion

        #region UI Helpers

        /// <summary>
        /// Every shown caller reaches this through Invoke, so it runs on the UI thread. obj[0] must
        /// be a ProgressInfo. The work happens under LockProgress, and any exception is discarded,
        /// leaving the counters as they stood at that point.
        /// </summary>
        void ComputeProgress(object[] obj)
        {
            try
            {
                lock (LockProgress)
                {
                    //Exit function if progress is invalid
                    var progressInfo = (ProgressInfo) obj[0];
                    // A null record changes nothing.
                    if (progressInfo == null) return;

                    // Turns an offset ID into a file ID. A result of 0 means no mapping, and the
                    // raw fileId is used instead.
                    ulong id = _restoreWorker.GetFileIdFromOffset(progressInfo.fileId);

                    if (id == 0)
                        id = progressInfo.fileId;

                    // A Count of 1 or more registers the id once, with the value Count - 1. A
                    // Count of 0 removes it. The size of this table is what GetStatusString
                    // reports as files being restored.
                    if (progressInfo.Count >= 1)
                    {
                        if (!_restoreStatusCount.ContainsKey(id))
                            _restoreStatusCount.Add(id, progressInfo.Count - 1);
                    }
                    else
                    {
                        try
                        {
                            if (_restoreStatusCount.ContainsKey(id))
                                _restoreStatusCount.Remove(id);
                        }
                        catch
                        {
                        }
                    }


                    //Exit function if progress is invalid
                    if (progressInfo.ProgressSizeBytes > progressInfo.TotalFileSizeBytes) return;

                    // A known id is measured against its stored baseline. An unknown id is counted
                    // in full as a first report.
                    if (_currentFilesProgress.ContainsKey(id))
                    {
                        string filename = progressInfo.fileName;
                        //Save filename of the item being restored
                        try
                        {
                            // Only names from reports that are not yet complete are queued.
                            // GetStatusString falls back to this queue when a report carries no
                            // name.
                            lock (_restoreNames)
                            {
                                if (!_restoreNames.Contains(filename) && !progressInfo.bComplete &&
                                    !string.IsNullOrEmpty(filename))
                                    _restoreNames.Add(filename);
                            }
                        }
                        catch
                        {
                        }

                        // Each type keeps its own baseline inside the same ProgressBytes, so
                        // download and copy progress for one id do not interfere.
                        switch (progressInfo.type)
                        {
                            case ProgressInfo.ProgressType.COPY:
                                ProgressBytes oldProgress;
                                _currentFilesProgress.TryGetValue(id, out oldProgress);
                                if (oldProgress == null)
                                    oldProgress = new ProgressBytes();

                                // A backward report wraps the ulong subtraction, and the cast to
                                // long turns it negative. Example: a report of 100 after a
                                // baseline of 300 gives -200, so the switch breaks and nothing is
                                // added.
                                var differenceCopy = (long) (progressInfo.ProgressSizeBytes - oldProgress.LastCopyProgress);

                                // We need this to break at the following scenario:
                                // For block source, we send two progress messages for the source and block file.
                                // Once we get a progressUpdate with progressSize == totalSize, we skip it because we do not want to show it
                                // after the copy is fully finished. 
                                // We need to skip it because, a moment after, we send another ProgressUpdate from the BL with Progress == total size of file,
                                // which would result in double accounting of this progress as we would have already added it
                                // to lastProgress for source file
                                if (differenceCopy < 0)
                                    break;

                                // Only the growth since the last report is added, so repeated
                                // reports for one file are not counted twice.
                                _currentCopyBytes += (ulong) differenceCopy;

                                oldProgress.LastCopyProgress = progressInfo.ProgressSizeBytes;

                                // A completed file's entry is removed, so a later report for the
                                // same id starts over in the first-report branch.
                                if (progressInfo.bComplete)
                                {
                                    try
                                    {
                                        _currentFilesProgress.Remove(id);
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    _currentFilesProgress[id] = oldProgress;
                                }
                                break;

                            // Follows the same pattern as COPY and feeds the same copy counter.
                            case ProgressInfo.ProgressType.BLOCK_SOURCE:
                                _currentFilesProgress.TryGetValue(id, out oldProgress);
                                if (oldProgress == null)
                                    oldProgress = new ProgressBytes();

                                var differenceBlockSource =
                                    (long) (progressInfo.ProgressSizeBytes - oldProgress.LastCopyProgress);

                                // We need this to break at the following scenario:
                                // For block source, we send two progress messages for the source and block file.
                                // Once we get a progressUpdate with progressSize == totalSize, we skip it because we do not want to show it
                                // after the copy is fully finished. 
                                // We need to skip it because, a moment after, we send another ProgressUpdate from the BL with Progress == total size of file,
                                // which would result in double accounting of this progress as we would have already added it
                                // to lastProgress for source file
                                if (differenceBlockSource < 0)
                                    break;

                                _currentCopyBytes += (ulong) differenceBlockSource;

                                // Only a tenth of the reported bytes is kept as the baseline, so
                                // the next report for this id is measured from that tenth. After a
                                // report of 1000 the baseline is 100.
                                oldProgress.LastCopyProgress =
                                    (ulong) (progressInfo.ProgressSizeBytes *
                                            0.1);

                                if (progressInfo.bComplete)
                                {
                                    try
                                    {
                                        _currentFilesProgress.Remove(id);
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    _currentFilesProgress[id] = oldProgress;
                                }
                                break;

                            // Unlike the other types, this looks up and stores by the raw fileId
                            // rather than the mapped id.
                            case ProgressInfo.ProgressType.DOWNLOAD:
                                _currentFilesProgress.TryGetValue(progressInfo.fileId, out oldProgress);
                                if (oldProgress == null)
                                    oldProgress = new ProgressBytes();

                                var differenceDownload = (long)(progressInfo.ProgressSizeBytes - oldProgress.LastDownloadProgress);

                                // Zero growth is skipped as well, and a completed download never
                                // removes its entry.
                                if (differenceDownload <= 0)
                                    break;

                                _currentDownloadBytes += (ulong) differenceDownload;

                                oldProgress.LastDownloadProgress = progressInfo.ProgressSizeBytes;
                                _currentFilesProgress[progressInfo.fileId] = oldProgress;

                                break;

                            // DB restore bytes get their own counter, which only the SQL weighting
                            // reads.
                            case ProgressInfo.ProgressType.DBRESTORE:
                                _currentFilesProgress.TryGetValue(id, out oldProgress);
                                if (oldProgress == null)
                                    oldProgress = new ProgressBytes();

                                var differenceDB = (long) (progressInfo.ProgressSizeBytes - oldProgress.LastDBRestoreProgress);
                                // Zero growth passes, which still allows the bComplete branch to
                                // remove the entry.
                                if (differenceDB < 0)
                                    break;

                                _currentDBRestoredBytes += (ulong) differenceDB;

                                oldProgress.LastDBRestoreProgress = progressInfo.ProgressSizeBytes;
                                if (progressInfo.bComplete)
                                {
                                    try
                                    {
                                        _currentFilesProgress.Remove(id);
                                    }
                                    catch
                                    {
                                    }
                                }
                                else
                                {
                                    _currentFilesProgress[id] = oldProgress;
                                }
                                break;

                        }
                    }
                    else
                    {
                        // New progress value. Add it
                        ProgressBytes newProgress = new ProgressBytes();

                        if (progressInfo.type == ProgressInfo.ProgressType.DOWNLOAD)
                        {
                            newProgress.LastDownloadProgress = progressInfo.ProgressSizeBytes;
                            _currentDownloadBytes += progressInfo.ProgressSizeBytes;
                        }

                        else if (progressInfo.type == ProgressInfo.ProgressType.COPY)
                        {
                            newProgress.LastCopyProgress = progressInfo.ProgressSizeBytes;
                            _currentCopyBytes += progressInfo.ProgressSizeBytes;
                        }
                        else if (progressInfo.type == ProgressInfo.ProgressType.BLOCK_SOURCE)
                        {
                            newProgress.LastCopyProgress = progressInfo.ProgressSizeBytes;
                            _currentCopyBytes += progressInfo.ProgressSizeBytes;
                        }

                        else if (progressInfo.type == ProgressInfo.ProgressType.DBRESTORE)
                        {
                            newProgress.LastDBRestoreProgress = progressInfo.ProgressSizeBytes;
                            _currentDBRestoredBytes += progressInfo.ProgressSizeBytes;
                        }

                        if (!progressInfo.bComplete)
                            _currentFilesProgress[progressInfo.fileId] = newProgress;
                    }

                    // Same weights as _totalRestoreSize. Example for files: download 500 and copy
                    // 1000 give 350 + 300 = 650.
                    if (FilesRestore)
                    {
                        _totalSizeProcessed = (ulong)(float)(0.7 * _currentDownloadBytes);
                        _totalSizeProcessed += (ulong)(float)(0.3 * _currentCopyBytes);
                    }
                    else
                    {
                        _totalSizeProcessed = (ulong)(float)(0.2 * _currentDownloadBytes);
                        _totalSizeProcessed += (ulong)(float)(0.4 * _currentCopyBytes);
                        _totalSizeProcessed += (ulong)(float)(0.4 * _currentDBRestoredBytes);
                    }

                    //Calculate total items finished
                    if (progressInfo.bComplete)
                    {
                        lock (FinishedCountLock)
                        {
                            if (FilesRestore)
                            {
                                _totalItemsFinished =
                                    (ulong) (_restoreWorker == null ? 0 : _restoreWorker.GetFinishedItemsCount());
                            }
                            else
                            {
                                _totalItemsFinished = 0;
                            }
                        }
                    }

                    //If the propogated size exceeds the restore size (for some files), signal that we reached the end of total restore
                    if ((_totalSizeProcessed > _totalRestoreSize) || (_totalItemsFinished > _totalFilesCount))
                        _totalSizeProcessed = _totalRestoreSize;
                    else if (_totalItemsFinished != _totalFilesCount || _restoreNames.Count > 0) //OR there are still files in queue
                    {
                        //We need to void appearence of 100% if the restore still isn't at the very end, so we adjust restore so that it never hits more than 98%
                        //Floating point calculations
                        double perc = ((double) _totalSizeProcessed/_totalRestoreSize);
                        if (perc > .98)
                            _totalSizeProcessed = (ulong) (float) (0.99*_totalRestoreSize);
                    }

                    //Initialize time related variables
                    //Adjust for number of cores - faster CPU, more updates / less time delay between updates
                    int ms = 2000/(Environment.ProcessorCount > 4 ? 4 : Environment.ProcessorCount);
                    // The refresh interval is 2000 ms divided by the core count, capped at 4
                    // cores: 1 core gives 2000 ms, 2 cores 1000 ms, and 4 or more 500 ms.
                    DateTime now = DateTime.Now;
                    TimeSpan diff = new TimeSpan(0, 0, 0, 0, ms);

                    // Draws only when the interval has passed or the report forces it. No drawing
                    // happens while the form is closing, and the timestamp moves only when
                    // something was actually drawn.
                    if ((now >= _lastProgress.Add(diff)) || (progressInfo.bForceRefresh))
                    {
                        if (!_bFormClosing)
                        {
                            UpdateProgressDel d = UpdateProgressUI;
                            // Already on the UI thread, so this Invoke runs in place.
                            // UpdateProgressUI's lock on LockProgress re-enters the monitor this
                            // thread already holds.
                            this.Invoke(d, new object[] {new object[] {_totalSizeProcessed, progressInfo}});
                            _lastProgress = now;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Negative or NaN speeds become 0, and the rest are truncated: 1234.9 becomes 1234. The
        /// work is done under SpeedLock because UpdateProgressUI reads the value.
        /// </summary>
        void UpdateDownloadSpeed(double dSpeedinBytes)
        {
            try
            {
                lock (SpeedLock)
                {
                    //Normalize
                    if (dSpeedinBytes < 0 || Double.IsNaN(dSpeedinBytes))
                        dSpeedinBytes = 0;

                    _downloadSpeed = (ulong) dSpeedinBytes;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// obj[0] is the processed size and obj[1] the ProgressInfo, which may be null. The method
        /// ends by filling the snapshot that GetProgressStats returns.
        /// </summary>
        void UpdateProgressUI(object[] obj)
        {
            try
            {
                lock (LockProgress)
                {
                    ulong sizeProcessed = (ulong) obj[0];
                    var info = (ProgressInfo) obj[1];

                    // Example: 250 processed of 1000 gives 25. With a zero total, the divisor
                    // equals the numerator, so any nonzero processed value gives 100.
                    int progressPercentage =
                        (int) ((float) (sizeProcessed*100)/
                               (float) (_totalRestoreSize > 0 ? _totalRestoreSize : sizeProcessed*100));
                    if (progressPercentage < 0) progressPercentage = 0;

                    // Shows at least 1% once any bytes have been processed.
                    if (progressPercentage == 0 && _totalSizeProcessed > 0)
                        progressPercentage = 1;

                    //Same as above but for files count
                    int filesLeftProgress =
                        (int) ((float) (_totalItemsFinished*100)/
                               (float) (_totalFilesCount > 0 ? _totalFilesCount : _totalItemsFinished*100));
                    // Same calculation for the count, also raised to 1 when bytes have been
                    // processed.
                    if (filesLeftProgress < 0) filesLeftProgress = 0;

                    if (filesLeftProgress == 0 && _totalSizeProcessed > 0)
                        filesLeftProgress = 1;

                    // Files restore: 60% of the size and 50% of the files give 0.42 + 0.15 = 0.57,
                    // shown as 57%. SQL restore: the size percentage alone.
                    double realProgress;

                    //For files restore...
                    if (FilesRestore)
                    {
                        //70/30 - 70% weight for files done size and 30% weight for number of files done
                        realProgress = (0.7*(progressPercentage/100.0)) + (0.3*filesLeftProgress/100.0);
                    }
                    else
                    {
                        realProgress = progressPercentage/100.0;
                    }

                    // Bar width scales the blended progress to the inner panel's width.
                    int newWidth = (int) (realProgress*panelProgressBarInner.Width);
                    lblRestoreProgress.Text = string.Format("{0}%", (int) Math.Floor(realProgress*100)); //percent text

                    //Status text
                    if (info != null)
                    {
                        if (FilesRestore)
                        {
                            // Files restores show the status line built by GetStatusString.
                            lblFileNameStatus.Text = GetStatusString(info.fileName);
                        }
                        else
                        {
                            // SQL restores show the server name and the second cell of the first
                            // selected database row, so a row must be selected at this point.
                            lblFileNameStatus.Text = _restoreWorker.SQLOptions.ServerName + "/" + dgvDatabases.SelectedRows[0].Cells[1].Value;
                        }
                    }

                    //Restore size text -finished/total
                    ulong finishedSize = (_totalSizeProcessed > _restoreWorker.nTotalCopySize
                        ? (ulong) (_totalSizeProcessed*.99)
                        : _totalSizeProcessed);

                    string countPart = string.Format("{0}/{1}", _totalItemsFinished, _totalFilesCount);
                    lblRestoredFilesCount.Text = string.Format(GHelper.GetResourceString("IDS_FILES_COUNT", true), countPart);

                    // Sizes are shown against nTotalCopySize, not the weighted total. Once
                    // processed passes that copy size, 99% of processed is shown: copy 1000 and
                    // processed 1200 show 1188.
                    lblRestoreSize.Text = string.Format("{0}/{1}", GHelper.SizeFormat(finishedSize),
                        GHelper.SizeFormat(_restoreWorker.nTotalCopySize));

                    //Restore speed text
                    if ((info != null) && (info.type == ProgressInfo.ProgressType.DOWNLOAD))
                    {
                        // Speed is refreshed only on download reports. For cold storage it drops
                        // to 0 when nothing is counted as restoring, no names are queued, or the
                        // queues are idle.
                        lock (SpeedLock)
                        {
                            //If all cold storage items are finished, speed should be 0
                            if (_restoreWorker.bIsColdStorageRestore)
                            {
                                if ((_restoreStatusCount.Count == 0) || (_restoreNames.Count == 0) ||
                                    _isColdStorageIdle)
                                {
                                    _downloadSpeed = 0;
                                }
                            }

                            //Print speed in a nice form
                            lblRestoreSpeed.Text = (_downloadSpeed > 0)
                                ? GHelper.SpeedFormat(_downloadSpeed)
                                : GHelper.GetResourceString("IDS_NOT_AVAILABLE", true);
                        }
                    }

                    //Failed count text
                    lblFailedCount.Text = string.Format(GHelper.GetResourceString("IDS_FILES_COUNT", true), _totalFailedCount);

                    // Animates over 200 ms, widening the bar by 10 and shifting it 10 to the left
                    // of the inner panel.
                    Transition transition = new Transition(new TransitionType_Linear(200));
                    transition.add(panelProgressBar, "Width", newWidth + 10);
                    transition.add(panelProgressBar, "Left", panelProgressBarInner.Left - 10);
                    transition.run();

                    // Created on the first draw, so GetProgressStats returns null until then.
                    if (_progressSet == null)
                        _progressSet = new RestoreProgress();

                    _progressSet.progressState = RestoreProgressState.Running;
                    _progressSet.CurrentFile = info != null ? info.fileName : "";
                    _progressSet.FailedCount = _totalFailedCount;
                    _progressSet.FinishedCount = _totalItemsFinished;
                    _progressSet.TotalCount = _totalFilesCount;
                    // Holds the size-only percentage, not the blended value shown in the label.
                    _progressSet.ProgressPercentage = progressPercentage;
                    _progressSet.FinishedSize = finishedSize;
                    _progressSet.TotalSize = _restoreWorker.nTotalCopySize;

                    lock (SpeedLock)
                    {
                        _progressSet.Speed = _downloadSpeed;
                    }
                }

                QuavaNixMain.ShowTray();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Returns true without asking if abort is already signalled. System-backup runs skip the
        /// confirmation; otherwise No returns false and changes nothing. After that, the event is
        /// set and the worker and download handler are told to abort.
        /// </summary>
        public bool AbortRestoreAndClose()
        {
            if (IsAbort())
                return true;

            if (!Settings.GetInstance().IsSystemBackup())
            {
                DialogResult dlgResult = GHelper.GMessageBox(
                GHelper.GetResourceString("RESTORE_ABORT_WARNING", true), GHelper.GetResourceString("APP_TITLE", true),
                MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);

                if (dlgResult == DialogResult.No)
                    return false;
            }
            
            if(_abortEvent != null)
                _abortEvent.Set();

            // Abort restore worker
            if(_restoreWorker != null)
                _restoreWorker.AbortWorker();

            // Abort online handler
            if(_downloadHandler != null)
            {
                _downloadHandler.vDownloadAbort(false);
            }

            return true;
        }

        /// <summary>
        /// Returns the live object that UpdateProgressUI keeps changing, not a copy.
        /// </summary>
        public RestoreProgress GetProgressStats()
        {
            return _progressSet;
        }

        #endregion

        #region SQL Copy Progress

        /// <summary>
        /// Builds the status line. Reads _restoreStatusCount and _restoreNames, and sets
        /// _isColdStorageIdle, which UpdateProgressUI uses for speed.
        /// </summary>
        string GetStatusString(string fileName)
        {
             int numOfFilesCurrentlyRestoring = _restoreStatusCount.Count;
             string returnString;
            
            if (IsAbort())
            {
                returnString = GHelper.GetResourceString("RESTORE_STATUS_ABORTING", true);
                return returnString;
            }
            
            // Saves the count read at entry.
            _nLastCount = numOfFilesCurrentlyRestoring;
            returnString = String.Format(GHelper.GetResourceString("RESTORE_STATUS_RESTORING", true), fileName);
            string additionalInfo = string.Empty;

            // Work left is the copy queue, plus the delta queue, plus the batch event's remaining
            // count when the batch event exists. Nothing left marks cold storage as idle.
            int downloadsLeft = _restoreWorker.GetCopyQueueCount() + _restoreWorker.GetDeltaQueueCount() +
                                       ((_downloadBatchEvent == null) ? 0 : _downloadBatchEvent.GetRemainCount());
            _isColdStorageIdle = (downloadsLeft <= 0);

            bool bReadying = false;
            // An empty name is replaced by the first non-empty queued name. Only when none is
            // found is the status treated as readying.
            if (string.IsNullOrEmpty(fileName))
            {
                // Either cold item is done, or current file name is invalid (may fail to be a proper file)
                // Then show the name of the next file to be processing
                lock (_restoreNames)
                {
                    foreach (string name in _restoreNames)
                    {
                        if (!string.IsNullOrEmpty(name))
                        {
                            fileName = name;
                            returnString = string.Format(GHelper.GetResourceString("RESTORE_STATUS_RESTORING", true), fileName);
                            break;
                        }
                    }
                }
                // No file names found
                if (string.IsNullOrEmpty(fileName))
                    bReadying = true;
            }

            // An idle or readying state replaces the whole text. Cold storage waits while idle or
            // until its first item arrives; other restores show readying.
            if (numOfFilesCurrentlyRestoring == 0 || _isColdStorageIdle || bReadying)
            {
                if (_restoreWorker.bIsColdStorageRestore && _isColdStorageIdle)
                {
                    returnString = string.Format(GHelper.GetResourceString("IDS_RESTORE_CS_WAIT", true));
                }
                else if (!_isAnyCSItemReceived && _restoreWorker.bIsColdStorageRestore)
                {
                    returnString = string.Format(GHelper.GetResourceString("IDS_RESTORE_CS_WAIT", true));
                }
                else
                {
                    returnString = string.Format(GHelper.GetResourceString("RESTORE_STATUS_READYING", true));
                }
            }

            else if (numOfFilesCurrentlyRestoring == 1)
            {
                additionalInfo = string.Empty;
            }

            else if (numOfFilesCurrentlyRestoring == 2)
            {
                additionalInfo = " ";
                additionalInfo += GHelper.GetResourceString("RESTOR_STATUS_RESTORING_ONE_MORE", true);
            }

            else if (numOfFilesCurrentlyRestoring > 2)
            {
                additionalInfo = " ";
                additionalInfo += string.Format(GHelper.GetResourceString("RESTOR_STATUS_RESTORING_MORE_FILES", true),
                    (numOfFilesCurrentlyRestoring - 1));
            }

            returnString += additionalInfo;

            return returnString;
        }

        #endregion


        #region QuavaNix Managers

        /// <summary>
        /// Skips items with an empty path, and skips everything while the form closes. The file
        /// name comes from RestoreLocation. Invoke blocks this thread until ComputeProgress has
        /// run.
        /// </summary>
        void CopyProgress(ulong fileID, ulong totalSize, ulong transferredSize)
        {
            RestoreFileInfoItem itemCopied = _restoreWorker.GetItemInRestoreListByID(fileID);
            if (!string.IsNullOrEmpty(itemCopied.FilePath) && !_bFormClosing)
            {
                ProgressInfo progressInfo = new ProgressInfo()
                {
                    type = ProgressInfo.ProgressType.COPY,
                    fileId = fileID,
                    fileName = ZlpPathHelper.GetFileNameFromFilePath(itemCopied.RestoreLocation),
                    ProgressSizeBytes = transferredSize,
                    TotalFileSizeBytes = totalSize
                };

                ComputeProgressDelegate d = ComputeProgress;
                this.Invoke(d, new object[] {new object[] {progressInfo}});
            }
        }

        /// <summary>
        /// Records the result of a block-source rebuild. Both restore-list items are reset,
        /// cold-storage DB entries are removed, and a completion report is sent.
        /// _restoreFinishEvent is signalled on every call, even when the item is missing or the
        /// form is closing.
        /// </summary>
        void XDeltaComplete(ulong sourceFileID, bool bSuccess, RestoreErrors error)
        {
            RestoreWorkers.DeltaItem deltaItem = _restoreWorker.GetItemFromDeltaListByID(sourceFileID);
            if ((deltaItem != null) && (!_bFormClosing))
            {
                // The source item is keyed by the hash of its FilePath in both the finished list
                // and the restore list.
                ulong origID = Platform.ComputeHash(deltaItem.BlockSourceItem.FilePath);

                // Update UI & worker etc...
                RestoreWorkers.FinishedItems finishedItem = new RestoreWorkers.FinishedItems()
                {
                    IsSuccess = bSuccess,
                    ItemPath =
                        !string.IsNullOrEmpty(deltaItem.BlockSourceItem.RestoreLocation)
                            ? deltaItem.BlockSourceItem.RestoreLocation
                            : deltaItem.BlockSourceItem.FilePath,
                    ItemPathHash = origID,
                    ErrorCode = error
                };

                _restoreWorker.AddFileToFinishedList(finishedItem.ItemPathHash, finishedItem, true);

                RestoreFileInfoItem finishedRestoreItem = _restoreWorker.GetItemInRestoreListByID(origID);
                // Clears the temporary location, the URL, the restore location and the chunks once
                // the result is stored.
                finishedRestoreItem.IsRestoreSuccess = bSuccess;
                finishedRestoreItem.TempCacheLocation = null;
                finishedRestoreItem.DownloadURL = null;
                finishedRestoreItem.RestoreLocation = null;
                finishedRestoreItem.ClearChunks();
                _restoreWorker.AddOrUpdateItemInRestoreList(origID, finishedRestoreItem, true);

                // Hashes the decimal text of origID to find the related item. It is updated only
                // if a real item with a path comes back.
                ulong deltaPathHash = Platform.ComputeHash(origID + "");
                //Get a copy of the actual restore item rather than using a cloned one from deltaItem
                finishedRestoreItem = _restoreWorker.GetItemInRestoreListByID(deltaPathHash);
                if (!string.IsNullOrEmpty(finishedRestoreItem.FilePath))
                {
                    finishedRestoreItem.IsRestoreSuccess = bSuccess;
                    finishedRestoreItem.TempCacheLocation = null;
                    finishedRestoreItem.DownloadURL = null;
                    finishedRestoreItem.RestoreLocation = null;
                    finishedRestoreItem.ClearChunks();
                    _restoreWorker.AddOrUpdateItemInRestoreList(deltaPathHash, finishedRestoreItem, true);
                }

                // Each removal has its own try, so a failure on the first ID still lets the second
                // be removed.
                if (_restoreWorker.bIsColdStorageRestore)
                {
                    // Remove cold file from restore cold DB
                    try
                    {
                        _restoreWorker.RemoveReadyCSItemFromDB(sourceFileID);
                    }
                    catch (Exception e)
                    {
                        CoreStaticMembers.ologger.LogException("Exception Message: ", e);
                    }
                    try
                    {
                        _restoreWorker.RemoveReadyCSItemFromDB(deltaPathHash);
                    }
                    catch (Exception e)
                    {
                        CoreStaticMembers.ologger.LogException("Exception Message: ", e);
                    }
                }

                // If fail, add it to failed count
                if (!bSuccess)
                {
                    // Failures are counted only in a files restore, under FailedCountLock.
                    lock (FailedCountLock)
                    {
                        if (FilesRestore)
                            _totalFailedCount++;
                    }
                }

                //Update progress to signal completion
                ProgressInfo progressInfo = new ProgressInfo()
                {
                    type = ProgressInfo.ProgressType.BLOCK_SOURCE,
                    fileId = sourceFileID,
                    fileName = ZlpPathHelper.GetFileNameFromFilePath(deltaItem.BlockSourceItem.RestoreLocation),
                    ProgressSizeBytes = deltaItem.BlockSourceItem.FileSizeFlat + deltaItem.BLockItem.FileSizeFlat,
                    TotalFileSizeBytes = deltaItem.BlockSourceItem.FileSizeFlat + deltaItem.BLockItem.FileSizeFlat,
                    bComplete = true,
                    bSuccess = bSuccess
                };

                ComputeProgressDelegate d = ComputeProgress;
                this.Invoke(d, new object[] {new object[] {progressInfo}});
            }

            // Signalled outside the check above, so the remaining count drops once for every call.
            _restoreFinishEvent.Signal();
            CoreStaticMembers.ologger.LogToFile("Restore finished for file: " + (deltaItem != null ? deltaItem.BlockSourceItem.RestoreLocation : string.Empty) +
                                            " Remaining files count: " + _restoreFinishEvent.GetRemainCount());
        }

        void CopyChunkComplete(ulong offsetId, bool bSuccess, RestoreErrors err)
        {
        }

        /// <summary>
        /// Null or empty paths are rejected before the accessibility check is made.
        /// </summary>
        bool VerfiyDestinationAccessibility(string destinationPath)
        {
            if (string.IsNullOrEmpty(destinationPath))
                return false;
            return new VerifyRestoreRequirements().IsLocationAccessible(destinationPath, false);
        }

        #endregion

    }
}
