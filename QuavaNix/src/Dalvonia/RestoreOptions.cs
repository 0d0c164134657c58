using System.Collections.Generic;

namespace Dalvonia
{
    /// <summary>
    /// Where and how the chosen files are restored.
    /// </summary>
    public class RestoreOptions
    {
        public enum MachinePaths
        {
            Desktop,
            Documents,
            Pictures,
            Music,
            ApplicationData,
            ProgramFiles,
            ProgramFiles86,
            System,
            SharedDocuments
        }

        public enum RestoreLocation
        {
            Original,
            NewLocation
        }

        public enum ReplaceOptions
        {
            ReplaceNewOnly,
            ReplaceNever,
            ReplaceAlways
        }

        public string sCurrentViewParentPath = string.Empty;
        public string sAlternativeLocation;
        public string sDownloadCacheFolder;
        public string sHybridLocation;
        public RestoreLocation RL;
        public ReplaceOptions RO;
        public bool sRestoreHybrid;
        public bool IsMobile;
        public bool IsGCloud;
        // This machine's special folders and the backed-up machine's, so an original-location
        // restore on another machine lands in this machine's folder of the same kind.
        public Dictionary<MachinePaths, string> CurrentMachinePaths = new Dictionary<MachinePaths, string>();
        public Dictionary<MachinePaths, string> RestoreMachinePaths = new Dictionary<MachinePaths, string>();
    }
}
