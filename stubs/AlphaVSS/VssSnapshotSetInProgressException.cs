// Stand-in for Alphaleonis.Win32.Vss.VssSnapshotSetInProgressException (AlphaVSS).
using System;

namespace Alphaleonis.Win32.Vss
{
    public class VssSnapshotSetInProgressException : Exception
    {
        public VssSnapshotSetInProgressException(string message) : base(message)
        {
        }
    }
}
