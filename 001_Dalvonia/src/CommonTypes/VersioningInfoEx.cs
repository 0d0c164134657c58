namespace Dalvonia.CommonTypes
{
    /// <summary>
    /// What the versioning manager keeps of a backed-up item: its full local path and its flags
    /// (FLAG_COLD_STORAGE: stored in cold storage; FLAG_RSYNC: its delta base is an rsync signature).
    /// </summary>
    public class VersioningInfoEx
    {
        public const ulong FLAG_COLD_STORAGE = 262144ul;
        public const ulong FLAG_RSYNC = 8388608ul;

        public ulong m_flags;
        public string m_sItemFullPath;
    }
}
