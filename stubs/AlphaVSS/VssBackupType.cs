// Stand-in for Alphaleonis.Win32.Vss.VssBackupType (AlphaVSS): the member VSSSnapshotManager uses.
namespace Alphaleonis.Win32.Vss
{
    public enum VssBackupType
    {
        Full
    }
}
