using System;
using System.Runtime.InteropServices;

namespace PritaFen
{
    /// <summary>
    /// Connects a drive letter to a network share for the current (impersonated) user.
    /// </summary>
    public class NetworkDrive
    {
        private const int RESOURCETYPE_DISK = 1;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NETRESOURCE
        {
            public int dwScope;
            public int dwType;
            public int dwDisplayType;
            public int dwUsage;
            public string lpLocalName;
            public string lpRemoteName;
            public string lpComment;
            public string lpProvider;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(ref NETRESOURCE netResource, string password, string username, int flags);

        /// <summary>
        /// Returns the Win32 result: 0 when connected, 85 when the letter is already in use; null
        /// user and password connect with the current user's credentials.
        /// </summary>
        public int MapNetworkDrive(string remotePath, string driveLetter, string username, string password)
        {
            NETRESOURCE res = new NETRESOURCE { dwType = RESOURCETYPE_DISK, lpLocalName = driveLetter, lpRemoteName = remotePath };
            return WNetAddConnection2(ref res, password, username, 0);
        }
    }
}
