// Stand-in for ZetaLongPaths.ZlpDirectoryInfo (the ZetaLongPaths library) over System.IO.DirectoryInfo.
using System.IO;

namespace ZetaLongPaths
{
    public class ZlpDirectoryInfo : IZlpFileSystemInfo
    {
        private readonly DirectoryInfo _info;

        public ZlpDirectoryInfo(string path)
        {
            _info = new DirectoryInfo(path);
        }

        public string FullName => _info.FullName;

        public string Name => _info.Name;

        public string Extension => _info.Extension;

        /// <summary>
        /// The attributes of what the path names (a file or a folder); a missing path throws.
        /// </summary>
        public Native.FileAttributes Attributes => ZlpIOHelper.GetFileAttributes(FullName);

        public ZlpFileInfo[] GetFiles() => ZlpIOHelper.GetFiles(FullName, "*");

        public ZlpDirectoryInfo[] GetDirectories() => ZlpIOHelper.GetDirectories(FullName, "*");

        public FileSystemInfo[] GetFileSystemInfos(string pattern) => _info.GetFileSystemInfos(pattern);
    }
}
