// Stand-in for the AlphaVSS backup components. No VSS service runs here, so a snapshot of a volume is that volume:
// the set records the volumes added to it, and a snapshot's device is the volume's own path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Alphaleonis.Win32.Vss
{
    public class VssBackupComponents : IVssBackupComponents
    {
        private Guid _setId = Guid.Empty;
        private bool _done;
        private readonly Dictionary<Guid, VssSnapshotProperties> _snapshots = new Dictionary<Guid, VssSnapshotProperties>();

        public void InitializeForBackup(string bwcmXml)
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
            if (_setId != Guid.Empty)
                throw new VssSnapshotSetInProgressException("A snapshot set is already in progress");
            _setId = Guid.NewGuid();
            return _setId;
        }

        public bool IsVolumeSupported(string volumeName)
        {
            return Directory.Exists(volumeName);
        }

        public Guid AddToSnapshotSet(string volumeName)
        {
            if (_setId == Guid.Empty || _done)
                throw new InvalidOperationException("No snapshot set is open");
            if (!IsVolumeSupported(volumeName))
                throw new NotSupportedException("Volume not supported: " + volumeName);
            Guid id = Guid.NewGuid();
            _snapshots[id] = new VssSnapshotProperties
            {
                SnapshotId = id,
                SnapshotSetId = _setId,
                OriginalVolumeName = volumeName,
                SnapshotDeviceObject = volumeName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
            };
            return id;
        }

        public Task PrepareForBackupAsync()
        {
            return Task.FromResult(0);
        }

        public Task DoSnapshotSetAsync()
        {
            _done = true;
            return Task.FromResult(0);
        }

        public VssSnapshotProperties GetSnapshotProperties(Guid snapshotId)
        {
            VssSnapshotProperties props;
            if (!_done || !_snapshots.TryGetValue(snapshotId, out props))
                throw new ArgumentException("No such snapshot: " + snapshotId);
            return props;
        }

        public int DeleteSnapshotSet(Guid snapshotSetId, bool forceDelete)
        {
            int count = _snapshots.Count;
            if (snapshotSetId == _setId)
            {
                _snapshots.Clear();
                _setId = Guid.Empty;
                _done = false;
            }
            return count - _snapshots.Count;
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
