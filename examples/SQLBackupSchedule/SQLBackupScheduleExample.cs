using System;
using System.Linq;
using Dalvonia;
using Dalvonia.Scheduler;
using Microsoft.Win32.TaskScheduler;
using SharedLib;

namespace SQLBackupSchedule
{
    /// <summary>
    /// Example: schedule &lt;JobID&gt; &lt;Complete|Diff|Trans&gt; &lt;minutes ahead&gt; | daily &lt;JobID&gt; &lt;type&gt; &lt;hour 1-12&gt; &lt;AM|PM&gt;
    /// | list | remove &lt;JobID&gt; &lt;type&gt; | removeall | cleanup &lt;JobID that stays&gt;...
    /// </summary>
    public static class SQLBackupScheduleExample
    {
        public static void Main(string[] args)
        {
            Settings settings = Settings.GetInstance();
            settings.LoadFeaturesXML();
            settings.UpdatePaths();
            SQLTaskScheduler scheduler = SQLTaskScheduler.StartSQLBackupInstance;
            switch (args[0])
            {
                case "schedule":
                    scheduler.CreateTrigger(TaskTriggerType.Time, DaysOfTheWeek.AllDays, 0, SharedClass.enumRunMonthlyOrder.First, DateTime.Now.AddMinutes(double.Parse(args[3])));
                    scheduler.SetSQLScheduler(scheduler.timeTrigger, Type(args[2]), args[1], true);
                    break;
                case "daily":
                    int minutes = scheduler.MinutesAfterMidnight(int.Parse(args[3]), 0, (SharedClass.enumAMPM)Enum.Parse(typeof(SharedClass.enumAMPM), args[4]));
                    scheduler.CreateTrigger(TaskTriggerType.Daily, DaysOfTheWeek.AllDays, minutes, SharedClass.enumRunMonthlyOrder.First, null);
                    scheduler.SetSQLScheduler(scheduler.dailyTrigger, Type(args[2]), args[1], true);
                    break;
                case "remove":
                    scheduler.vRemoveTask(Type(args[2]), args[1]);
                    break;
                case "removeall":
                    SQLTaskScheduler.RemoveAllSQLJobs();
                    break;
                case "cleanup":
                    SQLTaskScheduler.CleanupOrphanedScheduledTasks(args.Skip(1).ToList());
                    break;
            }
            foreach (string task in Policy.GetSQLBackupTasks())
                Console.WriteLine(task + "  next run " + scheduler.dtiGetSQLSchedulerNextRun(task) + "  last run " + scheduler.dtiGetSQLSchedulerLastRun(task));
        }

        static SharedClass.BackupType Type(string name)
        {
            return (SharedClass.BackupType)Enum.Parse(typeof(SharedClass.BackupType), name);
        }
    }
}
