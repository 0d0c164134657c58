// Stand-in for ZetaLongPaths.ZlpFileInfo (the ZetaLongPaths library) over System.IO.FileInfo.
using System.IO;

namespace ZetaLongPaths
{
    public class ZlpFileInfo : IZlpFileSystemInfo
    {
        private readonly FileInfo _info;

        public ZlpFileInfo(string path)
        {
            _info = new FileInfo(path);
        }

        public ZlpFileInfo(ZlpFileInfo source) : this(source.FullName)
        {
        }

        public string FullName => _info.FullName;

        public long Length => _info.Length;

        public string Extension => _info.Extension;

        public bool Exists => File.Exists(FullName);

        public FileStream OpenRead() => _info.OpenRead();

        public System.DateTime LastWriteTimeUtc => _info.LastWriteTimeUtc;
    }
}
