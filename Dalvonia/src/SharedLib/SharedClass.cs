namespace SharedLib
{
    /// <summary>
    /// Enums shared by the SQL Server backup jobs, their queue and their scheduled tasks.
    /// </summary>
    public class SharedClass
    {
        /// <summary>
        /// The member names end the scheduled task names ("&lt;product&gt;_&lt;JobID&gt;_Complete"); the numbers
        /// are the -SQLType argument and the queue's BackupType column.
        /// </summary>
        public enum BackupType
        {
            Complete,
            Diff,
            Trans
        }

        public enum enumAMPM
        {
            AM,
            PM
        }

        public enum enumRunMonthlyOrder
        {
            First,
            Second,
            Third,
            Fourth,
            Last
        }
    }
}
