// Stand-in for the AlphaVSS backup components over no VSS: a snapshot set is a list of volumes, and the snapshot
// of a volume is the volume itself, so its device object is the volume's root (a file's snapshot path is the file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Alphaleonis.Win32.Vss
{
    public class VssBackupComponents : IVssBackupComponents
    {
        private readonly Dictionary<Guid, string> _snapshots = new Dictionary<Guid, string>();
        private Guid _snapshotSetId = Guid.Empty;

        public void InitializeForBackup(string bstrXml)
        {
        }

        public void SetBackupState(bool selectComponents, bool backupBootableSystemState, VssBackupType backupType, bool partialFileSupport)
        {
        }

        public Task GatherWriterMetadataAsync()
        {
            return Task.FromResult(0);
        }

        public Guid StartSnapshotSet()
        {
            if (_snapshotSetId != Guid.Empty)
                throw new VssSnapshotSetInProgressException("A snapshot set is already in progress");
            return _snapshotSetId = Guid.NewGuid();
        }

        public bool IsVolumeSupported(string volumeName)
        {
            return Directory.Exists(volumeName);
        }

        public Guid AddToSnapshotSet(string volumeName)
        {
            Guid id = Guid.NewGuid();
            _snapshots[id] = volumeName;
            return id;
        }

        public Task PrepareForBackupAsync()
        {
            return Task.FromResult(0);
        }

        public Task DoSnapshotSetAsync()
        {
            return Task.FromResult(0);
        }

        public VssSnapshotProperties GetSnapshotProperties(Guid snapshotId)
        {
            string volume;
            if (!_snapshots.TryGetValue(snapshotId, out volume))
                return null;
            return new VssSnapshotProperties { SnapshotDeviceObject = volume.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) };
        }

        public int DeleteSnapshotSet(Guid snapshotSetId, bool forceDelete)
        {
            int n = _snapshots.Count;
            _snapshots.Clear();
            _snapshotSetId = Guid.Empty;
            return n;
        }

        public void AbortBackup()
        {
        }

        public void Dispose()
        {
            _snapshots.Clear();
        }
    }
}
