// Stand-in for the shell's SHGNO flags (GongSolutions.Shell.Interop): the one name SylaNex asks for, and the parsing name.
namespace GongSolutions.Shell.Interop
{
    public enum SHGNO
    {
        NORMAL = 0x0000,
        FORPARSING = 0x8000
    }
}
