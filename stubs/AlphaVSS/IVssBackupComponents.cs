// Stand-in for Alphaleonis.Win32.Vss.IVssBackupComponents (AlphaVSS): the requester calls VSSSnapshotManager makes.
using System;
using System.Threading.Tasks;

namespace Alphaleonis.Win32.Vss
{
    public interface IVssBackupComponents : IDisposable
    {
        void InitializeForBackup(string bstrXml);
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
