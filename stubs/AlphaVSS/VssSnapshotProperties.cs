// Stand-in for Alphaleonis.Win32.Vss.VssSnapshotProperties (AlphaVSS): the member VSSSnapshotManager reads.
namespace Alphaleonis.Win32.Vss
{
    public class VssSnapshotProperties
    {
        public string SnapshotDeviceObject { get; set; }
    }
}
