// Stand-in for the ShowHidden choice of the customised GongSolutions.Shell library.
namespace GongSolutions.Shell
{
    /// <summary>
    /// Whether hidden files and folders (on Linux: names starting with a dot) are shown.
    /// </summary>
    public enum ShowHidden
    {
        none,
        files
    }
}
