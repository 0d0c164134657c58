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
        public static string ReadRegistery(RegistryKey root, string subKeyPath, string valueName)
        {
            using (RegistryKey key = root.OpenSubKey(subKeyPath))
            {
                return key?.GetValue(valueName)?.ToString();
            }
        }
    }
}
