// Stand-in for AlphaVSS's Alphaleonis.Win32.Vss.VssSnapshotSetInProgressException: another snapshot set is being made.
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
