using System.Collections.Generic;
using ZetaLongPaths;

namespace Dalvonia.BackupManager
{
    /// <summary>
    /// The items a scan found to back up, in the order found.
    /// </summary>
    public class BackupList
    {
        public readonly List<IZlpFileSystemInfo> Entries = new List<IZlpFileSystemInfo>();

        public void AddEntry(IZlpFileSystemInfo item, bool bForce, PendingReason reason)
        {
            lock (Entries)
                Entries.Add(item);
        }
    }
}
