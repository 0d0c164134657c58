using SharedLib;

namespace Dalvonia.SQLBackupManager
{
    /// <summary>
    /// A SQL Server backup job to run: the job's ID (its settings are in the SQL job settings file) and the kind of backup.
    /// </summary>
    public class Job
    {
        public string JobID;
        public SharedClass.BackupType BkpType;
    }
}
