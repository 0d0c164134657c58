// Stand-in for AlphaVSS's Alphaleonis.Win32.Vss.IVssBackupComponents: the members VSSSnapshotManager calls.
using System;
using System.Threading.Tasks;

namespace Alphaleonis.Win32.Vss
{
    public interface IVssBackupComponents : IDisposable
    {
        void InitializeForBackup(string bwcmXml);
        void SetBackupState(bool selectComponents, bool backupBootableSystemState, VssBackupType backupType, bool partialFileSupport);
        Task GatherWriterMetadataAsync();
        Guid StartSnapshotSet();
        bool IsVolumeSupported(string volumeName);
        Guid AddToSnapshotSet(string volumeName);
        Task PrepareForBackupAsync();
        Task DoSnapshotSetAsync();
        VssSnapshotProperties GetSnapshotProperties(Guid snapshotId);
        int DeleteSnapshotSet(Guid snapshotSetId, bool forceDelete);
        void AbortBackup();
    }
}
