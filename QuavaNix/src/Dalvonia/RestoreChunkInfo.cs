namespace Dalvonia
{
    /// <summary>
    /// One downloaded byte range of a ranged file.
    /// </summary>
    public struct RestoreChunkInfo
    {
        public bool IsValid;
        public ulong RangeStart;
        public ulong RangeEnd;
        public string TempCacheLocation;
        public string DownloadURL;
    }
}
