using System.IO;
using JalteTra;

namespace Dalvonia.CommonTypes
{
    public static class CoreStaticMembers
    {
        public const int MAX_PATH = 260;

        /// <summary>
        /// The program's log, in the Logs folder of the data folder.
        /// </summary>
        public static Logger ologger = new Logger("Dalvonia", new LogSettings(true, LogActionType.WriteToFile,
            Path.Combine(Settings.DataFolder, "Logs", "Dalvonia.log"), true, true, true));

        public static Settings oSettings = Settings.GetInstance();

        /// <summary>
        /// What was backed up; the backup agent loads it at start.
        /// </summary>
        public static Versioning.VersioningManager oVersioningManager;

        public static BackupManagerStatus oCurrentBackupManagerState = BackupManagerStatus.Idle;
    }
}
