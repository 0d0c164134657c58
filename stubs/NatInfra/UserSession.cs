// Stand-in for NAT.INFRA.UserSession (the Windows logon host: LogonUser, user profiles,
// impersonation, mapped drives), which is not rebuilt here. It reads the stored installer
// credentials from their file, and takes "the installer" to be this machine's one session:
// the stored account logs on when it names the user this process runs as. Profile,
// impersonation and mapped drives have nothing to do here and succeed; the token stays zero.
using System;
using System.IO;
using JalteTra;

namespace NAT.INFRA
{
    public class UserSession
    {
        /// <summary>
        /// The installer's credentials beside the programs: four lines, user, password, domain, SID.
        /// </summary>
        public static string CredFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "params.genc");

        public string m_sUser;
        public string m_sDomain;
        public string m_sSID;
        public IntPtr UserToken = IntPtr.Zero;
        private readonly string m_sPassword;
        private Logger _logger;

        public UserSession(string user, string password, string domain, string sid)
        {
            m_sUser = user;
            m_sPassword = password;
            m_sDomain = domain;
            m_sSID = sid;
        }

        public static bool QueryCredentials(ref string user, ref string password, ref string domain, ref string sid, string credFile)
        {
            if (!File.Exists(credFile))
                return false;
            string[] lines = File.ReadAllLines(credFile);
            if (lines.Length < 4 || string.IsNullOrEmpty(lines[0]))
                return false;
            user = lines[0];
            password = lines[1];
            domain = lines[2];
            sid = lines[3];
            return true;
        }

        /// <summary>
        /// True when the account is the one this process runs as, the user of this machine's one session.
        /// </summary>
        public static bool IsThisMachinesUser(string user)
        {
            return string.Equals(user, Environment.UserName, StringComparison.OrdinalIgnoreCase);
        }

        public void SetLogger(Logger logger)
        {
            _logger = logger;
        }

        public bool LogOn()
        {
            bool res = IsThisMachinesUser(m_sUser);
            if (_logger != null)
                _logger.LogToFile("UserSession stand-in: log on " + m_sUser + ": " + res);
            return res;
        }

        public bool LoadProfile()
        {
            return true;
        }

        public bool Impersonate()
        {
            return true;
        }

        public bool ConnectAllMappedDrives()
        {
            return true;
        }

        public void UnloadProfile()
        {
        }
    }
}
