using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using Dalvonia.CommonTypes;
using DalvoniaSharedLib;

namespace Dalvonia
{
    /// <summary>
    /// The restore engine: the restore list (keyed by Platform.ComputeHash of the backed-up path; the
    /// delta half of a block-level file by the hash of that key's decimal text), the delta list, the
    /// finished list, the copy queue with its workers and the delta queue that rebuilds block-level
    /// files with xdelta3. A cold-storage job keeps this state in CSRestoreJobPath to resume it.
    /// </summary>
    public class RestoreWorkers
    {
        public const int MAX_FILES_PER_DOWNLOAD = 50;
        private const int COPY_WORKERS = 2;

        public delegate void WorkerCompleteDelegate(ulong id, bool bSuccess, RestoreErrors err);
        public delegate void WorkerProgressDelegate(ulong fileID, ulong totalSize, ulong transferredSize);
        public delegate void DBFileInfoProgressDelegate(long count);

        public event WorkerCompleteDelegate eventWorkerCopyComplete;
        public event WorkerCompleteDelegate eventWorkerXDeltaComplete;
        public event WorkerCompleteDelegate eventWorkerCopyChunkComplete;
        public event WorkerProgressDelegate eventWorkerCopyProgress;
        public event DBFileInfoProgressDelegate DBFileInfoProgressCbk;

        public enum DateRangeOptions
        {
            BackupTime,
            LastModified
        }

        public class RestoreItemInfo
        {
            public string Path;
            public bool Folder;
            public int Version = -1;
        }

        public class RestoreMachineItemInfo
        {
            public MachineInfo.MachineFlags MachineFlags;
            public List<RestoreItemInfo> Items = new List<RestoreItemInfo>();
        }

        public class RestoreSQLItemInfo
        {
            public string Path;
            public bool Completed;
        }

        public class RestoreMachineSQLItemInfo
        {
            public MachineInfo.MachineFlags MachineFlags;
            public List<RestoreSQLItemInfo> Items = new List<RestoreSQLItemInfo>();
        }

        public class SQLRestoreOptions
        {
            public string ServerName;
            public string ConnectionString;
        }

        public class DownloadFileInfo
        {
            public string sURL;
            public ulong fileID;
            public ulong size;
            public string sDownloadDestination;
        }

        public class FinishedItems
        {
            public bool IsSuccess;
            public string ItemPath;
            public ulong ItemPathHash;
            public RestoreErrors ErrorCode;
        }

        public class DeltaItem
        {
            public RestoreFileInfoItem BlockSourceItem;
            public RestoreFileInfoItem BLockItem;
            public bool IsAnyItemFinished;
            public bool bIsLinkedItemRestoredSuccessfully;
        }

        public class CopyItem
        {
            public RestoreFileInfoItem RestoreItem;
            public bool IsRanged;
            public ulong RangeOffsetId;
            public ulong RangeStart;
            public ulong RangeEnd;
            public string ChunkLocation;
        }

        /// <summary>
        /// What a cold-storage job keeps on disk.
        /// </summary>
        public class JobState
        {
            public Dictionary<ulong, RestoreFileInfoItem> RestoreList = new Dictionary<ulong, RestoreFileInfoItem>();
            public Dictionary<ulong, DeltaItem> DeltaList = new Dictionary<ulong, DeltaItem>();
            public Dictionary<ulong, FinishedItems> FinishedList = new Dictionary<ulong, FinishedItems>();
            public List<ulong> ReadyItems = new List<ulong>();
            public Dictionary<string, string> JobIDs = new Dictionary<string, string>();
            public RestoreOptions Options;
            public MachineInfo Machine;
            public ulong TotalCopySize, TotalDownloadSize;
        }

        public bool bIsColdStorageRestore { get; set; }
        public bool bIsGlacierVault;
        public bool bRestoreDeletedFiles;
        public bool IsMobile;
        public bool IsGCloud;
        public bool IsCustomEncrypted;
        public bool EnableDateRange;
        public bool IsVersionRestore;
        public bool MultiThreadedDownload { get; set; }
        public bool IsRemoteRestore { get; set; }
        public bool IsFilesRestore { get { return RestoreForm.FilesRestore; } }
        public bool IsDBConnected { get; private set; }
        public Dictionary<string, string> sColdStorageJobIDs = new Dictionary<string, string>();
        public ulong nTotalCopySize, nTotalDownloadSize, nTotalDBRestoreSize;
        public RestoreOptions Options = new RestoreOptions();
        public SQLRestoreOptions SQLOptions = new SQLRestoreOptions();
        public string TempServer;
        public string EncryptionPassword;
        public DateTime DateRangeStart = DateTime.MinValue, DateRangeEnd = DateTime.MaxValue;
        public DateRangeOptions DateRangeOption;
        public int FileVersion = -1;

        private readonly ConcurrentDictionary<ulong, RestoreFileInfoItem> _restoreList = new ConcurrentDictionary<ulong, RestoreFileInfoItem>();
        private readonly ConcurrentDictionary<ulong, DeltaItem> _deltaList = new ConcurrentDictionary<ulong, DeltaItem>();
        private readonly ConcurrentDictionary<ulong, FinishedItems> _finishedList = new ConcurrentDictionary<ulong, FinishedItems>();
        private readonly ConcurrentDictionary<ulong, ulong> _chunkParents = new ConcurrentDictionary<ulong, ulong>();
        private readonly BlockingCollection<CopyItem> _copyQueue = new BlockingCollection<CopyItem>();
        private readonly BlockingCollection<DeltaItem> _deltaQueue = new BlockingCollection<DeltaItem>();
        private readonly CancellationTokenSource _abort = new CancellationTokenSource();
        private readonly List<Thread> _workers = new List<Thread>();
        private MachineInfo _machineInfo;
        private int _nBusy;
        private JobState _jobState;
        private bool _bDirty;

        public MachineInfo GetMachineInfo()
        {
            return _machineInfo;
        }

        public void SetMachineInfo(MachineInfo info)
        {
            _machineInfo = info;
        }

        #region Lists

        /// <summary>
        /// The item, or an empty one (FilePath null) when id is not in the list.
        /// </summary>
        public RestoreFileInfoItem GetItemInRestoreListByID(ulong id)
        {
            RestoreFileInfoItem item;
            _restoreList.TryGetValue(id, out item);
            return item;
        }

        public void AddOrUpdateItemInRestoreList(ulong id, RestoreFileInfoItem item, bool bPersist)
        {
            _restoreList[id] = item;
            foreach (ulong chunkId in item.ChunkIds)
                _chunkParents[chunkId] = id;
            _bDirty |= bPersist;
        }

        public List<ulong> GetRestoreListKeys()
        {
            return _restoreList.Keys.ToList();
        }

        /// <summary>
        /// The files to restore: a block-level file counts once (its source item).
        /// </summary>
        public int GetRestoreFilesCount()
        {
            return _restoreList.Values.Count(item => !item.IsBlockFile);
        }

        public DeltaItem GetItemFromDeltaListByID(ulong id)
        {
            DeltaItem item;
            _deltaList.TryGetValue(id, out item);
            return item;
        }

        public void AddOrUpdateItemInDeltaList(ulong id, DeltaItem item, bool bPersist)
        {
            _deltaList[id] = item;
            _bDirty |= bPersist;
        }

        /// <summary>
        /// Drops block-level pairs whose source or delta half is not in the restore list.
        /// </summary>
        public void FilterDeltaList(bool bPersist)
        {
            DeltaItem removed;
            foreach (KeyValuePair<ulong, DeltaItem> pair in _deltaList.ToArray())
                if (!_restoreList.ContainsKey(pair.Key) || !_restoreList.ContainsKey(Platform.ComputeHash(pair.Key + "")))
                    _deltaList.TryRemove(pair.Key, out removed);
            _bDirty |= bPersist;
        }

        public void AddFileToFinishedList(ulong hash, FinishedItems item, bool bPersist)
        {
            _finishedList[hash] = item;
            _bDirty |= bPersist;
        }

        public IEnumerable<ulong> GetFinishedItemsKeys()
        {
            return _finishedList.Keys.ToList();
        }

        public FinishedItems GetFinishedItemById(ulong id)
        {
            FinishedItems item;
            _finishedList.TryGetValue(id, out item);
            return item;
        }

        public int GetFinishedItemsCount()
        {
            return _finishedList.Count;
        }

        public bool IsItemRestoreFinished(ulong id)
        {
            return _finishedList.ContainsKey(id);
        }

        /// <summary>
        /// The file a chunk id belongs to; 0 when id is no chunk.
        /// </summary>
        public ulong GetFileIdFromOffset(ulong id)
        {
            ulong fileId;
            return _chunkParents.TryGetValue(id, out fileId) ? fileId : 0;
        }

        public void ClearWorker()
        {
            _restoreList.Clear();
            _deltaList.Clear();
            _finishedList.Clear();
            _chunkParents.Clear();
            nTotalCopySize = nTotalDownloadSize = nTotalDBRestoreSize = 0;
        }

        #endregion

        #region Copy and delta workers

        public void AddItemToCopyQueue(CopyItem item)
        {
            StartWorkers();
            _copyQueue.Add(item);
        }

        public void AddItemToDeltaQueue(DeltaItem item)
        {
            StartWorkers();
            _deltaQueue.Add(item);
        }

        public int GetCopyQueueCount()
        {
            return _copyQueue.Count;
        }

        public int GetDeltaQueueCount()
        {
            return _deltaQueue.Count;
        }

        public bool IsProcessingFiles()
        {
            return _copyQueue.Count + _deltaQueue.Count + _nBusy > 0;
        }

        /// <summary>
        /// Stops the workers; with bWait, returns once they have ended, so that every copy either
        /// stands whole at its destination and is reported, or left the destination as it was.
        /// </summary>
        public void AbortWorker(bool bWait = false)
        {
            lock (_abort)
                _abort.Cancel();
            if (!bWait)
                return;
            Thread[] workers;
            lock (_workers)
                workers = _workers.ToArray();
            foreach (Thread worker in workers)
                worker.Join();
        }

        private void StartWorkers()
        {
            lock (_workers)
            {
                if (_workers.Count > 0)
                    return;
                for (int i = 0; i <= COPY_WORKERS; i++)
                {
                    Thread worker = i < COPY_WORKERS ? new Thread(() => Work(_copyQueue, Copy)) : new Thread(() => Work(_deltaQueue, Merge));
                    worker.IsBackground = true;
                    worker.Name = i < COPY_WORKERS ? "RestoreCopy" : "RestoreDelta";
                    _workers.Add(worker);
                    worker.Start();
                }
            }
        }

        private void Work<T>(BlockingCollection<T> queue, Action<T> job)
        {
            try
            {
                foreach (T item in queue.GetConsumingEnumerable(_abort.Token))
                {
                    Interlocked.Increment(ref _nBusy);
                    try
                    {
                        job(item);
                    }
                    finally
                    {
                        Interlocked.Decrement(ref _nBusy);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        private static ulong GetItemId(RestoreFileInfoItem item)
        {
            ulong id = Platform.ComputeHash(item.FilePath);
            return item.IsBlockFile ? Platform.ComputeHash(id + "") : id;
        }

        /// <summary>
        /// False when an existing destination is to be kept: never replace, or new only and the
        /// existing file is not older than the backed-up one.
        /// </summary>
        private bool ShouldWrite(string sDestination, DateTime modifiedUtc)
        {
            if (!File.Exists(sDestination) || Options.RO == RestoreOptions.ReplaceOptions.ReplaceAlways)
                return true;
            return Options.RO == RestoreOptions.ReplaceOptions.ReplaceNewOnly && File.GetLastWriteTimeUtc(sDestination) < modifiedUtc;
        }

        private void DeleteFromCache(string sPath)
        {
            if (!string.IsNullOrEmpty(sPath) && !string.IsNullOrEmpty(Options.sDownloadCacheFolder) && sPath.StartsWith(Options.sDownloadCacheFolder) && File.Exists(sPath))
                File.Delete(sPath);
        }

        /// <summary>
        /// Copies a downloaded (or hybrid) file to its destination through a temporary file beside
        /// it, which replaces the destination only when whole and not aborted; the halves of a
        /// block-level file stay in the cache for the delta worker.
        /// </summary>
        private void Copy(CopyItem copy)
        {
            RestoreFileInfoItem item = copy.RestoreItem;
            ulong id = GetItemId(item);
            bool bSuccess = true;
            string sTemp = item.RestoreLocation + "." + id + ".tmp";
            try
            {
                if (item.IsBlockSource || item.IsBlockFile)
                {
                    bSuccess = File.Exists(item.TempCacheLocation);
                }
                else if (ShouldWrite(item.RestoreLocation, item.ModifiedDate))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(item.RestoreLocation));
                    using (FileStream source = File.OpenRead(item.TempCacheLocation))
                    using (FileStream destination = File.Create(sTemp))
                    {
                        byte[] buffer = new byte[1 << 20];
                        ulong nDone = 0;
                        int nRead;
                        while ((nRead = source.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            _abort.Token.ThrowIfCancellationRequested();
                            destination.Write(buffer, 0, nRead);
                            nDone += (ulong)nRead;
                            eventWorkerCopyProgress?.Invoke(id, Math.Max(item.FileSizeFlat, nDone), nDone);
                        }
                    }
                    lock (_abort)
                    {
                        _abort.Token.ThrowIfCancellationRequested();
                        if (File.Exists(item.RestoreLocation))
                            File.Replace(sTemp, item.RestoreLocation, null);
                        else
                            File.Move(sTemp, item.RestoreLocation);
                    }
                    if (item.ModifiedDate > DateTime.MinValue)
                        File.SetLastWriteTimeUtc(item.RestoreLocation, item.ModifiedDate);
                }
                if (!item.IsBlockSource && !item.IsBlockFile)
                    DeleteFromCache(item.TempCacheLocation);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("Copy failed: " + item.RestoreLocation, ex);
                bSuccess = false;
            }
            finally
            {
                if (File.Exists(sTemp))
                    File.Delete(sTemp);
            }
            eventWorkerCopyComplete?.Invoke(id, bSuccess, bSuccess ? RestoreErrors.NO_ERROR : RestoreErrors.ERR_FILE_ACCESS);
        }

        /// <summary>
        /// Rebuilds a block-level file from its downloaded base and xdelta delta:
        /// xdelta3 -d -s base delta destination.
        /// </summary>
        private void Merge(DeltaItem delta)
        {
            ulong id = Platform.ComputeHash(delta.BlockSourceItem.FilePath);
            RestoreFileInfoItem source = GetItemInRestoreListByID(id);
            RestoreFileInfoItem block = GetItemInRestoreListByID(Platform.ComputeHash(id + ""));
            string sDestination = string.IsNullOrEmpty(source.RestoreLocation) ? delta.BlockSourceItem.RestoreLocation : source.RestoreLocation;
            bool bSuccess = true;
            try
            {
                if (ShouldWrite(sDestination, source.ModifiedDate))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(sDestination));
                    ProcessStartInfo start = new ProcessStartInfo("xdelta3", string.Format("-d -f -s \"{0}\" \"{1}\" \"{2}\"", source.TempCacheLocation, block.TempCacheLocation, sDestination));
                    start.UseShellExecute = false;
                    start.CreateNoWindow = true;
                    using (Process xdelta = Process.Start(start))
                    {
                        xdelta.WaitForExit();
                        bSuccess = xdelta.ExitCode == 0;
                    }
                    if (bSuccess && source.ModifiedDate > DateTime.MinValue)
                        File.SetLastWriteTimeUtc(sDestination, source.ModifiedDate);
                }
                DeleteFromCache(source.TempCacheLocation);
                DeleteFromCache(block.TempCacheLocation);
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("Delta merge failed: " + sDestination, ex);
                bSuccess = false;
            }
            eventWorkerXDeltaComplete?.Invoke(id, bSuccess, bSuccess ? RestoreErrors.NO_ERROR : RestoreErrors.ERR_FILE_ACCESS);
        }

        #endregion

        #region Cold-storage job

        private static string JobFile
        {
            get { return Path.Combine(Settings.GetInstance()._DalvoniaPaths.CSRestoreJobPath, "job.xml"); }
        }

        /// <summary>
        /// Starts a new job folder (bCreateNew) or opens the saved one.
        /// </summary>
        public bool InitCSRestoreJob(bool bCreateNew)
        {
            try
            {
                if (bCreateNew)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(JobFile));
                    File.Delete(JobFile);
                    _jobState = new JobState();
                }
                else
                {
                    using (FileStream stream = File.OpenRead(JobFile))
                        _jobState = (JobState)new DataContractSerializer(typeof(JobState)).ReadObject(stream);
                }
                IsDBConnected = true;
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("Cold-storage job: ", ex);
                IsDBConnected = false;
            }
            return IsDBConnected;
        }

        public bool InitCSRestoreDBForWriting()
        {
            return IsDBConnected && ForceCommit();
        }

        public void ForceCommitAllPendingTransactions(bool bForce)
        {
            if (IsDBConnected && (_bDirty || bForce))
                ForceCommit();
        }

        private bool ForceCommit()
        {
            try
            {
                lock (_restoreList)
                {
                    _jobState.RestoreList = new Dictionary<ulong, RestoreFileInfoItem>(_restoreList);
                    _jobState.DeltaList = new Dictionary<ulong, DeltaItem>(_deltaList);
                    _jobState.FinishedList = new Dictionary<ulong, FinishedItems>(_finishedList);
                    _jobState.JobIDs = sColdStorageJobIDs;
                    _jobState.Options = Options;
                    _jobState.Machine = _machineInfo;
                    _jobState.TotalCopySize = nTotalCopySize;
                    _jobState.TotalDownloadSize = nTotalDownloadSize;
                    using (FileStream stream = File.Create(JobFile))
                        new DataContractSerializer(typeof(JobState)).WriteObject(stream, _jobState);
                    _bDirty = false;
                }
                return true;
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("Cold-storage job commit: ", ex);
                return false;
            }
        }

        public bool ReadFileInfoFromDB()
        {
            long nCount = 0;
            foreach (KeyValuePair<ulong, RestoreFileInfoItem> pair in _jobState.RestoreList)
            {
                AddOrUpdateItemInRestoreList(pair.Key, pair.Value, false);
                DBFileInfoProgressCbk?.Invoke(++nCount);
            }
            sColdStorageJobIDs = _jobState.JobIDs ?? sColdStorageJobIDs;
            Options = _jobState.Options ?? Options;
            _machineInfo = _jobState.Machine ?? _machineInfo;
            nTotalCopySize = _jobState.TotalCopySize;
            nTotalDownloadSize = _jobState.TotalDownloadSize;
            bIsColdStorageRestore = true;
            return true;
        }

        public bool ReadDeltaItemsFromDB()
        {
            foreach (KeyValuePair<ulong, DeltaItem> pair in _jobState.DeltaList)
                _deltaList[pair.Key] = pair.Value;
            return true;
        }

        /// <summary>
        /// Chunks are read with their files (ReadFileInfoFromDB).
        /// </summary>
        public bool ReadChunksItemsFromDB()
        {
            return true;
        }

        public bool ReadFinishedItemsFromDB()
        {
            foreach (KeyValuePair<ulong, FinishedItems> pair in _jobState.FinishedList)
                _finishedList[pair.Key] = pair.Value;
            return true;
        }

        /// <summary>
        /// The items the service had made ready but that were not restored yet.
        /// </summary>
        public bool ReadLastReadyItems()
        {
            return _jobState.ReadyItems.All(id => _restoreList.ContainsKey(GetFileIdFromOffset(id) == 0 ? id : GetFileIdFromOffset(id)));
        }

        public void InsertCSReadyItemInDB(ulong id)
        {
            if (IsDBConnected && !_jobState.ReadyItems.Contains(id))
                _jobState.ReadyItems.Add(id);
        }

        public void RemoveReadyCSItemFromDB(ulong id)
        {
            if (IsDBConnected)
                _jobState.ReadyItems.Remove(id);
        }

        /// <summary>
        /// Deletes the downloaded files and chunks waiting in the download cache.
        /// </summary>
        public void ClearChunkCache()
        {
            if (Directory.Exists(Options.sDownloadCacheFolder))
                PathHelper.EmptyDirectory(Options.sDownloadCacheFolder);
        }

        #endregion
    }
}
