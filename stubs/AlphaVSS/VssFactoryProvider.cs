// Stand-in for Alphaleonis.Win32.Vss.VssFactoryProvider (AlphaVSS): hands out the stand-in factory.
namespace Alphaleonis.Win32.Vss
{
    public class VssFactoryProvider
    {
        public static readonly VssFactoryProvider Default = new VssFactoryProvider();

        public IVssFactory GetVssFactory()
        {
            return new VssFactory();
        }
    }
}
