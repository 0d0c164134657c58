using System;
using System.Data.SQLite;
using System.IO;
using System.Text;
using System.Threading;
using Dalvonia.Scheduler;
using Dalvonia.SQLBackupManager;
using Microsoft.Win32.TaskScheduler;
using SharedLib;
using Xunit;

namespace Dalvonia.Tests
{
    /// <summary>SQL Server backup jobs: their scheduled tasks, the pending queue and its runner.</summary>
    public class SQLBackupTests
    {
        public SQLBackupTests()
        {
            TestEnv.Start();
        }

        static string Argument(string jobId, int type)
        {
            return "-" + Convert.ToBase64String(Encoding.UTF8.GetBytes("-BackupSQL " + jobId + " -SQLType " + type));
        }

        [Fact]
        public void AScheduledJobIsListedWithItsNextRunAndItsArgumentAndRemovingItRemovesTheTask()
        {
            var scheduler = new SQLTaskScheduler();
            DateTime at = DateTime.Now.AddMinutes(1);
            at = at.AddTicks(-(at.Ticks % TimeSpan.TicksPerSecond));
            scheduler.CreateTrigger(TaskTriggerType.Time, DaysOfTheWeek.AllDays, 0, SharedClass.enumRunMonthlyOrder.First, at);
            scheduler.SetSQLScheduler(scheduler.timeTrigger, SharedClass.BackupType.Diff, "job-t1", true);
            const string name = "Dalvonia_job-t1_Diff";
            Assert.Contains(name, Policy.GetSQLBackupTasks());
            Assert.Equal(at, scheduler.dtiGetSQLSchedulerNextRun(name));
            using (var ts = new TaskService())
            {
                var action = (ExecAction)ts.GetTask(name).Definition.Actions[0];
                Assert.Equal(Settings.GetInstance()._DalvoniaPaths.DalvoniaLauncherPath, action.Path);
                Assert.Equal(Argument("job-t1", 1), action.Arguments);
            }
            scheduler.vRemoveTask(SharedClass.BackupType.Diff, "job-t1");
            using (var ts = new TaskService())
                Assert.Null(ts.FindTask(name, true));
            Assert.DoesNotContain(name, Policy.GetSQLBackupTasks());
        }

        [Fact]
        public void ATaskScheduledWithIsStartFalseStillStartsTheJob()
        {
            var scheduler = new SQLTaskScheduler();
            scheduler.CreateTrigger(TaskTriggerType.Time, DaysOfTheWeek.AllDays, 0, SharedClass.enumRunMonthlyOrder.First, DateTime.Now.AddHours(1));
            scheduler.SetSQLScheduler(scheduler.timeTrigger, SharedClass.BackupType.Complete, "job-t2", false);
            using (var ts = new TaskService())
                Assert.Equal(Argument("job-t2", 0), ((ExecAction)ts.GetTask("Dalvonia_job-t2_Complete").Definition.Actions[0]).Arguments);
            scheduler.vRemoveTask(SharedClass.BackupType.Complete, "job-t2");
        }

        [Fact]
        public void TwelveOClockCountsAsNoonOrMidnightInTheScheduledTime()
        {
            var scheduler = new SQLTaskScheduler();
            Assert.Equal(12 * 60 + 30, scheduler.MinutesAfterMidnight(12, 30, SharedClass.enumAMPM.PM));
            Assert.Equal(30, scheduler.MinutesAfterMidnight(12, 30, SharedClass.enumAMPM.AM));
            Assert.Equal(14 * 60, scheduler.MinutesAfterMidnight(2, 0, SharedClass.enumAMPM.PM));
        }

        [Fact]
        public void ThePendingJobsAreSentLatestFirstAndKeptWhenTheConnectionFails()
        {
            File.WriteAllText(Settings.GetInstance()._DalvoniaPaths.SQLJobSettingsPath, @"<SQLJobs>
  <Job ID='job-q1' Server='localhost' UserName='sa' Password='pw'><Database>Sales</Database></Job>
  <Job ID='job-q2' Server='localhost' UserName='sa' Password='pw'><Database>Stock</Database></Job>
  <Job ID='job-q3' Server='localhost' UserName='sa' Password='pw'><Database>Archive</Database></Job>
</SQLJobs>");
            Assert.False(SQLBackupManager.SQLBackupManager.bAddPendingJob("-not base64"));
            Assert.True(SQLBackupManager.SQLBackupManager.bAddPendingJob(Argument("job-q1", 0)));
            Thread.Sleep(1100);
            Assert.True(SQLBackupManager.SQLBackupManager.bAddPendingJob(Argument("job-q2", 2)));
            Thread.Sleep(1100);
            Assert.True(SQLBackupManager.SQLBackupManager.bAddPendingJob(Argument("job-q3", 1)));
            SQLPendingBackups.Instance().FlagRow("job-q3", 1, "Archive");
            SQLPendingBackups.Instance().RetrieveAllPendingJobs();

            string logPath = Path.Combine(Settings.DataFolder, "Logs", "Dalvonia.log");
            for (int i = 0; i < 120 && !File.ReadAllText(logPath).Contains("SQL backup of Sales failed"); i++)
                Thread.Sleep(500);
            string log = File.ReadAllText(logPath);
            Assert.Contains("malformed SQL backup argument -not base64", log);
            Assert.Contains("job job-q2 (Trans) on localhost: BACKUP LOG @Database TO DISK = @BackupFile; @Database = Stock", log);
            Assert.Contains("SQL backup of Stock failed; the job stays pending System.Data.SqlClient.SqlException", log);
            Assert.Contains("job job-q1 (Complete) on localhost: BACKUP DATABASE @Database TO DISK = @BackupFile; @Database = Sales", log);
            Assert.True(log.IndexOf("@Database = Stock") < log.IndexOf("@Database = Sales"));
            Assert.DoesNotContain("@Database = Archive", log);
            var count = new SQLiteCommand("SELECT COUNT(*) FROM Jobs WHERE Finished = 0 AND JobID IN ('job-q1', 'job-q2')", SQLPendingBackups.Instance().myConnection);
            Assert.Equal(2L, count.ExecuteScalar());
            SQLPendingBackups.Instance().RemoveRow("job-q1", 0, "Sales");
            SQLPendingBackups.Instance().RemoveRow("job-q2", 2, "Stock");
            Assert.Equal(0L, count.ExecuteScalar());
        }
    }
}
