// Stand-in for the AlphaVSS platform factory: makes the stand-in backup components.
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
