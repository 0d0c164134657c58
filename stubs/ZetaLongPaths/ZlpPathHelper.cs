// Stand-in for ZetaLongPaths.ZlpPathHelper (the ZetaLongPaths library): path string helpers over System.IO.Path
// with the platform's own separators.
using System.IO;

namespace ZetaLongPaths
{
    public static class ZlpPathHelper
    {
        public static string Combine(string path1, string path2) => Path.Combine(path1, path2);

        public static string GetParentPath(string path) =>
            Path.GetDirectoryName(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)) ?? string.Empty;

        public static bool IsAbsolutePath(string path) => Path.IsPathRooted(path);

        public static string GetFileNameFromFilePath(string path) => Path.GetFileName(path);

        public static string GetDirectoryPathNameFromFilePath(string path) => Path.GetDirectoryName(path);

        public static string GetPathRoot(string path) =>
            Path.GetPathRoot(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
    }
}
