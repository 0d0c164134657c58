/*
 * Maps a file path to the same file inside a Volume Shadow Copy snapshot through AlphaVSS, so the
 * file can be read from a point-in-time copy. One process-wide instance keeps one snapshot set in
 * shared fields (_vssBComp, _snapshotSetId, _addedVolumes). GetVssVolumePath starts the set with
 * CreateVSSSnapshot, adds every eligible drive, and runs PrepareAndDoSnapshot. It then looks up
 * the file's volume, rewrites the path and checks the copy, rebuilding the set when a volume is
 * missing or a lookup fails. DisposeSnapshot tears the set down on a separate thread with a
 * timeout; the setters adjust limits that later calls read.
 */
using Alphaleonis.Win32.Vss;
using JalteTra;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Management;
using System.Collections.Generic;
using ZetaLongPaths;
using Dalvonia;

namespace VSSManager
{
    public partial class VSSSnapshotManager
    {
        /// <summary>
        /// The single shared instance, created on the first GetInstance call; no shown code
        /// replaces it.
        /// </summary>
        private static VSSSnapshotManager _vssManager = null;
        private static readonly object _instanceLock = new object();
        /// <summary>
        /// Private, so GetInstance is the only way to get an instance. Field initializers have
        /// already run, so defaults exist before these reads. If any of the three conversions
        /// throws, the catch sets all three back to defaults, which also drops values parsed before
        /// the failing one. Convert.ToInt32 returns 0 for a null object without throwing, so a
        /// setting read as null becomes 0 rather than a default.
        /// </summary>
        private VSSSnapshotManager()
        {
            // Load configuration values
            var settings = Settings.GetInstance();
            try
            {
                _snapshotValidationMins = Convert.ToInt32(settings.GetValue("AppConfig:SnapshotValidationMins", Settings.SettingsType.Configuration));
                _maxRetryCount = Convert.ToInt32(settings.GetValue("AppConfig:VssRetryCount", Settings.SettingsType.Configuration));
                _vssOperationTimeout = Convert.ToInt32(settings.GetValue("AppConfig:VssOperationTimeoutMs", Settings.SettingsType.Configuration));
            }
            catch (Exception)
            {
                // Use defaults if settings can't be loaded
                _snapshotValidationMins = 60;
                _maxRetryCount = 3;
                _vssOperationTimeout = 120000; // 2 minutes timeout
            }
        }

        /// <summary>
        /// Double-checked locking: the outer null test skips the lock once the instance exists, and
        /// the inner test stops two threads that both saw null from each building an instance.
        /// </summary>
        public static VSSSnapshotManager GetInstance()
        {
            if (_vssManager == null)
            {
                lock (_instanceLock)
                {
                    if (_vssManager == null)
                    {
                        _vssManager = new VSSSnapshotManager();
                    }
                }
            }

            return _vssManager;
        }

        // Snapshot management delegates
        public delegate void CreatingVSSSnapshot();//event
        /// <summary>
        /// Raised with the ID returned by StartSnapshotSet, after the set is started but before any
        /// volume is added or the shadow copies exist.
        /// </summary>
        public delegate void VSSSnapshotCreated(Guid snapshotSetId);//event
        public delegate void VSSSnapshotValidated(bool isValid);//event

        // Add VSS implementation and component objects
        private Alphaleonis.Win32.Vss.IVssFactory _vssImpl = null;
        /// <summary>
        /// Backup components of the current set. Null means no set exists; Dispose sets it back to
        /// null, and CreateVSSSnapshot disposes a non-null one before building a replacement.
        /// </summary>
        private Alphaleonis.Win32.Vss.IVssBackupComponents _vssBComp = null;
        
        // Snapshot state tracking
        private Guid _snapshotSetId = Guid.Empty;
        /// <summary>
        /// True once StartSnapshotSet has succeeded; while true, CreateVSSSnapshot returns at once
        /// and reuses the set. Cleared by Dispose and by the exception path of the rebuild in
        /// GetVssVolumePath.
        /// </summary>
        private bool _isSnapshotValid = false;
        /// <summary>
        /// Plain flag written by StartSnapshotUse and EndSnapshotUse and polled by
        /// WaitForSnapshotEndUse; no lock guards it.
        /// </summary>
        private bool _isSnapshotInUse = false;
        /// <summary>
        /// Counts failed first creations in GetVssVolumePath; CreateVSSSnapshot reads it to decide
        /// whether to give up and resets it to 0 when it is past the limit but the give-up test
        /// does not hold.
        /// </summary>
        private int _snapshotCreationTries = 0;
        /// <summary>
        /// Time of the last successful creation; MinValue means none yet. Dispose does not reset
        /// it, so it outlives the set it was taken for and still drives the give-up test and the
        /// rebuild window.
        /// </summary>
        private DateTime _snapshotCreationTime = DateTime.MinValue;
        /// <summary>
        /// Maps a lowercased drive root such as "c:\" to the snapshot ID from AddToSnapshotSet. A
        /// Guid.Empty value marks a volume whose snapshot properties could not be read and forces a
        /// rebuild on the next pass. The comparer ignores case anyway.
        /// </summary>
        private Dictionary<string, Guid> _addedVolumes = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Cleared with the rest of the set state by Dispose.
        /// </summary>
        private List<VssSnapshotProperties> _snapshotProperties = new List<VssSnapshotProperties>();
        
        // Configuration values
        private int _snapshotValidationMins = 60; // default: 60 minutes
        private int _maxRetryCount = 3; // default: 3 retries
        private int _vssOperationTimeout = 120000; // default: 2 minutes timeout (in milliseconds)
        /// <summary>
        /// 1024 * 1024 * 1024 = 1,073,741,824 is computed as an int, which fits below int.MaxValue,
        /// then widened to long. A volume with less free space is neither added to the set nor
        /// accepted as the file's volume.
        /// </summary>
        private long _minSpaceLimit = 1024 * 1024 * 1024; // default: 1 GB minimum space
        
        // Thread synchronization objects
        private readonly object _snapshotLock = new object();
        /// <summary>
        /// Serializes DisposeSnapshot so no two disposal threads are started at the same time.
        /// </summary>
        private readonly object _disposeLock = new object();
        /// <summary>
        /// Set only by Dispose(bool); once true, DisposeSnapshot returns without doing anything.
        /// </summary>
        private bool _disposed = false;
        /// <summary>
        /// Count 1 admits one GetVssVolumePath call at a time. SemaphoreSlim is not reentrant, so
        /// an event handler raised inside that call must not call GetVssVolumePath on the same
        /// thread, or it blocks forever.
        /// </summary>
        private readonly SemaphoreSlim _operationSemaphore = new SemaphoreSlim(1, 1);
        
        // Event handlers
        public event CreatingVSSSnapshot CreatingVssSnapshotEvent;
        /// <summary>
        /// Handlers run on the calling thread while it holds the semaphore and _snapshotLock.
        /// </summary>
        public event VSSSnapshotCreated SnapshotCreatedEvent;
        public event VSSSnapshotValidated SnapshotValidatedEvent;
        
        // Logging
        private JalteTra.Logger _logger = null;
        
        /// <summary>
        /// Set the logger for VSS Manager operations
        /// </summary>
        public void SetLog(Logger log)
        {
            // Until this is called, the logging helpers below drop every message without error.
            _logger = log;
        }

        private void WriteLog(string message)
        {
            if (_logger != null)
                _logger.LogToFile(message);
        }

        private void WriteLogError(string message)
        {
            if (_logger != null)
                _logger.LogError(message);
        }

        /// <summary>
        /// With an exception, the message, the exception text and its stack trace are joined into
        /// one log entry.
        /// </summary>
        private void WriteLogException(string message, Exception ex = null)
        {
            if (_logger != null)
            {
                if (ex != null)
                    _logger.LogException($"{message}. Exception: {ex.Message}\r\nStack: {ex.StackTrace}");
                else
                    _logger.LogException(message);
            }
        }

        /// <summary>
        /// Create the VSS snapshot set
        /// </summary>
        /// <returns>True if snapshot created successfully</returns>
        private bool CreateVSSSnapshot()
        {
            try
            {
                WriteLog("Creating VSS snapshot set");
                
                // An already started set is reused without any VSS call. To get a fresh set,
                // DisposeSnapshot must run first, since Dispose is what clears this flag.
                if (_isSnapshotValid)
                {
                    WriteLog("Snapshot set already created, using existing");
                    return true;
                }
                
                // Gives up only when all three hold: more failures than allowed, a previous
                // success, and that success older than the validation window. Example with max 3
                // and 60 minutes: after 4 failed calls and a last success 90 minutes ago, it
                // returns false. If there was never a success, the counter is reset to 0 instead
                // and creation is tried again.
                if (_snapshotCreationTries > _maxRetryCount && 
                    _snapshotCreationTime + TimeSpan.FromMinutes(_snapshotValidationMins) < DateTime.Now &&
                    _snapshotCreationTime != DateTime.MinValue)
                {
                    WriteLogError($"Exceeded maximum retry attempts ({_maxRetryCount}) and validation period. Giving up snapshot creation.");
                    return false;
                }
                else if (_snapshotCreationTries > _maxRetryCount)
                {
                    _snapshotCreationTries = 0;
                }

                // Clean up any existing snapshot
                if (_vssBComp != null)
                {
                    // Tears down the old components first; DisposeSnapshot also empties
                    // _addedVolumes, so every volume is added again to the new set.
                    DisposeSnapshot();
                }
                
                try
                {
                    WriteLog("Begin creating VSS snapshot set");
                    
                    // Invoke the event for UI updates
                    CreatingVssSnapshotEvent?.Invoke();
                    
                    // Initialize VSS backup components using Alphaleonis
                    _vssImpl = VssFactoryProvider.Default.GetVssFactory();
                    // The factory is the one AlphaVSS picks for the running operating system.
                    WriteLog("Using VSS factory: " + _vssImpl.GetType().Name);
                    
                    _vssBComp = _vssImpl.CreateVssBackupComponents();
                    // A null document starts a new backup rather than restoring a saved backup
                    // state.
                    _vssBComp.InitializeForBackup(null);
                    WriteLog("VSS backup components initialized");
                    
                    // Set backup state
                    _vssBComp.SetBackupState(false, true, VssBackupType.Full, false);
                    WriteLog("VSS backup state set: Copy backup with components");
                    
                    // Gather writer metadata before snapshot creation
                    WriteLog("Gathering VSS writer metadata");
                    // Task.Wait with a timeout returns false without cancelling the VSS operation.
                    // The TimeoutException lands in the timeout catch below, which disposes and
                    // returns false. If the task faults, Wait throws AggregateException instead,
                    // which the general catch handles.
                    using (Task writerMetadataTask = _vssBComp.GatherWriterMetadataAsync())
                    {
                        if (!writerMetadataTask.Wait(_vssOperationTimeout))
                        {
                            throw new TimeoutException("Timeout while gathering VSS writer metadata");
                        }
                    }
                    WriteLog("VSS writer metadata gathered successfully");
                    
                    // Try to create snapshot with retry logic
                    int retryCount = 0;
                    bool snapshotCreated = false;
                    // Shared across all attempts so the named event is opened once; every exit
                    // path below closes it.
                    EventWaitHandle abortEvent = null;
                    
                    // With _maxRetryCount 3, attempts run at retryCount 0, 1 and 2. Each "in
                    // progress" failure waits about 10 s; after the third, retryCount becomes 3,
                    // the loop ends and the later throw reports failure. With a limit of 0 or
                    // less, the first such failure throws at once, because 0 >= 0. Any other
                    // exception is wrapped and thrown immediately.
                    do {
                        try
                        {
                            // Try to open the VSS abort event if configured
                            var abortMutexName = Settings.GetInstance().GetValue("mutexs:GUID_VSS_ABORT_MUTEX", Settings.SettingsType.Configuration) as string;
                            // The name is read on every attempt, and a null or empty value means
                            // retries cannot be aborted. A named EventWaitHandle opens the
                            // existing event or creates one, so another process can signal it by
                            // the same name; it is opened once and kept for the later attempts.
                            if (abortEvent == null && !string.IsNullOrEmpty(abortMutexName))
                            {
                                try
                                {
                                    abortEvent = new EventWaitHandle(false, EventResetMode.ManualReset, abortMutexName);
                                    WriteLog("Created abort event handle: " + abortMutexName);
                                }
                                catch (Exception ex)
                                {
                                    WriteLogException("Failed to create abort event handle", ex);
                                    // Continue without abort event
                                }
                            }
                            
                            // Start snapshot set (creates empty snapshot set)
                            WriteLog("Starting VSS snapshot set creation");
                            // Creates an empty set. Volumes are added later by GetVssVolumePath,
                            // and Dispose uses the stored ID to delete the set.
                            _snapshotSetId = _vssBComp.StartSnapshotSet();
                            WriteLog($"VSS snapshot set started: {_snapshotSetId}");
                            snapshotCreated = true;
                        }
                        catch (VssSnapshotSetInProgressException vsipex)
                        {
                            // An exception thrown inside this catch skips the sibling catch below
                            // and goes to the enclosing handlers. OperationCanceledException
                            // reaches the cancellation handler; the plain Exception reaches the
                            // general one. Both dispose the set and return false.
                            WriteLogException("VSS snapshot set creation already in progress", vsipex);
                            
                            // If we've tried the maximum number of times, abort
                            if (retryCount >= _maxRetryCount)
                            {
                                if (abortEvent != null)
                                {
                                    abortEvent.Close();
                                }
                                throw new Exception($"VSS snapshot creation failed after {_maxRetryCount} retries: {vsipex.Message}");
                            }
                            
                            // Wait a moment and retry
                            WriteLog($"Waiting before retry {retryCount+1}/{_maxRetryCount} for snapshot creation");
                            // Ten one-second sleeps, each preceded by a non-blocking WaitOne(0)
                            // poll. The event is manual-reset, so once another process signals it,
                            // it stays signalled and is seen on the next poll.
                            for (int i = 0; i < 10; i++) // Check for abort signal every 1 second for 10 seconds
                            {
                                if (abortEvent != null && abortEvent.WaitOne(0))
                                {
                                    WriteLog("Abort signal received, cancelling snapshot creation");
                                    abortEvent.Close();
                                    throw new OperationCanceledException("VSS snapshot creation aborted");
                                }
                                
                                Thread.Sleep(1000);
                            }
                        }
                        catch (Exception ex)
                        {
                            if (abortEvent != null)
                            {
                                abortEvent.Close();
                            }
                            // Keeps the original exception as the inner exception, so the log
                            // written by the general catch still carries its message.
                            throw new Exception("Failed to create VSS snapshot set: " + ex.Message, ex);
                        }
                        
                        retryCount++;
                    } while (retryCount < _maxRetryCount && !snapshotCreated);
                    
                    // Closes the handle on the success path; the failure paths close it before
                    // throwing.
                    if (abortEvent != null)
                    {
                        abortEvent.Close();
                    }
                    
                    if (!snapshotCreated)
                    {
                        throw new Exception($"VSS snapshot creation failed after {_maxRetryCount} retries");
                    }
                    
                    // Set state and notify
                    _isSnapshotValid = true;
                    _snapshotCreationTime = DateTime.Now;
                    SnapshotCreatedEvent?.Invoke(_snapshotSetId);
                    
                    WriteLog($"VSS snapshot set created successfully: {_snapshotSetId}");
                    return true;
                }
                catch (OperationCanceledException ocex)
                {
                    // Each catch below disposes whatever was partly built. Errors from that
                    // cleanup are logged on their own so the method still returns false.
                    WriteLogException("VSS snapshot creation was cancelled", ocex);
                    try { DisposeSnapshot(); } catch (Exception ex) { WriteLogException("Error during snapshot cleanup after cancellation", ex); }
                    return false;
                }
                catch (TimeoutException tex)
                {
                    WriteLogException("Timeout occurred during VSS snapshot creation", tex);
                    try { DisposeSnapshot(); } catch (Exception ex) { WriteLogException("Error during snapshot cleanup after timeout", ex); }
                    return false;
                }
                catch (Exception ex)
                {
                    WriteLogException("Exception during VSS snapshot creation", ex);
                    try { DisposeSnapshot(); } catch (Exception ex2) { WriteLogException("Error during snapshot cleanup after exception", ex2); }
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Catches failures outside the inner try, such as from disposing an old set, so
                // they also end in false.
                WriteLogException("Unhandled exception in CreateVSSSnapshot", ex);
                return false;
            }
        }

        /// <summary>
        /// Prepare VSS snapshot and do the actual snapshot creation
        /// </summary>
        private bool PrepareAndDoSnapshot()
        {
            // Must run after volumes have been added with AddToSnapshotSet; writers are prepared
            // first, then the shadow copies are taken. Each step is bounded by
            // _vssOperationTimeout. Failures return false and leave cleanup to the caller's later
            // DisposeSnapshot.
            try
            {
                // Prepare for backup
                WriteLog("Preparing VSS writers for backup");
                using (Task prepareTask = _vssBComp.PrepareForBackupAsync())
                {
                    if (!prepareTask.Wait(_vssOperationTimeout))
                    {
                        throw new TimeoutException("Timeout while preparing for VSS backup");
                    }
                }
                WriteLog("VSS writers prepared for backup");
                
                // Create snapshot for all added volumes
                WriteLog("Creating VSS snapshots for all added volumes");
                // DoSnapshotSet creates the actual shadow copies for every volume added so far;
                // volumes added after this call are not in the copies.
                using (Task snapshotTask = _vssBComp.DoSnapshotSetAsync())
                {
                    if (!snapshotTask.Wait(_vssOperationTimeout))
                    {
                        throw new TimeoutException("Timeout while creating VSS snapshots");
                    }
                }
                WriteLog("VSS snapshots created successfully");
                
                return true;
            }
            catch (Exception ex)
            {
                WriteLogException("Failed to prepare and create snapshots", ex);
                return false;
            }
        }

        /// <summary>
        /// Internal dispose implementation
        /// </summary>
        private void Dispose()
        {
            // Runs on a thread started by DisposeSnapshot and takes no lock, so a caller waiting
            // on it while holding _snapshotLock does not block it.
            try
            {
                // A culture with an empty name is the invariant culture. It is set on the disposal
                // thread, which is new on each call, so the caller's culture is unchanged.
                Thread.CurrentThread.CurrentCulture = new CultureInfo(string.Empty);
                WriteLog("Disposing Snapshot Set");
                
                // With no components there is nothing to delete or abort, but the collections and
                // flags below are still reset.
                if (_vssBComp != null)
                {
                    // Delete the snapshot if it exists
                    if (_snapshotSetId != Guid.Empty)
                    {
                        try
                        {
                            WriteLog($"Deleting snapshot set: {_snapshotSetId}");
                            // Passing true deletes the whole snapshot set named by the ID.
                            _vssBComp.DeleteSnapshotSet(_snapshotSetId, true);
                            WriteLog("Snapshot set deleted successfully");
                        }
                        catch (Exception ex)
                        {
                            WriteLogException("Failed to delete VSS snapshot set", ex);
                        }
                    }
                    
                    // Even if deleting the snapshot failed (e.g. already deleted), try to abort
                    try
                    {
                        WriteLog("Aborting VSS backup");
                        // Each step has its own try, so a failed delete does not skip the abort,
                        // and a failed abort does not skip disposal.
                        _vssBComp.AbortBackup();
                        WriteLog("VSS backup aborted successfully");
                    }
                    catch (Exception ex)
                    {
                        WriteLogException("Failed to abort VSS backup", ex);
                    }
                    
                    // Dispose of VSS backup components
                    try
                    {
                        WriteLog("Disposing VSS backup components");
                        _vssBComp.Dispose();
                        WriteLog("VSS backup components disposed successfully");
                    }
                    catch (Exception ex)
                    {
                        WriteLogException("Failed to dispose VSS backup components", ex);
                    }
                }
                
                // Clear memory collections
                _addedVolumes.Clear();
                _snapshotProperties.Clear();
                
                // Reset state
                _snapshotSetId = Guid.Empty;
                // After this reset, the next CreateVSSSnapshot builds a new set, and the next
                // GetVssVolumePath adds all drives again. _snapshotCreationTime and
                // _isSnapshotInUse keep their values.
                _isSnapshotValid = false;
                _vssBComp = null;
            }
            catch (Exception ex)
            {
                WriteLogException("Failed to dispose VSS snapshot set gracefully", ex);
            }
        }

        /// <summary>
        /// Thread-safe method to clean up snapshot resources
        /// </summary>
        public void DisposeSnapshot()
        {
            // Serializes disposals. After Dispose(bool) has set _disposed, every call returns
            // here.
            lock (_disposeLock)
            {
                if (_disposed)
                    return;
                    
                // Create thread for disposal with timeout
                Thread disposeThread = new Thread(Dispose);
                // Dispose runs on its own thread so that a VSS call that hangs can be given up on.
                // The wait is a fixed 120000 ms, independent of _vssOperationTimeout.
                disposeThread.Start();

                // Wait for thread to finish with timeout
                if (!disposeThread.Join(120000)) // 2 minutes timeout
                {
                    // After a timeout the disposal thread may still be running and change the
                    // shared fields later. Abort is attempted, and any exception it throws,
                    // including on runtimes that do not support it, is logged.
                    WriteLogException("Disposing snapshot timed-out, VSS service may be hanging");
                    
                    try
                    {
                        disposeThread.Abort();
                    }
                    catch (Exception ex)
                    {
                        WriteLogException("Failed to abort hanging dispose thread", ex);
                    }
                }
            }
        }

        /// <summary>
        /// Mark snapshot as in use to prevent premature cleanup
        /// </summary>
        public void StartSnapshotUse()
        {
            WriteLog("Setting snapshot InUse flag");
            // A plain field write with no lock; the polling loop in WaitForSnapshotEndUse is the
            // only reader.
            _isSnapshotInUse = true;
        }

        /// <summary>
        /// Mark snapshot as no longer in use
        /// </summary>
        public void EndSnapshotUse()
        {
            WriteLog("Resetting snapshot InUse flag");
            _isSnapshotInUse = false;
        }

        /// <summary>
        /// Wait until snapshot is no longer in use with timeout
        /// </summary>
        private void WaitForSnapshotEndUse()
        {
            // Polls every 100 ms. Example: 50 polls are about 5 s, logged as 50/10 = 5 seconds;
            // 3001 polls are about 300 s, after which the flag is cleared and the method returns
            // anyway.
            int waitCount = 0;
            WriteLog("Waiting for snapshot to be released");
            
            while (_isSnapshotInUse)
            {
                Thread.Sleep(100);
                waitCount++;
                
                // waitCount / 10 is integer division, so the logged seconds are whole numbers: 150
                // polls log "15 seconds".
                if (waitCount % 50 == 0)  // Log status every 5 seconds
                {
                    WriteLog($"Still waiting for snapshot to be released ({waitCount/10} seconds elapsed)");
                }
                
                // Clearing the flag lets later waits return at once, even though the user may not
                // have called EndSnapshotUse.
                if (waitCount > 3000)  // 5 minutes timeout
                {
                    WriteLogError("Snapshot release timeout exceeded (5 minutes) - forcing release");
                    _isSnapshotInUse = false;
                    return;
                }
            }
        }
        
        /// <summary>
        /// Verify if the snapshot file is valid and consistent with the original
        /// </summary>
        private bool VerifySnapshotIntegrity(string snapshotPath, string originalPath)
        {
            // A null path throws inside the try, and the catch turns it into false like any other
            // read error.
            try
            {
                WriteLog("Verifying snapshot integrity for " + snapshotPath);
                
                // Check if snapshot file exists
                if (!ZlpIOHelper.FileExists(snapshotPath))
                {
                    WriteLogError("Snapshot file does not exist: " + snapshotPath);
                    return false;
                }
                
                // For VHD/VHDX files, check if they're readable and have valid headers
                if (originalPath.EndsWith(".vhd", StringComparison.OrdinalIgnoreCase) || 
                    originalPath.EndsWith(".vhdx", StringComparison.OrdinalIgnoreCase))
                {
                    // The VHD branch is chosen by the original file's extension, in any letter
                    // case; VerifyVhdIntegrity then decides the result alone.
                    return VerifyVhdIntegrity(snapshotPath, originalPath);
                }
                
                // Default verification: check file size is not zero
                ZlpFileInfo fi = new ZlpFileInfo(snapshotPath);
                // Other files pass as long as the copy exists and is not empty: a 0-byte copy
                // fails, and a 1-byte copy passes.
                if (fi.Length == 0)
                {
                    WriteLogError("Snapshot file is empty: " + snapshotPath);
                    return false;
                }
                
                WriteLog("Snapshot file " + snapshotPath + " verified successfully");
                return true;
            }
            catch (Exception ex)
            {
                WriteLogException("Error verifying snapshot integrity: " + snapshotPath, ex);
                return false;
            }
        }
        
        /// <summary>
        /// Verify VHD/VHDX integrity by checking headers and footers
        /// </summary>
        private bool VerifyVhdIntegrity(string vhdPath, string originalVhdPath)
        {
            try
            {
                WriteLog("Verifying VHD integrity for " + vhdPath);
                
                // Both files are only read; the snapshot copy is opened for its length and
                // signatures, and the original is used only for its length.
                using (FileStream fs = new ZlpFileInfo(vhdPath).OpenRead())
                {
                    ZlpFileInfo originalInfo = new ZlpFileInfo(originalVhdPath);
                    
                    // Check if file size matches or is close to original (allowing for differencing disk size)
                    long sizeDiff = Math.Abs(fs.Length - originalInfo.Length);
                    
                    // Calculate the percentage difference
                    double sizePercentDiff = (double)sizeDiff / originalInfo.Length;
                    
                    // Example: original 10,000,000 bytes and copy 10,500,000 gives a difference of
                    // 500,000, or 5%, which passes; a copy of 11,500,000 is 15% and fails. With an
                    // original of 0 bytes, the ratio is Infinity, which fails; if the copy is also
                    // empty, it is NaN, which compares false, but then the 512-byte minimum fails
                    // it.
                    WriteLog($"VHD size check - Original: {originalInfo.Length}, Snapshot: {fs.Length}, " +
                            $"Difference: {sizeDiff} bytes ({sizePercentDiff:P2})");
                    
                    // Reject files smaller than 512 bytes or differing by more than 10%
                    if (fs.Length < 512 || sizePercentDiff > 0.1)  // 10% difference threshold
                    {
                        WriteLogError($"VHD size verification failed - difference too large: {fs.Length} vs {originalInfo.Length}");
                        return false;
                    }
                    
                    // Check VHD footer signature (last 512 bytes should start with "conectix")
                    try
                    {
                        // The test is strictly greater than 512, so a file of exactly 512 bytes
                        // passes the size check but is rejected below as too small.
                        byte[] footerSignature = new byte[8];
                        if (fs.Length > 512) {
                            // Seeking -512 from the end lands on the start of the last 512 bytes;
                            // only the first 8 bytes there are compared.
                            fs.Seek(-512, SeekOrigin.End);
                            fs.Read(footerSignature, 0, 8);
                            string signature = System.Text.Encoding.ASCII.GetString(footerSignature);
                            WriteLog("VHD footer signature: " + signature);
                            
                            // On a footer mismatch, the fallback header check is chosen by the
                            // snapshot path's extension, unlike the original path's extension used
                            // to enter this method.
                            if (signature != "conectix")
                            {
                                WriteLogError($"VHD footer signature invalid: {signature}");
                                
                                // For .vhdx files, check the header instead
                                if (vhdPath.EndsWith(".vhdx", StringComparison.OrdinalIgnoreCase))
                                {
                                    // The header is read from offset 0 into a fresh 8-byte buffer.
                                    fs.Seek(0, SeekOrigin.Begin);
                                    footerSignature = new byte[8];
                                    fs.Read(footerSignature, 0, 8);
                                    string headerSignature = System.Text.Encoding.ASCII.GetString(footerSignature);
                                    WriteLog("VHDX header signature: " + headerSignature);
                                    
                                    if (headerSignature != "vhdxfile")
                                    {
                                        WriteLogError($"VHDX header signature invalid: {headerSignature}");
                                        return false;
                                    }
                                }
                                else
                                {
                                    // For regular .vhd files, also check for header signature
                                    fs.Seek(0, SeekOrigin.Begin);
                                    footerSignature = new byte[8];
                                    fs.Read(footerSignature, 0, 8);
                                    string headerSignature = System.Text.Encoding.ASCII.GetString(footerSignature);
                                    WriteLog("VHD header signature: " + headerSignature);
                                    
                                    if (headerSignature != "conectix")
                                    {
                                        WriteLogError($"Neither VHD footer nor header contains valid signature");
                                        return false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            WriteLogError($"VHD file too small for validation: {fs.Length} bytes");
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A read error here is only logged. Control falls through to the success
                        // line, so the size check alone decides.
                        WriteLogException("Error reading VHD signatures", ex);
                        // Continue with more lenient verification
                    }
                }
                
                WriteLog("VHD integrity check passed for " + vhdPath);
                return true;
            }
            catch (Exception ex)
            {
                WriteLogException("Error verifying VHD integrity: " + vhdPath, ex);
                return false;
            }
        }

        /// <summary>
        /// Validates a restored VHD file
        /// </summary>
        public bool ValidateRestoredVHD(string vhdPath)
        {
            try
            {
                WriteLog("Validating restored VHD: " + vhdPath);
                
                if (!ZlpIOHelper.FileExists(vhdPath))
                {
                    WriteLogError("Restored VHD file does not exist: " + vhdPath);
                    return false;
                }
                
                ZlpFileInfo fi = new ZlpFileInfo(vhdPath);
                // 4 * 1024 * 1024 = 4,194,304 bytes; a smaller file fails before any signature is
                // read.
                if (fi.Length < 4 * 1024 * 1024) // VHD should be at least 4MB
                {
                    WriteLogError($"Restored VHD file too small: {fi.Length} bytes");
                    return false;
                }
                
                // Verify VHD structure integrity
                using (FileStream vhdStream = new ZlpFileInfo(vhdPath).OpenRead())
                {
                    bool validSignature = false;
                    
                    // Check VHD footer signature (last 512 bytes should start with "conectix")
                    if (vhdStream.Length >= 512)
                    {
                        // The same 8-byte buffer is reused for the header read below.
                        byte[] footerSignature = new byte[8];
                        vhdStream.Seek(-512, SeekOrigin.End);
                        vhdStream.Read(footerSignature, 0, 8);
                        
                        // Footer and header are checked independently. The file passes if the
                        // footer is "conectix" or the header is "conectix" or "vhdxfile", whatever
                        // the extension.
                        if (System.Text.Encoding.ASCII.GetString(footerSignature) == "conectix")
                        {
                            WriteLog("Found valid VHD footer signature");
                            validSignature = true;
                        }
                        
                        // Also check VHDX header signature (first 8 bytes should be "vhdxfile")
                        vhdStream.Seek(0, SeekOrigin.Begin);
                        vhdStream.Read(footerSignature, 0, 8);
                        string headerSignature = System.Text.Encoding.ASCII.GetString(footerSignature);
                        
                        if (headerSignature == "conectix" || headerSignature == "vhdxfile")
                        {
                            WriteLog($"Found valid VHD/VHDX header signature");
                            validSignature = true;
                        }
                        
                        // If neither valid signature found, log an error
                        if (!validSignature)
                        {
                            WriteLogError("No valid VHD signature found in file: " + vhdPath);
                            return false;
                        }
                    }
                    else
                    {
                        WriteLogError($"VHD file too small to contain valid structure: {vhdStream.Length} bytes");
                        return false;
                    }
                }
                
                WriteLog("Restored VHD file " + vhdPath + " passed validation");
                return true;
            }
            catch (Exception ex)
            {
                WriteLogException("Error validating restored VHD: " + vhdPath, ex);
                return false;
            }
        }

        /// <summary>
        /// Check if a file path is to a Hyper-V VHD file
        /// </summary>
        private bool IsHyperVVHD(string filePath)
        {
            // A case-insensitive substring test on two folder names in the path. A null path
            // throws inside the try and yields false. In GetVssVolumePath the result only chooses
            // a log line.
            try
            {
                return (filePath.IndexOf("\\Virtual Machines\\", StringComparison.OrdinalIgnoreCase) >= 0 ||
                       filePath.IndexOf("\\Hyper-V\\", StringComparison.OrdinalIgnoreCase) >= 0);
            }
            catch (Exception ex)
            {
                WriteLogException("Error checking if " + filePath + " is a Hyper-V VHD", ex);
                return false;
            }
        }

        /// <summary>
        /// Gets the VSS snapshot path for a file
        /// </summary>
        /// <param name="fileName">Original file path</param>
        /// <param name="volumePath">Output volume path for VSS</param>
        /// <returns>True if VSS path was found, false otherwise</returns>
        public bool GetVssVolumePath(string fileName, out string volumePath)
        {
            // Use a semaphore to prevent parallel VSS operations
            _operationSemaphore.Wait();
            // Wait is called before the try, so finally only releases a slot that was actually
            // taken. Everything below, including event handlers and the waits inside
            // DisposeSnapshot, runs while the semaphore and the lock are held.
            try
            {
                lock (_snapshotLock)
                {
                    try
                    {
                        // Check if the original file exists
                        if (!ZlpIOHelper.FileExists(fileName))
                        {
                            // Failure results are not uniform. A missing file, disabled VSS or a
                            // failed check of the copy hand back the original path, while other
                            // failures hand back an empty string. Callers must rely on the return
                            // value.
                            WriteLogError("File does not exist: " + fileName);
                            volumePath = fileName;
                            return false;
                        }
                        
                        // Check if VSS is enabled in settings
                        if (!Settings.GetInstance().EnableVSS())
                        {
                            WriteLog("VSS is disabled in settings, returning original path for " + fileName);
                            volumePath = fileName;
                            return false;
                        }
                        
                        // Check if we're dealing with a Hyper-V VHD file (for special handling)
                        bool isHyperVFile = IsHyperVVHD(fileName);
                        if (isHyperVFile)
                        {
                            WriteLog("Detected Hyper-V VHD: " + fileName);
                        }

                        // Create a new snapshot
                        if (CreateVSSSnapshot())
                        {
                            // CreateVSSSnapshot returns true at once when a set is already valid,
                            // so a later call for a file on an already covered volume reuses the
                            // existing snapshot.
                            string snapshotPath = null;
                            string volume = null;
                            Guid snapshotId = Guid.Empty;
                            VssSnapshotProperties snapshotProps = null;
                            // retryCount bounds the passes through the loop below;
                            // snapshotRecreationCount allows at most one rebuild after a failed
                            // check or an unexpected exception.
                            int retryCount = 0;
                            int snapshotRecreationCount = 0;
                            
                            // Ensure snapshot creation is valid
                            if (_snapshotCreationTime == DateTime.MinValue)
                            {
                                // Only true when no creation has ever succeeded; it gives the
                                // window tests below a real time to compare against.
                                _snapshotCreationTime = DateTime.Now;
                            }
                            
                            // Each pass either returns or changes state and continues. Example
                            // with max 3: pass 1 adds all drives but the properties read fails, so
                            // the volume is marked Empty. Pass 2 sees Empty and rebuilds. Pass 3
                            // adds drives again and returns the mapped path. A fourth pass would
                            // throw the retry ExternalException.
                            while (true)
                            {
                                try
                                {
                                    retryCount++;
                                    // Every pass increments first, so with max 3 the fourth pass
                                    // throws; the ExternalException catch returns an empty path
                                    // without any rebuild.
                                    if (retryCount > _maxRetryCount)
                                    {
                                        throw new ExternalException($"Failed to create VSS snapshot after {_maxRetryCount} retries. File: {fileName}");
                                    }
                                    
                                    string originalVolume = ZlpPathHelper.GetPathRoot(new ZlpFileInfo(fileName).FullName);
                                    volume = originalVolume + Path.DirectorySeparatorChar;
                                    // The key is lowercased to match entries stored from DriveInfo
                                    // names, which are lowercased when added.
                                    string volumeKey = volume.ToLower();
                                    
                                    WriteLog("Looking for VSS path for file on volume: " + volume);
                                    
                                    Guid addedVolumeGuid = Guid.Empty;
                                    bool volumeFound = false;
                                    bool needNewSnapshot = false;
                                    
                                    // An empty dictionary means the set was started but no volumes
                                    // were added yet. Neither flag is set, so control goes
                                    // straight to adding all drives.
                                    if (_addedVolumes.Count > 0)
                                    {
                                        // Check if we already have a snapshot for this volume
                                        if (_addedVolumes.TryGetValue(volumeKey, out addedVolumeGuid))
                                        {
                                            // Guid.Empty is the marker left by a failed properties
                                            // read; it forces a full rebuild rather than a retry
                                            // with the same ID.
                                            if (addedVolumeGuid != Guid.Empty)
                                            {
                                                volumeFound = true;
                                                snapshotId = addedVolumeGuid;
                                                WriteLog($"Found existing snapshot for volume {volumeKey}: {snapshotId}");
                                            }
                                            else
                                            {
                                                needNewSnapshot = true;
                                                WriteLog($"Existing snapshot for volume {volumeKey} is invalid, need new snapshot");
                                            }
                                        }
                                        else
                                        {
                                            // Check if this volume can be added to a snapshot set
                                            try
                                            {
                                                // A volume not yet in the set is checked before any
                                                // rebuild. If it cannot be shadow-copied, or the
                                                // check throws, the method fails at once with an
                                                // empty path.
                                                if (!_vssBComp.IsVolumeSupported(volumeKey))
                                                {
                                                    WriteLogError($"Volume {volumeKey} does not support VSS");
                                                    volumePath = "";
                                                    return false;
                                                }
                                                
                                                // Check available space
                                                try
                                                {
                                                    DriveInfo drive = new DriveInfo(volumeKey);
                                                    // The same minimum used when adding drives. A volume
                                                    // below it would be skipped in the add-all pass
                                                    // anyway, so the method fails early instead of
                                                    // rebuilding for nothing.
                                                    if (drive.AvailableFreeSpace < _minSpaceLimit)
                                                    {
                                                        WriteLogError($"Insufficient free space on volume {volumeKey}: {drive.AvailableFreeSpace} bytes (minimum required: {_minSpaceLimit} bytes)");
                                                        volumePath = "";
                                                        return false;
                                                    }
                                                    
                                                    // Need to create a new snapshot set
                                                    needNewSnapshot = true;
                                                    WriteLog($"Volume {volumeKey} is VSS-capable with sufficient space, need to add to snapshot set");
                                                }
                                                catch (Exception ex)
                                                {
                                                    WriteLogException($"Could not determine drive free space for {volumeKey}", ex);
                                                    volumePath = "";
                                                    return false;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                WriteLogException($"Could not determine if volume {volumeKey} supports VSS", ex);
                                                volumePath = "";
                                                return false;
                                            }
                                        }
                                    }
                                    
                                    // If we need a new snapshot because of a missing volume or invalid snapshot
                                    if (needNewSnapshot)
                                    {
                                        // Dispose empties _addedVolumes, so after continue the
                                        // next pass finds an empty dictionary and adds all drives
                                        // to the new set. Each rebuild uses up one pass of
                                        // retryCount.
                                        WriteLog("Creating a new snapshot set for all available volumes");
                                        
                                        // Dispose current snapshot and create a new one
                                        try
                                        {
                                            DisposeSnapshot();
                                            
                                            if (CreateVSSSnapshot())
                                            {
                                                _snapshotCreationTime = DateTime.Now;
                                                WriteLog("New snapshot set created successfully");
                                            }
                                            else
                                            {
                                                WriteLogError("Failed to create new snapshot set");
                                                volumePath = "";
                                                return false;
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            // Clearing the flag makes the next CreateVSSSnapshot
                                            // build a new set rather than reuse one that may be
                                            // half torn down.
                                            _isSnapshotValid = false;
                                            WriteLogException("Exception while creating new snapshot set", ex);
                                            volumePath = "";
                                            return false;
                                        }
                                        
                                        // Skip to retry the loop with the new snapshot
                                        continue;
                                    }
                                    
                                    // Add remaining volumes to the snapshot set if needed
                                    if (!volumeFound)
                                    {
                                        // Every eligible drive is added, not just the file's one,
                                        // so later files on other volumes can reuse this set
                                        // without a rebuild.
                                        WriteLog("Adding all available volumes to snapshot set");
                                        
                                        // Get all available volumes and add them to the snapshot
                                        foreach (DriveInfo drive in DriveInfo.GetDrives())
                                        {
                                            try
                                            {
                                                // IsReady is tested first; reading
                                                // AvailableFreeSpace on a drive that is not ready
                                                // throws. IsDriveBackedByVhd runs WMI queries, so it
                                                // comes last and only runs for otherwise eligible
                                                // drives. A drive that throws is logged and skipped.
                                                if (!drive.IsReady || !_vssBComp.IsVolumeSupported(drive.Name) || 
                                                    drive.AvailableFreeSpace < _minSpaceLimit || 
                                                    IsDriveBackedByVhd(drive.Name))
                                                {
                                                    // Skip drives that aren't ready, don't support VSS, don't have enough space, or are backed by VHD
                                                    WriteLog($"Skipping volume {drive.Name}: not ready, not VSS supported, or insufficient space");
                                                    continue;
                                                }
                                                
                                                WriteLog($"Adding volume {drive.Name} to snapshot set");
                                                // AddToSnapshotSet returns the snapshot ID for that
                                                // volume. It is stored under the lowercased drive
                                                // name, for example "c:\".
                                                Guid volumeGuid = _vssBComp.AddToSnapshotSet(drive.Name);
                                                _addedVolumes[drive.Name.ToLower()] = volumeGuid;
                                                WriteLog($"Volume {drive.Name} added with GUID: {volumeGuid}");
                                            }
                                            catch (Exception ex) 
                                            {
                                                // Log but continue with other volumes
                                                WriteLogException($"Failed to add volume {drive.Name} to snapshot set", ex);
                                            }
                                        }
                                        
                                        // Prepare and create the snapshot
                                        if (!PrepareAndDoSnapshot())
                                        {
                                            // Failing here leaves the set started; the next call
                                            // reuses it or disposes it.
                                            WriteLogError("Failed to prepare and create snapshots");
                                            volumePath = "";
                                            return false;
                                        }
                                        
                                        // Check if we have a snapshot for our volume
                                        bool volumeInSnapshot = false;
                                        // The file's own volume may have been skipped, for example
                                        // as VHD-backed, or its add may have failed; without an ID
                                        // there is no path to map, so the method fails.
                                        if (_addedVolumes.TryGetValue(volumeKey, out addedVolumeGuid) && addedVolumeGuid != Guid.Empty)
                                        {
                                            snapshotId = addedVolumeGuid;
                                            volumeInSnapshot = true;
                                            WriteLog($"Found snapshot GUID for volume {volumeKey}: {snapshotId}");
                                        }
                                        
                                        if (!volumeInSnapshot)
                                        {
                                            WriteLogError("Could not find snapshot GUID for volume " + volumeKey);
                                            volumePath = "";
                                            return false;
                                        }
                                    }
                                    
                                    // Get the snapshot properties
                                    try
                                    {
                                        WriteLog($"Getting snapshot properties for GUID: {snapshotId}");
                                        // Gives the snapshot's device object, the root under which
                                        // the copy of the volume can be read.
                                        snapshotProps = _vssBComp.GetSnapshotProperties(snapshotId);
                                        
                                        if (snapshotProps == null)
                                        {
                                            WriteLogError($"Failed to get snapshot properties for GUID {snapshotId}, snapshot may have been deleted");
                                            // Marking the volume Empty and continuing makes the
                                            // next pass rebuild the whole set.
                                            _addedVolumes[volumeKey] = Guid.Empty;
                                            continue;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        WriteLogException($"Exception getting snapshot properties for GUID {snapshotId}", ex);
                                        _addedVolumes[volumeKey] = Guid.Empty;
                                        continue;
                                    }
                                    
                                    // Map the original path to the VSS path
                                    snapshotPath = fileName.Replace(volume, snapshotProps.SnapshotDeviceObject + "\\");
                                    
                                    // Verify the snapshot
                                    if (!VerifySnapshotIntegrity(snapshotPath, fileName))
                                    {
                                        // snapshotPath was built by replacing every occurrence of
                                        // the volume prefix in fileName with the device object
                                        // plus a backslash, keeping the rest of the path.
                                        // string.Replace is case-sensitive, so a prefix written in
                                        // a different case is left unchanged.
                                        WriteLogError($"Snapshot integrity check failed for {snapshotPath}");
                                        
                                        // True when the set is younger than the validation window.
                                        // Example: created at 10:00 with 60 minutes; at 10:30,
                                        // 11:00 >= 10:30 holds and a rebuild is allowed; at 11:05
                                        // it does not, and the method falls through to failure.
                                        if (_snapshotCreationTime + TimeSpan.FromMinutes(_snapshotValidationMins) >= DateTime.Now ||
                                            _snapshotCreationTime == DateTime.MinValue)
                                        {
                                            // Only one rebuild per call; a second failed check
                                            // returns the original path.
                                            if (snapshotRecreationCount == 0)
                                            {
                                                WriteLog("Recreating snapshot due to integrity check failure");
                                                DisposeSnapshot();
                                                if (CreateVSSSnapshot())
                                                {
                                                    _snapshotCreationTime = DateTime.Now;
                                                    snapshotRecreationCount++;
                                                    // The rebuilt set gets a full retry budget. It is
                                                    // empty, so the next pass adds all drives again.
                                                    retryCount = 0; // Reset retry counter for this new snapshot
                                                    continue;
                                                }
                                            }
                                        }
                                        
                                        // The original path is handed back together with false, so
                                        // a caller that ignores the return value would read the
                                        // live file.
                                        WriteLogError("Snapshot validation failed, returning original file path");
                                        volumePath = fileName;
                                        return false;
                                    }
                                    
                                    // Return the snapshot path
                                    volumePath = snapshotPath;
                                    WriteLog("Successfully mapped original path: " + fileName + " to VSS path: " + volumePath);
                                    return true;
                                }
                                catch (ExternalException eex)
                                {
                                    // Catches the retry-limit exception and any
                                    // ExternalException-derived error, such as COMException, from
                                    // inside the loop. These end the call with an empty path and
                                    // no rebuild.
                                    WriteLogException("Failed getting VSS volume path", eex);
                                    volumePath = string.Empty;
                                    return false;
                                }
                                catch (Exception ex)
                                {
                                    // Other exceptions get the same single-rebuild rule as a
                                    // failed check, limited to the validation window; otherwise
                                    // the method returns an empty path.
                                    WriteLogException("Exception while getting VSS volume path for " + fileName, ex);
                                    
                                    // Check if we should try to recreate the snapshot
                                    if (_snapshotCreationTime + TimeSpan.FromMinutes(_snapshotValidationMins) >= DateTime.Now ||
                                        _snapshotCreationTime == DateTime.MinValue)
                                    {
                                        if (snapshotRecreationCount == 0)
                                        {
                                            WriteLog("Attempting snapshot recreation after exception");
                                            DisposeSnapshot();
                                            if (CreateVSSSnapshot())
                                            {
                                                _snapshotCreationTime = DateTime.Now;
                                                snapshotRecreationCount++;
                                                retryCount = 0;
                                                continue;
                                            }
                                        }
                                    }
                                    
                                    volumePath = "";
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            WriteLogError("Failed to create VSS snapshot set");
                            volumePath = "";
                            // Only this failure is counted; the count feeds the give-up test at
                            // the start of CreateVSSSnapshot.
                            _snapshotCreationTries++;
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches failures outside the retry loop, such as the existence or
                        // settings checks, so the method returns false rather than throwing.
                        WriteLogException("Exception while getting VSS volume path for " + fileName, ex);
                        volumePath = "";
                        return false;
                    }
                }
            }
            finally
            {
                // Runs on every return path, including the early returns inside the lock.
                _operationSemaphore.Release();
            }
        }

        /// <summary>
        /// Check if a drive letter is backed by a VHD
        /// </summary>
        /// <param name="driveLetter">Drive letter to check</param>
        /// <returns>True if the drive is backed by a VHD</returns>
        public bool IsDriveBackedByVhd(string driveLetter)
        {
            // Null, empty or blank input is treated as not VHD-backed without any query.
            if (string.IsNullOrWhiteSpace(driveLetter))
                return false;

            // Normalize drive letter format
            driveLetter = driveLetter.TrimEnd('\\').ToUpperInvariant();

            // Example: "c:\" becomes "C:", the DeviceID format of Win32_LogicalDisk used in the
            // query below.
            try
            {
                // Create a query to examine disk partitions for the specified drive letter
                var partitionQuery = $"ASSOCIATORS OF {{Win32_LogicalDisk.DeviceID='{EscapeWqlString(driveLetter)}'}} WHERE AssocClass=Win32_LogicalDiskToPartition";

                // Two WMI association queries: first the partitions behind the logical disk, then
                // the physical disk behind each partition.
                using (var partitionSearcher = new ManagementObjectSearcher(partitionQuery))
                using (var partitionCollection = partitionSearcher.Get())
                {
                    foreach (var partition in partitionCollection)
                    {
                        // A null DeviceID is passed through EscapeWqlString unchanged and becomes
                        // an empty value in the query.
                        var partitionId = partition["DeviceID"]?.ToString();

                        // Query to find the disk drive that contains this partition
                        var diskQuery = $"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID='{EscapeWqlString(partitionId)}'}} WHERE AssocClass=Win32_DiskDriveToDiskPartition";

                        using (var diskSearcher = new ManagementObjectSearcher(diskQuery))
                        using (var diskCollection = diskSearcher.Get())
                        {
                            foreach (var disk in diskCollection)
                            {
                                // A missing Model becomes an empty string, which matches neither
                                // test below.
                                string model = disk["Model"]?.ToString() ?? "";

                                // Check if the model name indicates a virtual disk
                                if (model.Contains("Virtual") || model.Contains("Microsoft"))
                                {
                                    // Contains is case-sensitive, and any disk whose model merely
                                    // includes "Microsoft" also counts as VHD-backed.
                                    return true; // This drive is backed by a VHD
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A WMI failure is logged and the drive is reported as not VHD-backed, so the
                // add-all pass still treats it as eligible.
                WriteLogException($"Error checking VHD: {ex.Message}", ex);
            }

            return false; // Drive is not backed by a VHD
        }

        /// <summary>
        /// Escape a value for use inside a quoted WQL string literal
        /// </summary>
        private static string EscapeWqlString(string value)
        {
            // Null passes through as null; callers place the result inside single quotes in a WQL
            // string.
            if (value == null)
                return null;

            // Backslashes are doubled before quotes are escaped. In the other order, the backslash
            // added before each quote would itself be doubled. Example: "a\b'c" becomes "a\\b\'c".
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Public wrapper to dispose managed resources
        /// </summary>
        public void InternalDisposeSnapshot()
        {
            // Call the internal Dispose method with true parameter to indicate managed resources should be disposed
            Dispose(true);
            // Dispose(true) has already released the VSS set and the semaphore, so the finalizer
            // is no longer needed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clean up resources
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // A second call returns at once, so the semaphore is disposed only once.
            if (_disposed)
                return;

            // DisposeSnapshot runs before _disposed is set, since it returns early once the flag
            // is true. After the semaphore is disposed, a later GetVssVolumePath fails at its Wait
            // call, which sits outside that method's try.
            if (disposing)
            {
                // Clean up managed resources
                DisposeSnapshot();
                
                // Dispose semaphore
                _operationSemaphore.Dispose();
            }

            // From here on DisposeSnapshot does nothing, whichever path set the flag.
            _disposed = true;
        }
        
        /// <summary>
        /// Destructor calls dispose if not already disposed
        /// </summary>
        ~VSSSnapshotManager()
        {
            // Passing false only marks the instance disposed; the VSS objects and the semaphore
            // are not touched from the finalizer thread.
            Dispose(false);
        }

        /// <summary>
        /// Set the minimum free space required for VSS operations
        /// </summary>
        /// <param name="minSpaceBytes">Minimum space in bytes</param>
        public void SetMinimumFreeSpace(long minSpaceBytes)
        {
            // Zero or negative values are ignored and nothing is logged; the previous limit stays.
            if (minSpaceBytes > 0)
            {
                _minSpaceLimit = minSpaceBytes;
                WriteLog($"Minimum free space for VSS set to {minSpaceBytes} bytes");
            }
        }

        /// <summary>
        /// Set the timeout for VSS operations
        /// </summary>
        /// <param name="timeoutMilliseconds">Timeout in milliseconds</param>
        public void SetVssTimeout(int timeoutMilliseconds)
        {
            // Applies to each awaited VSS task separately, including writer metadata, prepare and
            // snapshot creation. The disposal wait in DisposeSnapshot keeps its own fixed 120000
            // ms.
            if (timeoutMilliseconds > 0)
            {
                _vssOperationTimeout = timeoutMilliseconds;
                WriteLog($"VSS operation timeout set to {timeoutMilliseconds}ms");
            }
        }

        /// <summary>
        /// Set the maximum retry count for VSS operations
        /// </summary>
        /// <param name="retryCount">Maximum retry count</param>
        public void SetMaxRetryCount(int retryCount)
        {
            // Zero or negative values are ignored. The new count bounds the start-set attempts,
            // the passes in GetVssVolumePath and the give-up test.
            if (retryCount > 0)
            {
                _maxRetryCount = retryCount;
                WriteLog($"VSS max retry count set to {retryCount}");
            }
        }
    }
}
