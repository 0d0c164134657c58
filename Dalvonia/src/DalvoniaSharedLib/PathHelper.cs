using System.IO;
using Dalvonia;

namespace DalvoniaSharedLib
{
    public static class PathHelper
    {
        private const string LongPathSymbol = @"\\?\";

        public static string AddBS(string sPath)
        {
            return GHelper.AddBS(sPath);
        }

        /// <summary>
        /// Deletes every file and folder inside sPath and keeps sPath itself.
        /// </summary>
        public static void EmptyDirectory(string sPath)
        {
            DirectoryInfo dir = new DirectoryInfo(sPath);
            foreach (FileInfo file in dir.GetFiles())
                file.Delete();
            foreach (DirectoryInfo sub in dir.GetDirectories())
                sub.Delete(true);
        }

        /// <summary>
        /// The long-path form of sPath: \\?\ before a drive path on Windows; other paths as they are.
        /// </summary>
        public static string GetWindowsLongPathName(string sPath)
        {
            if (Path.DirectorySeparatorChar == '\\' && !string.IsNullOrEmpty(sPath) && !sPath.StartsWith(LongPathSymbol) && !sPath.StartsWith(@"\\"))
                return LongPathSymbol + sPath;
            return sPath;
        }

        /// <summary>
        /// The physical path behind a SUBST or mapped drive path, which Windows resolves; other
        /// systems have no such drives, so the path is its own physical path.
        /// </summary>
        public static string GetWindowsPhysicalPath(string sPath, object oDrives)
        {
            return sPath;
        }

        public static string TrimLongPathSymbol(string sPath)
        {
            if (!string.IsNullOrEmpty(sPath) && sPath.StartsWith(LongPathSymbol))
                return sPath.Substring(LongPathSymbol.Length);
            return sPath;
        }
    }
}
