// Stand-in for the shell's STRRET (GongSolutions.Shell.Interop): here the returned name is kept as a managed string.
namespace GongSolutions.Shell.Interop
{
    public struct STRRET
    {
        public string Name;
    }
}
