using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalvonia.Theme;
using Microsoft.Win32;

namespace Dalvonia
{
    /// <summary>
    /// Machine and user policy reads shared by the forms.
    /// </summary>
    public static class Policy
    {
        public enum Edition { Business = 1 }

        /// <summary>
        /// With bRemove, deletes the sign-in command that resumes an unfinished cold-storage restore
        /// (its job is gone).
        /// </summary>
        public static void WriteRestoreRunCommandInRegistry(bool bRemove)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
            {
                if (bRemove)
                    key.DeleteValue("DalvoniaRestore", false);
            }
        }

        public static bool IsLightTheme()
        {
            return ThemeLoader.IsLightTheme();
        }

        /// <summary>
        /// Returns the value as a string, or null when the key or the value is missing.
        /// </summary>
        public static string ReadRegistry(RegistryKey root, string subKeyPath, string valueName)
        {
            using (RegistryKey key = root.OpenSubKey(subKeyPath))
            {
                return key?.GetValue(valueName)?.ToString();
            }
        }

        /// <summary>
        /// The names of the scheduled SQL backup tasks, one a line in the data folder's SQLBackupTasks.txt.
        /// </summary>
        public static List<string> GetSQLBackupTasks()
        {
            lock (_sqlTasksLock)
                return File.Exists(SQLBackupTasksPath) ? File.ReadAllLines(SQLBackupTasksPath).Where(l => l.Length > 0).ToList() : new List<string>();
        }

        public static void AddSQLBackupTask(string taskName)
        {
            lock (_sqlTasksLock)
            {
                List<string> tasks = GetSQLBackupTasks();
                if (!tasks.Contains(taskName))
                    File.WriteAllLines(SQLBackupTasksPath, tasks.Concat(new[] { taskName }));
            }
        }

        public static void RemoveSQLBackupTask(string taskName)
        {
            lock (_sqlTasksLock)
                File.WriteAllLines(SQLBackupTasksPath, GetSQLBackupTasks().Where(t => t != taskName));
        }

        static readonly object _sqlTasksLock = new object();
        static string SQLBackupTasksPath => Path.Combine(Settings.DataFolder, "SQLBackupTasks.txt");
    }
}
