// Stand-in for ZetaLongPaths.ZlpDirectoryInfo (the ZetaLongPaths library) over System.IO.DirectoryInfo.
using System.IO;

namespace ZetaLongPaths
{
    public class ZlpDirectoryInfo
    {
        private readonly DirectoryInfo _info;

        public ZlpDirectoryInfo(string path)
        {
            _info = new DirectoryInfo(path);
        }

        public string FullName => _info.FullName;

        public string Name => _info.Name;

        public ZlpDirectoryInfo[] GetDirectories() => ZlpIOHelper.GetDirectories(FullName, "*");

        public ZlpFileInfo[] GetFiles(string pattern) => ZlpIOHelper.GetFiles(FullName, pattern);

        public FileSystemInfo[] GetFileSystemInfos(string pattern) => _info.GetFileSystemInfos(pattern);
    }
}
