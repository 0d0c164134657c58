/*
 * Runs the backup as a background-worker job and handles its completion, together with hybrid
 * connection setup and a separate online sync thread for manual runs. The DoWork handler
 * serializes runs through _backupThreadLock and the shared _backupThread field, then calls
 * DoBackup outside the lock. The Completed handler logs and reports any error and always sets
 * bBackupManagerCompleted. RunBackup signals eventRunBackupNow and can start one online sync
 * thread at a time. The block-level check compares each versioned file's stored cold-storage flag
 * with the current rules and deletes its signature or base file when they differ.
 */
using JalteTra;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Dalvonia.DeltaManagers;
using Dalvonia.xDeltaManager;
using System.ComponentModel;
using DalvoniaSharedLib;
using ZetaLongPaths;
using System.Data.Common;
using Dalvonia.HybridBackup;
using Dalvonia.CommonTypes;
using System.Globalization;

namespace Dalvonia.BackupManager
{
    internal partial class BackupManager
    {
        #region Backup Manager Operations

        private void OnBackupManager_DoWork(object sender, DoWorkEventArgs e)
        {
            // An empty culture name gives the invariant culture, so dates and numbers formatted
            // during the backup do not depend on the machine's locale.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(String.Empty);
            workerThread = Thread.CurrentThread;
            workerThread.Name = "OnBackupManager_DoWork_" + DateTime.Now.ToString("o");
            CoreStaticMembers.ologger.LogError("OnBackupManager_DoWork thread name: " + workerThread.Name);
            lock (_backupThreadLock)
            {
                CoreStaticMembers.ologger.LogToFile("Starting new backup thread.");

                var started = DateTime.Now;
                // Wait for existing backup thread to close.
                while (_backupThread != null && _backupThread.IsAlive && _backupThread.ManagedThreadId != Thread.CurrentThread.ManagedThreadId)
                {
                    Thread.Sleep(1000);
                    // The time check runs after each sleep. So with a live, named old thread the
                    // loop breaks after the fifth sleep, when about 5 seconds have passed.
                    if ((DateTime.Now - started).TotalSeconds >= 5 || String.IsNullOrEmpty(_backupThread.Name))
                    {
                        CoreStaticMembers.ologger.LogError("OLD BACKUP THREAD IS STILL RUNNING AFTER 10 SECONDS OF WAITING -- FORCE ABORT");
                        break;
                    }
                }

                // The current thread is recorded even if the old one is still alive after the wait
                // ends.
                _backupThread = Thread.CurrentThread;

                CoreStaticMembers.ologger.LogToFile("New backup thread Started. ");
            }
            // DoBackup runs outside the lock, so a later DoWork can take the lock and wait on this
            // thread.
            DoBackup();
        }

        private void OnBackupManager_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // When there is no inner exception, a placeholder exception is logged instead.
                CoreStaticMembers.ologger.LogException("Error running backup: " + e.Error.Message + "\n" + e.Error.StackTrace, (e.Error.InnerException == null) ? new Exception("No Exception found") : e.Error.InnerException);
                BackupManagerErrorOcurredEvent.Invoke(DalvoniaErrorCodes.E_COULD_NOT_INIT_BACKUP_MANAGER, e.Error.Message);
            }

            // Set on both the error and success paths.
            bBackupManagerCompleted = true;

            CoreStaticMembers.ologger.LogToFile("**************** Consumed   **************** ::: " + nConsumedFilesCount, LogActionStatus.InfoFail);
        }

        /// <summary>
        /// A failure reading the list or building the validator is logged and ends the scan; each
        /// item's own failure is logged by VerifyBlockLevelSingleFileStorage.
        /// </summary>
        public void VerifyBlockLevelFilesStorage()
        {
            try
            {
                Dictionary<ulong, VersioningInfoEx> blockLevelFiles;
                CoreStaticMembers.oVersioningManager.GetBlockLevelFiles(out blockLevelFiles);
                // One validator is built from the data XML path and shared by every item in the
                // loop.
                var coldStorageValidator = new ColdStorageValidator(Settings.GetInstance()._DalvoniaPaths.DataXMLPath);
                foreach (var item in blockLevelFiles)
                {
                    VerifyBlockLevelSingleFileStorage(item.Value, coldStorageValidator);
                }

            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("VerifyBlockLevelFilesStorage failed", ex);
            }
        }

        public void VerifyBlockLevelSingleFileStorage(VersioningInfoEx info, ColdStorageValidator coldVal)
        {
            try
            {
                // The ColdStorageFlag bit (0x40000) in m_flags marks the item as purge; it is compared below
                // against whether the path now falls under the cold-storage rules.
                bool isPurge = (info.m_flags & ColdStorageFlag) == ColdStorageFlag;


                // Junctions are followed unless DontFollowJunctions is set.
                var isItemInColdStorage = Settings.ValidateColdStorageitem(coldVal.IsColdStorageFile(info.m_sItemFullPath, !Settings.GetInstance()._Configurations.DontFollowJunctions));

                // A mismatch means the stored purge flag no longer agrees with the cold-storage
                // rules.
                if (isPurge != isItemInColdStorage)
                {

                    // If the 8388608 bit is set in m_flags, the RSync signature file is deleted.
                    // Otherwise the xdelta base file is deleted.
                    ZetaLongPaths.ZlpIOHelper.DeleteFile((info.m_flags & 8388608ul) == 8388608ul ? RSyncManager.GetSignatureFilePath(info.m_sItemFullPath) : xdeltaManager.GetBaseFilePath(info.m_sItemFullPath));

                }
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("VerifyBlockLevelSingleFileStorage failed for " + info.m_sItemFullPath, ex);
            }
        }

        /// <summary>
        /// Nothing happens if eventRunBackupNow has not been created. In that case no hybrid
        /// connection is made and no sync is started.
        /// </summary>
        public void RunBackup(bool notifyServer)
        {
            if (eventRunBackupNow != null)
            {
                if (Settings.GetInstance()._Configurations.EnbaleHybridBackup
                    && Settings.GetInstance()._Configurations.EnabledHybridPasswordProtection)
                {

                    // The remote location is connected before the event is set. This happens only
                    // when hybrid backup and its password protection are both enabled.
                    HybridNetworkLocationsAccess.INSTANCE.ConnectToRemoteNetworkLocation();

                }

                eventRunBackupNow.Set();

                if (notifyServer)
                {

                    vStartOnlineSyncThread();

                }
            }
        }

        private void vStartOnlineSyncThread()
        {
            // No sync thread starts after an abort, or while the previous sync thread is still
            // alive.
            if (bBackupManagerAborted) return;
            if (_SyncBackupThread != null && _SyncBackupThread.IsAlive) return;
            _SyncBackupThread = new Thread(new ThreadStart(vCallOnlineBackupSync));
            _SyncBackupThread.Start();
        }

        private void vCallOnlineBackupSync()
        {
            try
            {
                // Both handlers are attached before the request is sent, so its outcome is logged.
                oUpdateBackupDate = new UpdateBackupDate();
                oUpdateBackupDate.OnlineHandlerActionCompleteEvent += new OnlineHandlerBase.OnlineHandlerActionComplete(oSyncBackup_OnlineHandlerActionCompleteEvent);
                oUpdateBackupDate.OnlineHandlerErrorEvent += new OnlineHandlerBase.OnlineHandlerError(oSyncBackup_OnlineHandlerErrorEvent);

                MachineInfo oinfo = new MachineInfo();
                oinfo.bloadMachineInfoFromDisk();
                oUpdateBackupDate.vSendOnlineHandlerRequest(oinfo);
            }
            catch (Exception exo)
            {
                // Failures are logged here rather than rethrown, because an unhandled exception on
                // this thread would end the process.
                CoreStaticMembers.ologger.LogToFile("Exception while trying to start UpdateBackupDate instance ... Ex.Message " + exo.Message, LogActionStatus.InfoFail, LogActionType.StateChanged);
            }
        }

        private void oSyncBackup_OnlineHandlerErrorEvent(DalvoniaErrorCodes enumErrorCode, string sXMLResponse)
        {
            // Only the error code is logged; the XML response is ignored.
            CoreStaticMembers.ologger.LogError("UpdateBackupDate Failed with error: " + enumErrorCode);
        }

        private void oSyncBackup_OnlineHandlerActionCompleteEvent(string sXMLResponse)
        {
            CoreStaticMembers.ologger.LogToFile("UpdateBackupDate Success");
        }

        #endregion
    }
}
