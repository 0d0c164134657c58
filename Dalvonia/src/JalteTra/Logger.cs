using System;
using System.IO;

namespace JalteTra
{
    /// <summary>
    /// Appends one line per message to the settings' log file: time, logger name, status, type
    /// and text. A file that cannot be written loses the line; logging never throws.
    /// </summary>
    public class Logger
    {
        private readonly string _name;
        private readonly LogSettings _settings;
        private readonly object _lock = new object();

        public Logger(string loggerName, LogSettings settings)
        {
            _name = loggerName;
            _settings = settings;
            if (!settings.Append && File.Exists(settings.LogFilePath))
            {
                File.Delete(settings.LogFilePath);
            }
        }

        public void LogToFile(string msg, LogActionStatus status = LogActionStatus.Normal, LogActionType type = LogActionType.Generic)
        {
            if (!_settings.Enabled)
            {
                return;
            }
            string line = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}] [{2}] [{3}] {4}{5}", DateTime.Now, _name, status, type, msg, Environment.NewLine);
            lock (_lock)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(_settings.LogFilePath));
                    File.AppendAllText(_settings.LogFilePath, line);
                }
                catch (Exception)
                {
                }
            }
        }

        public void LogError(string msg)
        {
            LogToFile(msg, LogActionStatus.ERROR, LogActionType.Error);
        }

        public void LogException(string msg, Exception ex = null)
        {
            LogToFile(ex == null ? msg : msg + " " + ex, LogActionStatus.ERROR, LogActionType.Error);
        }
    }
}
