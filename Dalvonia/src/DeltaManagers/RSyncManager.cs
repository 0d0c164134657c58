using System.IO;

namespace Dalvonia.DeltaManagers
{
    public static class RSyncManager
    {
        /// <summary>
        /// The local rsync signature of a block-level file, named by the hash of its path.
        /// </summary>
        public static string GetSignatureFilePath(string sFilePath)
        {
            return Path.Combine(Settings.GetInstance()._DalvoniaPaths.RSyncTempFolder, GHelper.GetSHA(sFilePath).Replace('/', '_') + ".sig");
        }
    }
}
