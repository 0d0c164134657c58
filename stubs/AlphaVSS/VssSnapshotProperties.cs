// Stand-in for AlphaVSS's Alphaleonis.Win32.Vss.VssSnapshotProperties: the snapshot's device is the volume itself.
using System;

namespace Alphaleonis.Win32.Vss
{
    public class VssSnapshotProperties
    {
        public Guid SnapshotId { get; internal set; }
        public Guid SnapshotSetId { get; internal set; }
        public string OriginalVolumeName { get; internal set; }
        /// <summary>The path a file of the snapshot is read under, without a trailing separator.</summary>
        public string SnapshotDeviceObject { get; internal set; }
    }
}
