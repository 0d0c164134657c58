using System;
using System.Collections.Generic;
using System.IO;

namespace Dalvonia
{
    /// <summary>
    /// Maps backed-up paths (drive letter without colon, '/' separated: C/Users/a.txt) to local
    /// paths and checks that destinations can be written.
    /// </summary>
    public class VerifyRestoreRequirements
    {
        /// <summary>
        /// True when sPath (a folder when bIsFolder, else a file whose folder is meant) exists or
        /// can be created, and a file can be written in it.
        /// </summary>
        public bool IsLocationAccessible(string sPath, bool bIsFolder)
        {
            try
            {
                string sDir = bIsFolder ? sPath : Path.GetDirectoryName(sPath);
                Directory.CreateDirectory(sDir);
                string sProbe = Path.Combine(sDir, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(sProbe, string.Empty);
                File.Delete(sProbe);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Sets item.RestoreLocation: the original path (special folders mapped to this machine's),
        /// or the alternate folder plus the backed-up path below the current view's parent path.
        /// </summary>
        public static void BuildRestoreDestiantion(ref RestoreFileInfoItem item, RestoreOptions options)
        {
            string sRemote = item.FilePath.Replace('\\', '/').TrimStart('/');
            foreach (string sMark in new[] { "Cold Storage/", "Storage/" })
                if (sRemote.StartsWith(sMark))
                    sRemote = sRemote.Substring(sMark.Length);
            if (options.RL == RestoreOptions.RestoreLocation.NewLocation)
            {
                string sParent = (options.sCurrentViewParentPath ?? string.Empty).Replace('\\', '/').Trim('/');
                if (sParent.Length > 0 && sRemote.StartsWith(sParent + "/"))
                    sRemote = sRemote.Substring(sParent.Length + 1);
                item.RestoreLocation = Path.Combine(options.sAlternativeLocation, sRemote.Replace('/', Path.DirectorySeparatorChar));
                return;
            }
            string sLocal = GetLocalPathFromRemotePath(sRemote);
            foreach (KeyValuePair<RestoreOptions.MachinePaths, string> folder in options.RestoreMachinePaths)
            {
                string sCurrent;
                if (!string.IsNullOrEmpty(folder.Value) && options.CurrentMachinePaths.TryGetValue(folder.Key, out sCurrent) && !string.IsNullOrEmpty(sCurrent)
                    && sLocal.StartsWith(GHelper.AddBS(folder.Value), StringComparison.OrdinalIgnoreCase))
                {
                    sLocal = Path.Combine(sCurrent, sLocal.Substring(GHelper.AddBS(folder.Value).Length));
                    break;
                }
            }
            item.RestoreLocation = sLocal;
        }

        /// <summary>
        /// C/Users/a.txt gives C:\Users\a.txt on Windows and /Users/a.txt elsewhere (the drive letter
        /// dropped, as MONO_IOMAP does); NETWORK/server/share/a.txt gives \\server\share\a.txt.
        /// </summary>
        public static string GetLocalPathFromRemotePath(string sRemotePath)
        {
            string sRemote = sRemotePath.Replace('\\', '/').TrimStart('/');
            if (sRemote.StartsWith("NETWORK/"))
                return @"\\" + sRemote.Substring("NETWORK/".Length).Replace('/', '\\');
            int nSlash = sRemote.IndexOf('/');
            string sFirst = nSlash < 0 ? sRemote : sRemote.Substring(0, nSlash);
            string sRest = nSlash < 0 ? string.Empty : sRemote.Substring(nSlash + 1);
            bool bDrive = sFirst.Length == 1 && char.IsLetter(sFirst[0]);
            if (Path.DirectorySeparatorChar == '\\')
                return bDrive ? sFirst + @":\" + sRest.Replace('/', '\\') : string.Empty;
            return "/" + (bDrive ? sRest : sRemote);
        }

        /// <summary>
        /// A path on a drive letter that is not a network drive.
        /// </summary>
        public static bool IsLocalDrive(string sLocalPath)
        {
            if (sLocalPath.Length < 2 || sLocalPath[1] != ':')
                return false;
            try
            {
                return new DriveInfo(sLocalPath.Substring(0, 1)).DriveType != DriveType.Network;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reconnecting a mapped drive is the host's job (Windows restores its own connections
        /// on access); here the path's root must be reachable.
        /// </summary>
        public static bool TryReconnectDrive(string sPath)
        {
            return Directory.Exists(Path.GetPathRoot(sPath));
        }
    }
}
