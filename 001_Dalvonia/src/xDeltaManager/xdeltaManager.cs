using System.IO;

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
    }
}
