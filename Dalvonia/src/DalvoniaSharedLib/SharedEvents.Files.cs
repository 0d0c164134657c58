using System.Collections.Generic;

namespace DalvoniaSharedLib
{
    /// <summary>
    /// Delegates of the online manager's events for the purge and rename of backed-up files.
    /// </summary>
    public static partial class SharedEvents
    {
        public delegate void DeleteFilesCompleteDelegate(Dictionary<string, bool> filesStates);

        public delegate void RenameFilesCompleteDelegate(Dictionary<string, bool> filesStates);
    }
}
