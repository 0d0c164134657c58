namespace Dalvonia.BackupManager
{
    /// <summary>
    /// What the versioning manager keeps of a backed-up item: its path, flags, and the size and
    /// modification time (UTC ticks) it was backed up with.
    /// </summary>
    public class VersioningInfoEx
    {
        public ulong m_flags;
        public string m_sItemFullPath;
        public long m_lSize;
        public long m_lModified;
    }
}
