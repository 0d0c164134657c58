using System;
using System.Collections.Generic;

namespace Dalvonia
{
    /// <summary>
    /// One file of the restore list. A value type: callers change a copy and store it back with
    /// RestoreWorkers.AddOrUpdateItemInRestoreList.
    /// </summary>
    public struct RestoreFileInfoItem
    {
        public string FilePath;
        public string RestoreLocation;
        public string TempCacheLocation;
        public string DownloadURL;
        public string TempDeltaRepository;
        public bool IsRestoreSuccess;
        public bool IsBlockSource;
        public bool IsBlockFile;
        public bool IsRangedFile;
        public bool FakeComplete;
        public bool IsOlderVersion;
        public ulong FillSize;
        public ulong FileSizeCompressed;
        public ulong FileSizeFlat;
        public DateTime ModifiedDate;
        public DateTime BackupDate;
        private Dictionary<ulong, RestoreChunkInfo> _chunks;

        internal IEnumerable<ulong> ChunkIds
        {
            get { return _chunks == null ? new ulong[0] : (IEnumerable<ulong>)_chunks.Keys; }
        }

        public void ClearChunks()
        {
            _chunks = null;
        }

        public RestoreChunkInfo GetChunkInfoFromId(ulong chunkId)
        {
            RestoreChunkInfo chunk;
            if (_chunks == null || !_chunks.TryGetValue(chunkId, out chunk))
                return new RestoreChunkInfo();
            return chunk;
        }

        public void AddOrUpdateChunkInfo(ulong chunkId, RestoreChunkInfo chunk)
        {
            if (_chunks == null)
                _chunks = new Dictionary<ulong, RestoreChunkInfo>();
            _chunks[chunkId] = chunk;
        }
    }
}
