namespace Dalvonia
{
    /// <summary>
    /// One progress report of the restore (download, copy, block merge or database restore).
    /// </summary>
    public class ProgressInfo
    {
        public enum ProgressType
        {
            ERR_TYPE,
            DOWNLOAD,
            COPY,
            BLOCK_SOURCE,
            DBRESTORE,
            FILE_OPEN_START
        }

        public ProgressType type;
        public ulong fileId;
        public string fileName;
        public ulong ProgressSizeBytes;
        public ulong TotalFileSizeBytes;
        public ulong DownloadSpeed;
        public bool bComplete;
        public bool bForceRefresh;
        public bool bSuccess;
        public int Count;
    }
}
