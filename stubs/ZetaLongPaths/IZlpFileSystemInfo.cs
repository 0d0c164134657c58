// Stand-in for ZetaLongPaths.IZlpFileSystemInfo (the ZetaLongPaths library): what a file and a folder share.
namespace ZetaLongPaths
{
    public interface IZlpFileSystemInfo
    {
        string FullName { get; }
    }
}
