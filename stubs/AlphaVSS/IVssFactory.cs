// Stand-in for AlphaVSS's Alphaleonis.Win32.Vss.IVssFactory.
namespace Alphaleonis.Win32.Vss
{
    public interface IVssFactory
    {
        IVssBackupComponents CreateVssBackupComponents();
    }
}
