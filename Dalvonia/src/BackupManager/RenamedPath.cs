namespace Dalvonia.BackupManager
{
    /// <summary>
    /// A backed-up path that was renamed on the machine.
    /// </summary>
    public class RenamedPath
    {
        public string sNewFilePath;
        public string sOldFilePath;
    }
}
