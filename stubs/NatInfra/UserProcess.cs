// Stand-in for NAT.INFRA.UserProcess (starting programs with session tokens, as the installer,
// as SYSTEM or as a user, through SessionsManager.exe), which is not rebuilt here. This machine
// has one session: every launch is a real Process.Start of the named program with its arguments,
// and the installer is active in that session when it is the user this process runs as.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using JalteTra;

namespace NAT.INFRA
{
    public static class UserProcess
    {
        public class ProcessStarter
        {
            private readonly string _exePath;
            private readonly string _args;
            private Logger _logger;

            public ProcessStarter(string exePath, string exeName, string args)
            {
                _exePath = exePath;
                _args = args;
            }

            public ProcessStarter(string exePath, string exeName, string args, string user, string domain, string sid)
                : this(exePath, exeName, args)
            {
            }

            public void SetLogger(Logger logger)
            {
                _logger = logger;
            }

            public bool RunWithTokenInSessionEx(int sessionId)
            {
                return Start();
            }

            public bool RunSystem()
            {
                return Start();
            }

            public bool RunInstaller(bool SystemName)
            {
                return Start();
            }

            public bool RunUser()
            {
                return Start();
            }

            private bool Start()
            {
                try
                {
                    ProcessStartInfo psi = new ProcessStartInfo(_exePath, _args ?? "")
                    {
                        UseShellExecute = false,
                        WorkingDirectory = Path.GetDirectoryName(_exePath)
                    };
                    Process proc = Process.Start(psi);
                    // CreateProcess returns with the program's image in place; Mono forks first and
                    // runs the program a moment later, so wait for it to show on its command line.
                    for (int i = 0; i < 50 && !proc.HasExited && !ReadCommandLine(proc).Contains(Path.GetFileName(_exePath)); i++)
                        Thread.Sleep(100);
                    Log("ProcessStarter stand-in: started " + _exePath + " " + _args + " as process " + proc.Id);
                    return true;
                }
                catch (Exception e)
                {
                    Log("ProcessStarter stand-in: could not start " + _exePath + ": " + e.Message);
                    return false;
                }
            }

            private static string ReadCommandLine(Process proc)
            {
                try { return File.ReadAllText("/proc/" + proc.Id + "/cmdline"); }
                catch (Exception) { return string.Empty; }
            }

            private void Log(string msg)
            {
                if (_logger != null)
                    _logger.LogToFile(msg);
            }

            public static bool IsUserStillActiveEx(string user, string domain, string sid, out int sessionId)
            {
                sessionId = Process.GetCurrentProcess().SessionId;
                return UserSession.IsThisMachinesUser(user);
            }

            public static bool IsUserStillActiveXP(string user, string domain, string sid, ref int sessionId)
            {
                return IsUserStillActiveEx(user, domain, sid, out sessionId);
            }
        }
    }
}
