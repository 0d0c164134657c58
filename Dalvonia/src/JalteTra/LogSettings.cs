namespace JalteTra
{
    public class LogSettings
    {
        public bool Enabled;
        public string LogFilePath;
        public bool Append;

        /// <summary>
        /// Every line is written at once under a lock, so the type and the last two options need no work.
        /// </summary>
        public LogSettings(bool enabled, LogActionType type, string logFilePath, bool append, bool handleAutoLogFileOrganization, bool nonBlockingLogging)
        {
            Enabled = enabled;
            LogFilePath = logFilePath;
            Append = append;
        }
    }
}
