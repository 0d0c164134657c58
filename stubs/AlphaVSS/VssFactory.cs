// Stand-in for the AlphaVSS platform factory: makes backup components over the file system (no VSS service here).
namespace Alphaleonis.Win32.Vss
{
    public class VssFactory : IVssFactory
    {
        public IVssBackupComponents CreateVssBackupComponents()
        {
            return new VssBackupComponents();
        }
    }
}
