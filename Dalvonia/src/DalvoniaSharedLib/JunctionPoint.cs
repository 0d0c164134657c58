using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace DalvoniaSharedLib
{
    /// <summary>
    /// Reparse points: Windows junctions, here the file system's symbolic links.
    /// </summary>
    public static class JunctionPoint
    {
        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, int size);

        /// <summary>
        /// A link whose target can be reached.
        /// </summary>
        public static bool IsReparsePointAccessible(string sPath)
        {
            return Directory.Exists(sPath) || File.Exists(sPath);
        }

        /// <summary>
        /// The full target of a link; "" for anything that is not a link.
        /// </summary>
        public static string GetTarget(string sPath, bool bThrowIfNotLink)
        {
            string path = sPath.TrimEnd(Path.DirectorySeparatorChar);
            if (Path.DirectorySeparatorChar == '\\' || (File.GetAttributes(path) & FileAttributes.ReparsePoint) == 0)
                return "";
            byte[] buffer = new byte[4096];
            int nLength = readlink(path, buffer, buffer.Length);
            if (nLength <= 0)
                return "";
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), Encoding.UTF8.GetString(buffer, 0, nLength)));
        }
    }
}
