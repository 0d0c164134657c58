using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security;
using PritaFen;

namespace Dalvonia
{
    internal class MappedDrives
    {
        /// <summary>
        /// Values passed to CredRead as the credential type; the loop tries DOMAIN_PASSWORD before
        /// GENERIC for each target.
        /// </summary>
        private const int CRED_TYPE_GENERIC = 1;
        private const int CRED_TYPE_DOMAIN_PASSWORD = 2;

        /// <summary>
        /// Field order and types must mirror the native CREDENTIAL layout, since PtrToStructure
        /// copies it field by field; LastWritten stands in for a FILETIME as one 64-bit value.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CREDENTIAL
        {
            public int Flags;
            public int Type;
            public string TargetName;
            public string Comment;
            public long LastWritten;
            public int CredentialBlobSize;
            public IntPtr CredentialBlob;
            public int Persist;
            public int AttributeCount;
            public IntPtr Attributes;
            public string TargetAlias;
            public string UserName;
        }

        [DllImport("advapi32.dll", EntryPoint = "CredRead", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredRead(string targetName, int type, int flags, out IntPtr credential);

        [DllImport("advapi32.dll", EntryPoint = "CredFree", SetLastError = true)]
        private static extern void CredFree(IntPtr credential);

        /// <summary>
        /// Try to read stored credentials for a UNC path from Windows Credential Manager.
        /// Tries multiple target name formats: full path, \\server\share, and the server name alone.
        /// Reads credentials stored via cmdkey /add:\\server\share /user:DOMAIN\user /pass:password
        /// Tries both GENERIC and DOMAIN_PASSWORD credential types.
        /// </summary>
        private bool TryGetCredentialsFromWindowsCM(string uncPath, out string username, out string password)
        {
            username = "";
            password = "";

            SessionLogger.LogString("[CredManager] Attempting to read credentials from Windows Credential Manager for: " + uncPath);

            // Build a list of target names to try:
            // 1. The full UNC path     e.g. \\server\share\folder
            // 2. \\server\share
            // 3. The server name alone
            List<string> targetsToTry = new List<string>();

            // A null or empty path leaves the list empty, so no CredRead is made and the method
            // returns false.
            if (!string.IsNullOrEmpty(uncPath))
            {
                // Target 1: Full UNC path (most likely to match cmdkey target)
                targetsToTry.Add(uncPath);

                // Target 2: \\server\share (commonly used by cmdkey)
                string[] parts = uncPath.TrimStart('\\').Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                // Example: \\srv\data\docs splits to srv, data, docs, giving targets
                // \\srv\data\docs, \\srv\data and srv; a bare \\srv yields the full path and srv
                // only.
                if (parts.Length >= 2)
                {
                    // \\server\share
                    targetsToTry.Add("\\\\" + parts[0] + "\\" + parts[1]);
                }

                // Target 3: Just the server name
                if (parts.Length >= 1)
                {
                    targetsToTry.Add(parts[0]);
                }
            }

            SessionLogger.LogString("[CredManager] Will try " + targetsToTry.Count + " target name formats");

            // Credential types to try: DOMAIN_PASSWORD first (matches cmdkey), then GENERIC
            int[] credTypes = new int[] { CRED_TYPE_DOMAIN_PASSWORD, CRED_TYPE_GENERIC };

            foreach (string target in targetsToTry)
            {
                foreach (int credType in credTypes)
                {
                    IntPtr credPtr = IntPtr.Zero;
                    try
                    {
                        SessionLogger.LogString(string.Format(
                            "[CredManager] Trying CredRead - Target:{0}, Type:{1}",
                            target,
                            credType == CRED_TYPE_DOMAIN_PASSWORD ? "DOMAIN_PASSWORD" : "GENERIC"));

                        // The native buffer is only read while credPtr is live; the finally block
                        // frees it, so nothing may keep pointers into it past this iteration.
                        if (CredRead(target, credType, 0, out credPtr) && credPtr != IntPtr.Zero)
                        {
                            CREDENTIAL cred = (CREDENTIAL)Marshal.PtrToStructure(credPtr, typeof(CREDENTIAL));

                            // An entry without a user name does not count as a match, and the
                            // search goes on with the next type or target.
                            if (!string.IsNullOrEmpty(cred.UserName))
                            {
                                username = cred.UserName;

                                if (cred.CredentialBlob != IntPtr.Zero && cred.CredentialBlobSize > 0)
                                {
                                    // The blob is UTF-16, so the byte size is halved to get a
                                    // character count; e.g. a 16-byte blob gives an 8-character
                                    // password. An odd size drops the last byte.
                                    password = Marshal.PtrToStringUni(cred.CredentialBlob, cred.CredentialBlobSize / 2);
                                }

                                SessionLogger.LogString(string.Format(
                                    "[CredManager] SUCCESS - Found credentials. Target:{0}, Type:{1}, User:{2}, PasswordLength:{3}, BlobSize:{4}",
                                    target,
                                    credType == CRED_TYPE_DOMAIN_PASSWORD ? "DOMAIN_PASSWORD" : "GENERIC",
                                    username,
                                    password != null ? password.Length : 0,
                                    cred.CredentialBlobSize));

                                return true;
                            }
                            else
                            {
                                SessionLogger.LogString("[CredManager] CredRead succeeded but UserName is empty for target: " + target);
                            }
                        }
                        else
                        {
                            // Read straight after CredRead so no later call overwrites the last
                            // error.
                            int winError = Marshal.GetLastWin32Error();
                            SessionLogger.LogString(string.Format(
                                "[CredManager] CredRead returned false for Target:{0}, Type:{1}, WinErr:{2}",
                                target,
                                credType == CRED_TYPE_DOMAIN_PASSWORD ? "DOMAIN_PASSWORD" : "GENERIC",
                                winError));
                        }
                    }
                    catch (Exception ex)
                    {
                        SessionLogger.LogException("[CredManager] Exception reading credentials for target: " + target, ex);
                    }
                    finally
                    {
                        // Runs on success, failure and exception alike; credPtr stays Zero when
                        // CredRead returned nothing, so CredFree is only called on a buffer it
                        // allocated.
                        if (credPtr != IntPtr.Zero)
                        {
                            CredFree(credPtr);
                        }
                    }
                }
            }

            SessionLogger.LogString("[CredManager] No credentials found in Windows Credential Manager for any target format");
            return false;
        }

        /// <summary>
        /// writable and ownsHandle are not consulted; the SafeRegistryHandle is always created
        /// owning hKey, so disposing the returned key closes that handle.
        /// </summary>
        private Microsoft.Win32.RegistryKey _pointerToRegistryKey(IntPtr hKey, bool writable, bool ownsHandle)
        {
            // Create a SafeHandles.SafeRegistryHandle from the unmanaged pointer.
            var safeRegistryHandle = new Microsoft.Win32.SafeHandles.SafeRegistryHandle(hKey, true);

            // Get a corresponding RegistryKey.
            return Microsoft.Win32.RegistryKey.FromHandle(safeRegistryHandle);
        }

        /// <summary>
        /// Connects all mapped network drives using the impersonated user context.
        /// </summary>
        /// <param name="userToken">The user token handle.</param>
        /// <param name="profileInfo">The profile info from LoadUserProfile.</param>
        public bool ConnectAllMappedDrives(IntPtr userToken, CSWindowsServiceRecoveryProperty.CommonWin32.PROFILEINFO profileInfo, string installerUsername = "", string installerPassword = "")
        {
            // Without a user token there is no user context to map drives for, so this is the only
            // path that returns false.
            if (userToken == IntPtr.Zero)
            {
                SessionLogger.LogString("[ConnectAllMappedDrives] userToken is Zero, aborting");
                return false;
            }

            bool hasInstallerCredentials = !string.IsNullOrEmpty(installerUsername);
            SessionLogger.LogString(string.Format(
                "[ConnectAllMappedDrives] BEGIN - HasInstallerCredentials:{0}, InstallerUser:{1}",
                hasInstallerCredentials,
                hasInstallerCredentials ? installerUsername : "(empty)"));

            IntPtr currentUserKey = IntPtr.Zero;
            // 131097 is passed as the access mask to both registry opens, so both keys are opened
            // with the same rights.
            int openResult = CSWindowsServiceRecoveryProperty.CommonWin32.RegOpenCurrentUser(131097, ref currentUserKey);

            if (openResult == 0 && currentUserKey != IntPtr.Zero)
            {
                // Network drives are stored under HKCU\Network.
                string networkPath = "Network";

                int hkeyNetwork;
                // The drive list is read from the loaded profile hive, not from the handle opened
                // above; err is not checked, so a failed open is only caught by the enumeration
                // try below.
                int err = CSWindowsServiceRecoveryProperty.CommonWin32.RegOpenKeyEx(profileInfo.hProfile, networkPath, 0, 131097, out hkeyNetwork);

                Microsoft.Win32.RegistryKey mappedNetworkDrives = this._pointerToRegistryKey((IntPtr)hkeyNetwork, false, false);

                int totalDrives = 0;
                int succeeded = 0;
                int failed = 0;

                try
                {
                    // Each subkey of Network is named after a drive letter and holds its
                    // RemotePath value.
                    foreach (string subKeyName in mappedNetworkDrives.GetSubKeyNames())
                    {
                        Microsoft.Win32.RegistryKey driveKey = mappedNetworkDrives.OpenSubKey(subKeyName);
                        if (driveKey == null)
                            continue;

                        // Example: subkey Z becomes Z:, the local name passed to MapNetworkDrive.
                        string driveLetter = string.Format("{0}:", subKeyName);
                        string remotePath = (string)driveKey.GetValue("RemotePath");
                        // Counted before any mount attempt, so a drive that throws still appears
                        // in both TotalDrives and Failed.
                        totalDrives++;

                        // A failure on one drive is counted and logged without stopping the
                        // remaining drives.
                        try
                        {
                            SessionLogger.LogString(string.Format(
                                "[ConnectAllMappedDrives] Drive #{0} found. Drive:{1} - Path:{2}",
                                totalDrives, driveLetter, remotePath));

                            PritaFen.NetworkDrive networkDrive = new PritaFen.NetworkDrive();
                            bool mounted = false;

                            // Step 1: Try to connect with default (null) credentials — current impersonated user context
                            {
                                SessionLogger.LogString(string.Format(
                                    "[ConnectAllMappedDrives] Step 1: Attempting mount with default impersonated user credentials (null, null). Drive:{0}",
                                    driveLetter));

                                int res = networkDrive.MapNetworkDrive(remotePath, driveLetter, null, null);
                                // 85 is accepted as success alongside 0 and logged as
                                // ALREADY_ASSIGNED, so a letter already mapped is not retried with
                                // other credentials.
                                if (res == 0 || res == 85)
                                {
                                    SessionLogger.LogString(string.Format(
                                        "[ConnectAllMappedDrives] Step 1 SUCCESS: Drive {0} mounted with default credentials. Result:{1}",
                                        driveLetter, res == 0 ? "OK" : "ALREADY_ASSIGNED"));
                                    succeeded++;
                                    mounted = true;
                                }
                                else
                                {
                                    SessionLogger.LogString(string.Format(
                                        "[ConnectAllMappedDrives] Step 1 FAILED: Default credentials failed for drive {0}. WinError:{1}",
                                        driveLetter, res));
                                }
                            }

                            // Step 2: Try Windows Credential Manager
                            if (!mounted)
                            {
                                SessionLogger.LogString(string.Format(
                                    "[ConnectAllMappedDrives] Step 2: Attempting Windows Credential Manager lookup for drive {0}, path: {1}",
                                    driveLetter, remotePath));

                                string cmUsername;
                                string cmPassword;
                                if (TryGetCredentialsFromWindowsCM(remotePath, out cmUsername, out cmPassword))
                                {
                                    SessionLogger.LogString(string.Format(
                                        "[ConnectAllMappedDrives] Step 2: Found credentials in Credential Manager. Attempting mount. Drive:{0}, User:{1}, PasswordLength:{2}",
                                        driveLetter, cmUsername, cmPassword != null ? cmPassword.Length : 0));

                                    int res2 = networkDrive.MapNetworkDrive(remotePath, driveLetter, cmUsername, cmPassword);
                                    if (res2 == 0 || res2 == 85)
                                    {
                                        SessionLogger.LogString(string.Format(
                                            "[ConnectAllMappedDrives] Step 2 SUCCESS: Drive {0} mounted with Credential Manager credentials. Result:{1}",
                                            driveLetter, res2 == 0 ? "OK" : "ALREADY_ASSIGNED"));
                                        succeeded++;
                                        mounted = true;
                                    }
                                    else
                                    {
                                        SessionLogger.LogString(string.Format(
                                            "[ConnectAllMappedDrives] Step 2 FAILED: Credential Manager credentials failed for drive {0}. WinError:{1}",
                                            driveLetter, res2));
                                    }
                                }
                                else
                                {
                                    SessionLogger.LogString(string.Format(
                                        "[ConnectAllMappedDrives] Step 2 SKIPPED: No credentials found in Windows Credential Manager for drive {0}",
                                        driveLetter));
                                }
                            }

                            // Step 3: Fall back to installer credentials if still not mounted
                            if (!mounted && hasInstallerCredentials)
                            {
                                SessionLogger.LogString(string.Format(
                                    "[ConnectAllMappedDrives] Step 3: Attempting mount with installer credentials. Drive:{0}, User:{1}, PasswordLength:{2}",
                                    driveLetter, installerUsername, installerPassword != null ? installerPassword.Length : 0));

                                int res3 = networkDrive.MapNetworkDrive(remotePath, driveLetter, installerUsername, installerPassword);
                                if (res3 == 0 || res3 == 85)
                                {
                                    SessionLogger.LogString(string.Format(
                                        "[ConnectAllMappedDrives] Step 3 SUCCESS: Drive {0} mounted with installer credentials. Result:{1}",
                                        driveLetter, res3 == 0 ? "OK" : "ALREADY_ASSIGNED"));
                                    succeeded++;
                                    mounted = true;
                                }
                                else
                                {
                                    SessionLogger.LogString(string.Format(
                                        "[ConnectAllMappedDrives] Step 3 FAILED: Installer credentials failed for drive {0}. WinError:{1}",
                                        driveLetter, res3));
                                }
                            }

                            // Counted once per drive regardless of how many steps were attempted,
                            // so Succeeded plus Failed equals TotalDrives.
                            if (!mounted)
                            {
                                failed++;
                                SessionLogger.LogString(string.Format(
                                    "[ConnectAllMappedDrives] FAILED: All credential attempts (Step 1-3) failed for drive {0} ({1})",
                                    driveLetter, remotePath));
                            }
                        }
                        catch (Exception ex)
                        {
                            failed++;
                            SessionLogger.LogException("[ConnectAllMappedDrives] Exception mounting drive " + driveLetter, ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    SessionLogger.LogException("[ConnectAllMappedDrives] Exception enumerating network drives", ex);
                }

                SessionLogger.LogString(string.Format(
                    "[ConnectAllMappedDrives] END - TotalDrives:{0}, Succeeded:{1}, Failed:{2}",
                    totalDrives, succeeded, failed));

                CSWindowsServiceRecoveryProperty.CommonWin32.CloseHandle((IntPtr)hkeyNetwork);
                CSWindowsServiceRecoveryProperty.CommonWin32.CloseHandle(currentUserKey);
                // Returns true even when some or all drives failed to mount; per-drive outcomes
                // are only in the log.
                return true;
            }

            SessionLogger.LogString("[ConnectAllMappedDrives] Failed to open HKCU registry. RegOpenCurrentUser result: " + openResult);
            // Failure to open the current-user key also returns true; callers cannot tell it apart
            // from success by the return value.
            return true;
        }
    }
}
