using System;
using System.Diagnostics;
using System.IO;
using Dalvonia.CommonTypes;

namespace Dalvonia.xDeltaManager
{
    /// <summary>
    /// A block-level file is stored as a base (its bytes when the base was made) and an xdelta3 delta
    /// from that base to its current bytes. The local copy of the base stays in the xDelta temp folder
    /// until the versioning checks drop it; then the next pass makes a new base.
    /// </summary>
    public static class xdeltaManager
    {
        public static string GetBaseFilePath(string sItemFullPath)
        {
            return Path.Combine(Settings.GetInstance()._DalvoniaPaths.xDeltaTempFolder, GHelper.GetSHA(sItemFullPath).Replace('/', '_') + ".base");
        }

        public static string GetDeltaFilePath(string sItemFullPath)
        {
            return Path.Combine(Settings.GetInstance()._DalvoniaPaths.xDeltaBlocksTemp, GHelper.GetSHA(sItemFullPath).Replace('/', '_') + ".delta");
        }

        /// <summary>
        /// Makes the delta of sSourcePath (the bytes to back up, which may be a snapshot path) against the
        /// item's base; without a base the source becomes the base first (bNewBase). False when xdelta3 fails.
        /// </summary>
        public static bool CreateDelta(string sItemFullPath, string sSourcePath, out string sBasePath, out string sDeltaPath, out bool bNewBase)
        {
            sBasePath = GetBaseFilePath(sItemFullPath);
            sDeltaPath = GetDeltaFilePath(sItemFullPath);
            bNewBase = !File.Exists(sBasePath);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(sDeltaPath));
                Directory.CreateDirectory(Path.GetDirectoryName(sBasePath));
                if (bNewBase)
                {
                    File.Copy(sSourcePath, sBasePath, true);
                }
                ProcessStartInfo start = new ProcessStartInfo("xdelta3", string.Format("-e -f -s \"{0}\" \"{1}\" \"{2}\"", sBasePath, sSourcePath, sDeltaPath));
                start.UseShellExecute = false;
                start.CreateNoWindow = true;
                using (Process xdelta = Process.Start(start))
                {
                    xdelta.WaitForExit();
                    if (xdelta.ExitCode == 0)
                        return true;
                }
                CoreStaticMembers.ologger.LogError("xdelta3 failed making the delta of " + sItemFullPath);
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("Failed making the delta of " + sItemFullPath, ex);
            }
            if (bNewBase)
                File.Delete(sBasePath);
            return false;
        }
    }
}
