using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Xml;
using System.Runtime.InteropServices;
using ZetaLongPaths;
using System.Security.Principal;
using Dalvonia;
using CSWindowsServiceRecoveryProperty;

namespace PritaFen
{
    /// <summary>
    /// Name constants used to build file names and folder paths; changing one moves where those
    /// files are looked for.
    /// </summary>
    static class Defs
    {
        public const string COMPANY_NAME        = "Zenmevio";
        public const string PRODUCT_NAME        = "Dalvonia";
        public const string LOG_ON_FAILURE_FILE = "logonfail";
        public const string SESSION_INFO_FILE_NAME = "_sinf.xml";
        public const string SERVER_CRED_NAME = "params.genc";
    }
}

namespace PritaFen.SessionInfo
{
    using DWORD = UInt32;
    using SC_HANDLE = IntPtr;

    /// <summary>
    /// One logged-on session as read back from the session file. Fields not present in the file
    /// keep their defaults: null strings, session ID 0, state 0.
    /// </summary>
    struct SessionInformation
    {
        public string USERNAME { get; set; }
        public string DOMAIN { get; set; }
        public int sessionID { get; set; }
        public CommonWin32.WTS_CONNECTSTATE_CLASS state { get; set; }
    }

    /// <summary>
    /// Starts SessionsManager.exe from the application folder for every request and reads its
    /// results. Each request makes up to three attempts, one second apart, and a failure of any
    /// kind ends in an empty list or false rather than an exception.
    /// </summary>
    class SessionInfo
    {
        /// <summary>
        /// Milliseconds to wait for the helper before killing it: 30 * 1000 = 30 seconds.
        /// </summary>
        private static int WaitTimeOut = (30 * 1000);
        #region Get User Sessions
        private const String sessionsManagerAppName = "SessionsManager.exe";

        /// <summary>
        /// Asks the helper to write the session file, then parses that file. Returns an empty list
        /// if the helper never exits with 0 or cannot be started.
        /// </summary>
        public static List<SessionInformation> GetSessions()
        {
            List<SessionInformation> returnList = new List<SessionInformation>();
            try
            {
                int exitCode = -1;
                int count = 0;
                // count++ < 2 is only evaluated after a failed run, so the helper runs at most
                // three times, with one-second sleeps only between attempts.
                do
                {
                    ProcessStartInfo psi = new ProcessStartInfo(ZlpPathHelper.Combine(AppDomain.CurrentDomain.BaseDirectory, sessionsManagerAppName))
                    {
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        Arguments = "-List",
                        UseShellExecute = false
                    };

                    Process proc = Process.Start(psi);
                    // Process.Start returning null ends the method at once, unlike the Run
                    // methods, which retry.
                    if (proc == null)
                        return returnList;

                    if (!proc.WaitForExit(WaitTimeOut))
                    {
                        try { proc.Kill(); proc.WaitForExit(); }
                        catch (Exception) { }
                    }

                    // If Kill failed and the process is still running, reading ExitCode throws;
                    // the outer catch then returns the empty list.
                    exitCode = proc.ExitCode;
                    proc.Dispose();

                    if (exitCode != 0 && count < 2)
                        Thread.Sleep(1000);
                }
                while (exitCode != 0 && count++ < 2);

                // The file is read only after a zero exit code, so an older file left from an
                // earlier run is never parsed after a failed listing.
                return exitCode != 0 ? returnList : ParseInformation();
            }
            catch (Exception)
            {
            }

            return returnList;
        }
        #endregion

        /// <summary>
        /// Quotes are removed because each value is wrapped in double quotes on the helper's
        /// command line, and an inner quote would split that argument.
        /// </summary>
        private static string StripQuotes(string value)
        {
            return value == null ? null : value.Replace("\"", "");
        }

        #region Start Process In Session
        /// <summary>
        /// Runs a process in the given session through the helper. True only if the helper exits
        /// with 0 within one of the three attempts.
        /// </summary>
        public static bool RunProcessInSession(string process, string arguments, int sessionId)
        {
            int exitCode = -1;
            try
            {
                // Only a leading '-' is removed, for example "-x a-b" becomes "x a-b". Base64
                // lets spaces and quotes pass through as a single argument. A null arguments
                // string throws here and the method returns false.
                string encodedArgs = Convert.ToBase64String(Encoding.UTF8.GetBytes(arguments.TrimStart('-')));
                int counter = 0;
                string args = String.Format("-RunSession -p \"{0}\" -a \"{1}\" -i {2}", StripQuotes(process), encodedArgs, sessionId);
                do
                {
                    ProcessStartInfo psi = new ProcessStartInfo(ZlpPathHelper.Combine(AppDomain.CurrentDomain.BaseDirectory, sessionsManagerAppName))
                    {
                        CreateNoWindow = true, //do not display a window
                        WindowStyle = ProcessWindowStyle.Hidden, //do not visualize...
                        
                        //The Service will be elevated (the LogOn Service never helps) nor does it share the same Desktop as the
                        //User sessions. When starting a process on the Service side, user credentials need to be passed in order
                        //to authenticate the user for a different session... This part is not implemented and is too much hustle.
                        //So, we start an intermediary process in the user's session, elevated if possible (if we have the right
                        //shared credentials), else starting as restricted, which will in turn, start our process.
                        Arguments = args
                    };

                    Process proc = Process.Start(psi);
                    // continue jumps to the loop condition; exitCode is still -1 there, so a
                    // failed start counts as a failed attempt.
                    if (proc == null)
                        continue;

                    if (!proc.WaitForExit(WaitTimeOut))
                    {
                        try { proc.Kill(); proc.WaitForExit(); }
                        catch (Exception) { }
                    }

                    exitCode = proc.ExitCode;
                    proc.Dispose();

                    if (exitCode != 0 && counter < 2)
                        Thread.Sleep(1000);
                }
                while (exitCode != 0 && counter++ < 2);
            }
            catch (Exception)
            {

            }

            return exitCode == 0;
        }
        #endregion

        #region Start Process As Installer
        /// <summary>
        /// RunSystem switches the helper verb from -RunInst to -RunInstSys; the retry and exit-code
        /// rules are the same as for RunProcessInSession.
        /// </summary>
        public static bool RunProcessAsInstaller(string process, string arguments, bool RunSystem = false)
        {
            int exitCode = -1;
            try
            {
                string encodedArgs = Convert.ToBase64String(Encoding.UTF8.GetBytes(arguments.TrimStart('-')));
                int counter = 0;
                string args = (RunSystem ? "-RunInstSys" : "-RunInst") + String.Format(" -p \"{0}\" -a \"{1}\"", StripQuotes(process), encodedArgs);
                do
                {
                    ProcessStartInfo psi = new ProcessStartInfo(ZlpPathHelper.Combine(AppDomain.CurrentDomain.BaseDirectory, sessionsManagerAppName))
                    {
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        Arguments = args
                    };

                    Process proc = Process.Start(psi);
                    if (proc == null)
                        continue;

                    if (!proc.WaitForExit(WaitTimeOut))
                    {
                        try { proc.Kill(); proc.WaitForExit(); }
                        catch (Exception) { }
                    }

                    exitCode = proc.ExitCode;
                    proc.Dispose();

                    if (exitCode != 0 && counter < 2)
                        Thread.Sleep(1000);
                }
                while (exitCode != 0 && counter++ < 2);
            }
            catch (Exception)
            {

            }

            return exitCode == 0;
        }

        /// <summary>
        /// Starts the program directly rather than through the helper, with process taken relative
        /// to the application folder. Success means only that the process started: it is not waited
        /// for and its exit code is never read.
        /// </summary>
        public static bool RunProcessInSystemSession(string process, string arguments)
        {
            int exitCode = -1;
            try
            {
                int counter = 0;
                do
                {   
                    ProcessStartInfo psi = new ProcessStartInfo(ZlpPathHelper.Combine(AppDomain.CurrentDomain.BaseDirectory, process))
                    {
                        Arguments = arguments
                    };

                    Process proc = Process.Start(psi);
                    if (proc == null)
                        continue;

                    // Set as soon as the start succeeds, so the loop ends after the first
                    // successful start.
                    exitCode = 0;
                    proc.Dispose();

                    if (exitCode != 0 && counter < 2)
                        Thread.Sleep(1000);
                }
                while (exitCode != 0 && counter++ < 2);
            }
            catch (Exception)
            {

            }

            return exitCode == 0;
        }
        #endregion

        #region Start Process As User
        /// <summary>
        /// Passes username, domain and SID to the helper, each with quotes removed. The retry and
        /// exit-code rules are the same as for RunProcessInSession.
        /// </summary>
        public static bool RunProcessAsUser(string process, string arguments, string username, string domain, string SID)
        {
            int exitCode = -1;
            try
            {
                //clear - sign in front, DSrestore does not like it.
                string encodedArgs = Convert.ToBase64String(Encoding.UTF8.GetBytes(arguments.TrimStart(new char[] { '-', '/' })));
                int counter = 0;
                // Unlike the other Run methods, a leading '/' is trimmed here as well as a
                // leading '-'; dashes inside the arguments are kept.
                string args = String.Format("-RunUser -p \"{0}\" -a \"{1}\" -u \"{2}\" -d \"{3}\" -s \"{4}\"", StripQuotes(process), encodedArgs, StripQuotes(username), StripQuotes(domain), StripQuotes(SID));
                do
                {
                    ProcessStartInfo psi = new ProcessStartInfo(ZlpPathHelper.Combine(AppDomain.CurrentDomain.BaseDirectory, sessionsManagerAppName))
                    {
                        CreateNoWindow = true, //do not display a window
                        WindowStyle = ProcessWindowStyle.Hidden, //do not visualize...

                        //The Service will be elevated (the LogOn Service never helps) nor does it share the same Desktop as the
                        //User sessions. When starting a process on the Service side, user credentials need to be passed in order
                        //to authenticate the user for a different session... This part is not implemented and is too much hustle.
                        //So, we start an intermediary process in the user's session, elevated if possible (if we have the right
                        //shared credentials), else starting as restricted, which will in turn, start our process.
                        Arguments = args
                    };

                    Process proc = Process.Start(psi);
                    if (proc == null)
                        continue;

                    if (!proc.WaitForExit(WaitTimeOut))
                    {
                        try { proc.Kill(); proc.WaitForExit(); }
                        catch (Exception) { }
                    }

                    exitCode = proc.ExitCode;
                    proc.Dispose();

                    if (exitCode != 0 && counter < 2)
                        Thread.Sleep(1000);
                }
                while (exitCode != 0 && counter++ < 2);
            }
            catch (Exception)
            {

            }

            return exitCode == 0;
        }
        #endregion

        #region Session Information
        /// <summary>
        /// Reads the session list that the helper writes under
        /// CommonApplicationData\company\product\_sinf.xml. A missing or unreadable file gives an
        /// empty list.
        /// </summary>
        private static List<SessionInformation> ParseInformation()
        {
            List<SessionInformation> returnList = new List<SessionInformation>();
            try
            {
                string fileLocation = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                fileLocation = ZlpPathHelper.Combine(fileLocation, Settings.GetInstance().COMPANY_NAME_GENERIC);
                fileLocation = ZlpPathHelper.Combine(fileLocation, Settings.GetInstance().PRODUCT_NAME_GENERIC);
                fileLocation = ZlpPathHelper.Combine(fileLocation, Defs.SESSION_INFO_FILE_NAME);

                XmlDocument xDoc = new XmlDocument();
                // With no resolver, Load does not fetch DTDs or external entities named in the
                // file.
                xDoc.XmlResolver = null;
                xDoc.Load(fileLocation);

                XmlNodeList sessions = xDoc.SelectNodes("Sessions/Session");
                if (sessions == null)
                    return returnList;

                foreach (XmlNode session in sessions)
                {
                    // A session whose ID or State is not an integer is skipped by itself, so the
                    // other sessions are still returned.
                    try
                    {
                        SessionInformation si = new SessionInformation();
                        XmlNode xNode = session.SelectSingleNode("Username");
                        if (xNode != null) si.USERNAME = xNode.InnerText;
                        xNode = session.SelectSingleNode("Domain");
                        if (xNode != null) si.DOMAIN = xNode.InnerText;
                        xNode = session.SelectSingleNode("ID");
                        if (xNode != null) si.sessionID = Convert.ToInt32(xNode.InnerText);
                        xNode = session.SelectSingleNode("State");
                        // State is stored as its integer value and cast without a range check, so
                        // an undefined number passes through unchanged.
                        if (xNode != null) si.state = (CommonWin32.WTS_CONNECTSTATE_CLASS)Convert.ToInt32(xNode.InnerText);

                        returnList.Add(si);
                    }
                    catch (Exception)
                    {
                        //Continue reading the file...
                    }
                }
            }
            catch (Exception)
            {
            }

            return returnList;
        }
        #endregion
    }
}
