namespace Dalvonia
{
    /// <summary>
    /// A backup progress report.
    /// </summary>
    public class BackupProgressInfo
    {
        public string sFullFileName;
        public string sFileName;
        public BackupProgressState enumProgressState;
        public double dFileProgressPercentage;
        public int nFilesCount;
    }
}
