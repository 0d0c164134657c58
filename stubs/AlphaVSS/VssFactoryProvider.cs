// Stand-in for AlphaVSS's Alphaleonis.Win32.Vss.VssFactoryProvider: hands out the one factory this machine has.
namespace Alphaleonis.Win32.Vss
{
    public class VssFactoryProvider
    {
        public static VssFactoryProvider Default { get; } = new VssFactoryProvider();

        public IVssFactory GetVssFactory()
        {
            return new VssFactory();
        }
    }
}
