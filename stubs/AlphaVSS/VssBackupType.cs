// Stand-in for AlphaVSS's Alphaleonis.Win32.Vss.VssBackupType.
namespace Alphaleonis.Win32.Vss
{
    public enum VssBackupType
    {
        Unknown,
        Full,
        Incremental,
        Differential,
        Log,
        Copy,
        Other
    }
}
