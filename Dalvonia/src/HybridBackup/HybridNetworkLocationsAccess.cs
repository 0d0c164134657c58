// Stand-in for the Windows share logon (a WNetAddConnection2 with the hybrid location's user name and
// password, which is the host's): here a local or mounted folder is only checked for access.
using System;
using System.IO;

namespace Dalvonia.HybridBackup
{
    public class HybridNetworkLocationsAccess
    {
        public static readonly HybridNetworkLocationsAccess INSTANCE = new HybridNetworkLocationsAccess();

        public NetworkLocationsAccessErrorCodes ConnectToRemoteNetworkLocation(string sPath, string sPassword, string sUserName, bool bForce)
        {
            try
            {
                Directory.GetFileSystemEntries(sPath);
                return NetworkLocationsAccessErrorCodes.Success;
            }
            catch (UnauthorizedAccessException)
            {
                return NetworkLocationsAccessErrorCodes.AccessDenied;
            }
            catch (Exception)
            {
                return NetworkLocationsAccessErrorCodes.NotValidPath;
            }
        }

        /// <summary>
        /// Connects the configured hybrid location with its stored user name and password.
        /// </summary>
        public NetworkLocationsAccessErrorCodes ConnectToRemoteNetworkLocation()
        {
            Configurations config = Settings.GetInstance()._Configurations;
            return ConnectToRemoteNetworkLocation(config.HybridBackupFolder, config.HybridPasswordProtectionPassword, config.HybridPasswordProtectionUserName, false);
        }

        /// <summary>
        /// Connects, and on failure tells the user through prompt(resource key, OK/Cancel).
        /// </summary>
        public bool ValidateConnectionToRemoteNetworkLocation(string sPath, string sPassword, string sUserName, Func<string, bool, bool> prompt)
        {
            NetworkLocationsAccessErrorCodes code = ConnectToRemoteNetworkLocation(sPath, sPassword, sUserName, false);
            if (code != NetworkLocationsAccessErrorCodes.Success)
                prompt(code == NetworkLocationsAccessErrorCodes.AccessDenied ? "RESTORE_CANT_ACCESS_DIRECTORY" : "IDS_HYBRID_RESTORE_LOCATION_ERROR", false);
            return code == NetworkLocationsAccessErrorCodes.Success;
        }

        /// <summary>
        /// No share logon is held here, so there is nothing to drop.
        /// </summary>
        public void DisconnectFromRemoteNetworkLocation(string sPath, bool bForce)
        {
        }
    }
}
