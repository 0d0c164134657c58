using System.IO;

namespace Dalvonia
{
    /// <summary>
    /// What the service needs: the programs it starts, the folder names under the common data folder,
    /// and the user's exit marker.
    /// </summary>
    public sealed partial class Settings
    {
        public readonly string MainExecName = "Dalvonia.exe";
        public readonly string QuavaNixAppName = "QuavaNix.exe";
        public readonly string COMPANY_NAME_GENERIC = "Zenmevio";
        public readonly string PRODUCT_NAME_GENERIC = "Dalvonia";

        /// <summary>
        /// The marker the agent leaves when the user exits it on purpose; the service then does not start it again.
        /// </summary>
        public static string GetExitConfigPath()
        {
            return Path.Combine(DataFolder, "Exit.cfg");
        }
    }
}
