using System.IO;
using Dalvonia.xDeltaManager;

namespace Dalvonia.DeltaManagers
{
    /// <summary>
    /// Local rsync signatures of block-level files, one per file under the RSync temp folder.
    /// </summary>
    public static class RSyncManager
    {
        public static string GetSignatureFilePath(string sItemFullPath)
        {
            return Path.Combine(Settings.GetInstance()._DalvoniaPaths.RSyncTempFolder, xdeltaManager.GetStoragePath(sItemFullPath)) + ".sig";
        }
    }
}
