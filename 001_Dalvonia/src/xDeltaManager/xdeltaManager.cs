using System;
using System.Diagnostics;
using System.IO;
using Dalvonia.CommonTypes;

namespace Dalvonia.xDeltaManager
{
    /// <summary>
    /// A block-level file is stored as a base (its bytes when the base was made) and an xdelta3 delta
    /// from that base to its current bytes. The local copy of the base stays until the block-level
    /// checks drop it; the next pass then makes a new base.
    /// </summary>
    public static class xdeltaManager
    {
        /// <summary>
        /// The local xdelta3 base of a block-level file, named by the hash of its path.
        /// </summary>
        public static string GetBaseFilePath(string sFilePath)
        {
            return Path.Combine(Settings.GetInstance()._DalvoniaPaths.xDeltaTempFolder, GHelper.GetSHA(sFilePath).Replace('/', '_') + ".base");
        }

        /// <summary>
        /// The delta of a block-level file waiting to be sent.
        /// </summary>
        public static string GetDeltaFilePath(string sFilePath)
        {
            return Path.Combine(Settings.GetInstance()._DalvoniaPaths.xDeltaBlocksTemp, GHelper.GetSHA(sFilePath).Replace('/', '_') + ".delta");
        }

        /// <summary>
        /// Makes the delta of sSourcePath (the file's bytes to back up, maybe read through a snapshot) against
        /// the file's base; without a base the source first becomes the base (bNewBase). False when xdelta3 fails.
        /// </summary>
        public static bool CreateDelta(string sFilePath, string sSourcePath, out string sBasePath, out string sDeltaPath, out bool bNewBase)
        {
            sBasePath = GetBaseFilePath(sFilePath);
            sDeltaPath = GetDeltaFilePath(sFilePath);
            bNewBase = !File.Exists(sBasePath);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(sBasePath));
                Directory.CreateDirectory(Path.GetDirectoryName(sDeltaPath));
                if (bNewBase)
                    File.Copy(sSourcePath, sBasePath, true);
                ProcessStartInfo start = new ProcessStartInfo("xdelta3", string.Format("-e -f -s \"{0}\" \"{1}\" \"{2}\"", sBasePath, sSourcePath, sDeltaPath));
                start.UseShellExecute = false;
                start.CreateNoWindow = true;
                using (Process xdelta = Process.Start(start))
                {
                    xdelta.WaitForExit();
                    if (xdelta.ExitCode == 0)
                        return true;
                }
                CoreStaticMembers.ologger.LogError("xdelta3 could not make the delta of " + sFilePath);
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("Making the delta of " + sFilePath + " failed", ex);
            }
            if (bNewBase)
                File.Delete(sBasePath);
            return false;
        }
    }
}
