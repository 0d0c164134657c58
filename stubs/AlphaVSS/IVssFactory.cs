// Stand-in for Alphaleonis.Win32.Vss.IVssFactory (AlphaVSS).
namespace Alphaleonis.Win32.Vss
{
    public interface IVssFactory
    {
        IVssBackupComponents CreateVssBackupComponents();
    }
}
