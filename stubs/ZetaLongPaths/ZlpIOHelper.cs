// Stand-in for ZetaLongPaths.ZlpIOHelper (the ZetaLongPaths library): the members the project calls, over System.IO.
using System.IO;
using System.Linq;

namespace ZetaLongPaths
{
    public static class ZlpIOHelper
    {
        public static bool FileExists(string path) => File.Exists(path);

        public static bool DirectoryExists(string path) => Directory.Exists(path);

        public static void CreateDirectory(string path) => Directory.CreateDirectory(path);

        public static void DeleteDirectory(string path, bool recursive) => Directory.Delete(path, recursive);

        public static ZlpDirectoryInfo[] GetDirectories(string path, string pattern) =>
            Directory.GetDirectories(path, pattern).Select(d => new ZlpDirectoryInfo(d)).ToArray();

        public static void DeleteFile(string path) => File.Delete(path);

        public static Native.FileAttributes GetFileAttributes(string path) => (Native.FileAttributes)File.GetAttributes(path);

        /// <summary>
        /// Drops a leading \\?\ (the Win32 long-path prefix); other paths are returned as they are.
        /// </summary>
        public static string ForceRemoveLongPathPrefix(string path) => path.StartsWith(@"\\?\") ? path.Substring(4) : path;

        public static ZlpFileInfo[] GetFiles(string path, string pattern) =>
            Directory.GetFiles(path, pattern).Select(f => new ZlpFileInfo(f)).ToArray();
    }
}
