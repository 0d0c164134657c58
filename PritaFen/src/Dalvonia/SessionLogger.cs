using JalteTra;
using System;
using System.IO;
using System.Reflection;
using ZetaLongPaths;

namespace Dalvonia
{
    /// <summary>
    /// Static log facade for the session launch log; every method is a no-op until one of the
    /// InitLog overloads has run.
    /// </summary>
    internal class SessionLogger
    {
        private static Logger _logger;

        public static void InitLog()
        {
            
            //Log Directory
            string logDir = ZlpPathHelper.Combine(ZlpPathHelper.GetDirectoryPathNameFromFilePath(Assembly.GetExecutingAssembly().Location), "Logs");

            //Log Path
            string logPath = ZlpPathHelper.Combine(logDir, "SessionLaunchLog.txt");

            //Log Settings
            var logSettings = new LogSettings(true, LogActionType.WriteToFile, logPath, append: true, handleAutoLogFileOrganization: true, nonBlockingLogging: true);

            _logger = new Logger(loggerName: "SessMan", logSettings);
        }

        /// <summary>
        /// Same log directory as the parameterless overload unless path is non-empty; fileName is
        /// combined onto whichever directory wins.
        /// </summary>
        public static void InitLog(string fileName, string path = "")
        {
            string logDir = ZlpPathHelper.Combine(ZlpPathHelper.GetDirectoryPathNameFromFilePath(Assembly.GetExecutingAssembly().Location), "Logs");

            if (!string.IsNullOrEmpty(path))
            {
                logDir = path;
            }

            string logPath = ZlpPathHelper.Combine(logDir, fileName);

            var logSettings = new LogSettings(true, LogActionType.WriteToFile, logPath, append: true, handleAutoLogFileOrganization: true, nonBlockingLogging: true);

            // Re-initialising replaces the shared logger, so all later calls from any caller write
            // to the newest file.
            _logger = new Logger("SessMan", logSettings);
        }

        public static void LogString(string message)
        {
            if (_logger != null)
            {
                _logger.LogToFile(message);
            }
        }

        public static void LogError(string message)
        {
            if (_logger != null)
            {
                _logger.LogError(message);
            }
        }

        /// <summary>
        /// The exception argument is optional; with null only the message is logged.
        /// </summary>
        public static void LogException(string message, Exception ex = null)
        {
            if (_logger == null)
                return;

            if (ex != null)
                _logger.LogException(message, ex);
            else
                _logger.LogException(message);
        }
    }
}
