using System;
using System.Diagnostics;
using System.IO;
using Dalvonia.CommonTypes;

namespace Dalvonia.xDeltaManager
{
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
        /// Runs xdelta3 (-e -s base new delta) into xDeltaBlocksTemp; returns the delta's path, or null when it fails.
        /// </summary>
        public static string CreateDelta(string sBasePath, string sNewPath)
        {
            Settings settings = Settings.GetInstance();
            string sDelta = Path.Combine(settings._DalvoniaPaths.xDeltaBlocksTemp, Path.GetFileNameWithoutExtension(sBasePath) + ".delta");
            try
            {
                Directory.CreateDirectory(settings._DalvoniaPaths.xDeltaBlocksTemp);
                ProcessStartInfo start = new ProcessStartInfo(settings._DalvoniaPaths.xDeltaExecPath, "-e -f -s \"" + sBasePath + "\" \"" + sNewPath + "\" \"" + sDelta + "\"") { UseShellExecute = false };
                using (Process xdelta = Process.Start(start))
                {
                    xdelta.WaitForExit();
                    if (xdelta.ExitCode == 0)
                        return sDelta;
                    CoreStaticMembers.ologger.LogError("xdelta3 failed for " + sNewPath + ": exit code " + xdelta.ExitCode);
                }
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("xdelta3 failed for " + sNewPath, ex);
            }
            return null;
        }
    }
}
