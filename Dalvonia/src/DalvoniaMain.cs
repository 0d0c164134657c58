using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Dalvonia.CommonTypes;

namespace Dalvonia
{
    /// <summary>
    /// The backup agent: runs the backup manager until told to stop. -DelayServer (the service's
    /// launch) waits the configured start delay first. -ShutdownSrv (the service's stop) asks the
    /// running agent to end by a stop file in the data folder, waits for it to exit, and exits.
    /// Any other argument is the SQL backup task's; one that does not decode is logged and the agent starts.
    /// </summary>
    public static class DalvoniaMain
    {
        private static string StopFilePath
        {
            get { return Path.Combine(Settings.DataFolder, "Dalvonia.stop"); }
        }

        private static string PidFilePath
        {
            get { return Path.Combine(Settings.DataFolder, "Dalvonia.pid"); }
        }

        [STAThread]
        public static int Main(string[] args)
        {
            Settings settings = Settings.GetInstance();
            settings.LoadFeaturesXML();
            settings.UpdatePaths();
            settings.LoadState();
            if (args.Contains("-ShutdownSrv"))
                return ShutdownRunningAgent();
            File.Delete(StopFilePath);
            File.WriteAllText(PidFilePath, Process.GetCurrentProcess().Id.ToString());
            CoreStaticMembers.ologger.LogToFile("Dalvonia started: " + string.Join(" ", args));
            try
            {
                // The SQL backup task's argument ("-" + base64) queues its job; the pending jobs run, the latest first.
                foreach (string arg in args.Where(a => a != "-DelayServer"))
                    SQLBackupManager.SQLBackupManager.bAddPendingJob(arg);
                SQLBackupManager.SQLPendingBackups.Instance().RetrieveAllPendingJobs();
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("Failed taking up the pending SQL backups", ex);
            }
            DateTime startAt = DateTime.Now.AddMinutes(args.Contains("-DelayServer") ? settings._Configurations.DelayStartMinutes : 0);
            while (DateTime.Now < startAt && !File.Exists(StopFilePath))
                Thread.Sleep(500);
            if (!File.Exists(StopFilePath))
            {
                BackupManager.BackupManager manager = new BackupManager.BackupManager();
                manager.Start();
                while (!manager.bBackupManagerCompleted)
                {
                    if (File.Exists(StopFilePath))
                        manager.Abort();
                    Thread.Sleep(500);
                }
            }
            File.Delete(PidFilePath);
            File.Delete(StopFilePath);
            CoreStaticMembers.ologger.LogToFile("Dalvonia ended");
            return 0;
        }

        private static int ShutdownRunningAgent()
        {
            try
            {
                Process.GetProcessById(int.Parse(File.ReadAllText(PidFilePath)));
            }
            catch (Exception)
            {
                CoreStaticMembers.ologger.LogToFile("-ShutdownSrv: no agent is running");
                return 0;
            }
            File.WriteAllText(StopFilePath, "");
            // The agent removes its pid file as it exits (Mono cannot wait for a process it did not start).
            DateTime deadline = DateTime.Now.AddMinutes(2);
            while (File.Exists(PidFilePath) && DateTime.Now < deadline)
                Thread.Sleep(200);
            bool bEnded = !File.Exists(PidFilePath);
            CoreStaticMembers.ologger.LogToFile("-ShutdownSrv: the agent " + (bEnded ? "ended" : "did not end in time"));
            return bEnded ? 0 : 1;
        }
    }
}
