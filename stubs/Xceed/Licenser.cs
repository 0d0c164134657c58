// Stand-in for Xceed.Zip.ReaderWriter.Licenser (Xceed Zip for .NET): only the licence key property
// that the service sets. It keeps the value, checks nothing and unlocks nothing.
namespace Xceed.Zip.ReaderWriter
{
    public static class Licenser
    {
        public static string LicenseKey { get; set; }
    }
}
