/*
 * Builds Windows Task Scheduler triggers from a backup schedule and registers, queries and deletes
 * the scheduled tasks that start the launcher for a SQL backup job. CreateTrigger stores a trigger
 * in the property for its type. SetSQLScheduler takes a trigger, registers a task named
 * brand_JobID_BackupType and records the name with Policy. The removal methods find tasks by that
 * name or by patterns on it, and drop their Policy entries after deleting them. A one-minute
 * timer, started by vStartEndTimeChecker and stopped by vRemoveTask, raises
 * SQLBackupEndTimeFiredEvent once a three-minute end time has passed.
 */
using System;
using System.Xml.Serialization;
using Dalvonia.SQLBackupManager;
using Dalvonia.CommonTypes;
using System.Collections.Generic;
using SharedLib;
using Microsoft.Win32.TaskScheduler;
using Action = Microsoft.Win32.TaskScheduler.Action;
using System.Security.Principal;
using static Dalvonia.Scheduler.SQLTaskScheduler;
using Timer = System.Timers.Timer;
using System.Threading;
using System.Globalization;


namespace Dalvonia.Scheduler
{
    public class SQLTaskScheduler
    {
        public enum ScheduleType
        {
            StartSQLBackupSchedule
        }

        #region Members

        static SQLTaskScheduler _StartSQLBackupInstance;
        /// <summary>
        /// Created on first read and cached in _StartSQLBackupInstance for every later read.
        /// </summary>
        public static SQLTaskScheduler StartSQLBackupInstance
        {
            get
            {
                if (_StartSQLBackupInstance == null)
                {
                    _StartSQLBackupInstance = new SQLTaskScheduler();
                }
                return _StartSQLBackupInstance;
            }
        }

        /// <summary>
        /// Each trigger field starts null and is replaced only by its setter or by CreateTrigger
        /// for its own type, so a trigger built earlier stays until overwritten.
        /// </summary>
        DailyTrigger dTrigger = null;
        public DailyTrigger dailyTrigger
        {
            get { return dTrigger; }
            set { dTrigger = value; }
        }

        WeeklyTrigger wTrigger = null;
        public WeeklyTrigger weeklyTrigger
        {
            get { return wTrigger; }
            set { wTrigger = value; }
        }

        MonthlyDOWTrigger mTrigger = null;
        public MonthlyDOWTrigger monthlyTrigger
        {
            get { return mTrigger; }
            set { mTrigger = value; }
        }

        LogonTrigger lTrigger = null;
        public LogonTrigger logonTrigger
        {
            get { return lTrigger; }
            set { lTrigger = value; }
        }

        TimeTrigger tTrigger = null;
        public TimeTrigger timeTrigger
        {
            get { return tTrigger; }
            set { tTrigger = value; }
        }

        /// <summary>
        /// The timer and the end time it checks against are both set in vStartEndTimeChecker and
        /// read by oEndTimeChecker_Elapsed.
        /// </summary>
        Timer oEndTimeChecker;
        DateTime dtSQLBackupEndtime;

        #endregion


        public SQLTaskScheduler()
        {
        }

        /// <summary>
        /// Hours on the 12-hour clock (12 counts as 0): 2 PM with 30 minutes gives 720 + 120 + 30 =
        /// 870; 12 PM gives 720 + Minutes, 12 AM just the minutes.
        /// </summary>
        public int MinutesAfterMidnight(int Hours, int Minutes, SharedClass.enumAMPM AMPMStart)
        {
            int TotalMin = 0;

            if (AMPMStart == SharedClass.enumAMPM.PM)
                TotalMin = 12 * 60;
            // Hours % 12 * 60 groups as (Hours % 12) * 60, so an hour of 12 adds nothing, and
            // hours above 12 wrap, e.g. 13 counts as 1.
            TotalMin += Hours % 12 * 60 + Minutes;

            return TotalMin;
        }

      
        /// <summary>
        /// Turns the list into one flags value; days absent from the list stay unset, and the value
        /// comes back boxed as object.
        /// </summary>
        private object RetrieveSQLBackupDays(List<DaysOfTheWeek> SelectedDays)
        {
            DaysOfTheWeek dSelectedDays = DaysOfTheWeek.AllDays;
            // AllDays masked with its own complement yields the empty set, so the loop starts with
            // no day chosen and an empty list returns no days.
            dSelectedDays &= ~DaysOfTheWeek.AllDays;            

            // Only the seven single-day values are matched; a combined value such as AllDays in
            // the list adds nothing, and a repeated day changes nothing.
            foreach (var Day in SelectedDays)
            {
                if (Day == DaysOfTheWeek.Monday)
                    dSelectedDays = dSelectedDays | DaysOfTheWeek.Monday;
                if (Day == DaysOfTheWeek.Tuesday)
                    dSelectedDays = dSelectedDays | DaysOfTheWeek.Tuesday;
                if (Day == DaysOfTheWeek.Wednesday)
                    dSelectedDays = dSelectedDays | DaysOfTheWeek.Wednesday;
                if (Day == DaysOfTheWeek.Thursday)
                    dSelectedDays = dSelectedDays | DaysOfTheWeek.Thursday;
                if (Day == DaysOfTheWeek.Friday)
                    dSelectedDays = dSelectedDays | DaysOfTheWeek.Friday;
                if (Day == DaysOfTheWeek.Saturday)
                    dSelectedDays = dSelectedDays | DaysOfTheWeek.Saturday;
                if (Day == DaysOfTheWeek.Sunday)
                    dSelectedDays = dSelectedDays | DaysOfTheWeek.Sunday;
            }
            return dSelectedDays;
        }

        /// <summary>
        /// Builds one trigger and stores it in the property for its type, leaving the others
        /// unchanged. SQLBackupTime is taken as minutes after midnight, e.g. 870 gives a start of
        /// today at 14:30. Trigger types not handled in the switch build nothing.
        /// </summary>
        public void CreateTrigger(TaskTriggerType TriggerType, DaysOfTheWeek SelectedDays, int SQLBackupTime, SharedClass.enumRunMonthlyOrder MonthQuarter, DateTime? startingTime)
        {
            switch (TriggerType)
            {
                case TaskTriggerType.Daily:
                    {
                        dailyTrigger = new DailyTrigger();
                        dailyTrigger.StartBoundary = DateTime.Today.AddMinutes(SQLBackupTime);
                        // DaysInterval 1 repeats the task every day from the start boundary.
                        dailyTrigger.DaysInterval = 1;
                        dailyTrigger.Enabled = true;
                        break;
                    }
                case TaskTriggerType.Weekly:
                    {
                        weeklyTrigger = new WeeklyTrigger();
                        // SelectedDays may hold several flags, and the task runs on each of those
                        // days at the start time.
                        weeklyTrigger.DaysOfWeek = SelectedDays;
                        weeklyTrigger.StartBoundary = DateTime.Today.AddMinutes(SQLBackupTime);
                        weeklyTrigger.Enabled = true;
                        break;
                    }
                case TaskTriggerType.MonthlyDOW:
                    {
                        monthlyTrigger = new MonthlyDOWTrigger();
                        monthlyTrigger.DaysOfWeek = SelectedDays;
                        // First to Fourth map to the week of the same number; any other order
                        // value falls to the last week of the month.
                        switch (MonthQuarter)
                        {
                            case SharedClass.enumRunMonthlyOrder.First:
                                monthlyTrigger.WeeksOfMonth = WhichWeek.FirstWeek;
                                break;
                            case SharedClass.enumRunMonthlyOrder.Second:
                                monthlyTrigger.WeeksOfMonth = WhichWeek.SecondWeek;
                                break;
                            case SharedClass.enumRunMonthlyOrder.Third:
                                monthlyTrigger.WeeksOfMonth = WhichWeek.ThirdWeek;
                                break;
                            case SharedClass.enumRunMonthlyOrder.Fourth:
                                monthlyTrigger.WeeksOfMonth = WhichWeek.FourthWeek;
                                break;
                            default:
                                monthlyTrigger.WeeksOfMonth = WhichWeek.LastWeek;
                                break;
                        }
                        monthlyTrigger.StartBoundary = DateTime.Today.AddMinutes(SQLBackupTime);
                        monthlyTrigger.Enabled = true;
                        break;
                    }
                case TaskTriggerType.Logon:
                    {
                        logonTrigger = new LogonTrigger();
                        // Runs ten minutes after logon of the user whose identity the process has
                        // when the trigger is built.
                        logonTrigger.Delay = TimeSpan.FromMinutes(10);
                        logonTrigger.UserId = WindowsIdentity.GetCurrent().Name;
                        logonTrigger.Enabled = true;
                        break;
                    }
                case TaskTriggerType.Time:
                    {
                        timeTrigger = new TimeTrigger();
                        // startingTime must have a value here; .Value on a null startingTime
                        // throws InvalidOperationException.
                        timeTrigger.StartBoundary = startingTime.Value;
                        timeTrigger.Enabled = true;
                        break;
                    }
                default:
                    break;
            }
        }


        /// <summary>
        /// Registers or replaces the task for one job and backup type; any failure is logged and
        /// the method returns without rethrowing. Policy records the task name only after
        /// registration succeeds, since that call comes last inside the try.
        /// </summary>
        public void SetSQLScheduler(Trigger triggerType, SharedClass.BackupType backupType, string JOBID, bool isStart)
        {
            try
            {                
                using (TaskService ts = new TaskService())
                {
                    TaskDefinition td = ts.NewTask();
                    CoreStaticMembers.ologger.LogToFile("SetSQLScheduler TaskCompatibility:" + td.Settings.Compatibility.ToString(), JalteTra.LogActionStatus.Normal, JalteTra.LogActionType.Generic);
                    Settings settings = Settings.GetInstance();

                    // The brand name goes into the description here and into the task name below;
                    // vRemoveTask and the cleanup methods recompute it the same way.
                    string name = settings._brandingVars.IsBranded ? settings._brandingVars.ProductName : "Dalvonia";
                    name += " SQLBackup";
                    td.RegistrationInfo.Description = name;                   

                    string sDalvoniaLauncherPath = settings._DalvoniaPaths.DalvoniaLauncherPath;
                    int iBackupType = (int)backupType;


                    string argument = string.Format("-BackupSQL {0} -SQLType {1}", JOBID, iBackupType);
                    // The plain argument, e.g. "-BackupSQL J1 -SQLType 2" for job J1 and type 2,
                    // is UTF-8 encoded, Base64 encoded and prefixed with a dash, so the launcher
                    // receives one argument without spaces.
                    argument = "-" + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(argument));               

                    // Every task, whatever isStart, starts the launcher with this argument; the Task
                    // Scheduler rejects a task without an action.
                    td.Actions.Add(new ExecAction(sDalvoniaLauncherPath, argument, null));

                    // System backup and server mode run under a service account; otherwise the
                    // task uses the interactive user's token.
                    if (settings.IsSystemBackup() || settings.IsServerMode())
                    {
                        td.Principal.LogonType = TaskLogonType.ServiceAccount; // sys account
                    }
                    else
                    {
                        td.Principal.LogonType = TaskLogonType.InteractiveToken;
                    }

                    td.Triggers.Add(triggerType);

                    string backupName = settings._brandingVars.IsBranded ? settings._brandingVars.ProductName : "Dalvonia";

                    // backupType is appended by its enum name, so a job gets one task per backup
                    // type; vRemoveTask rebuilds exactly this form to find it.
                    string taskName = backupName + "_" + JOBID + "_" + backupType;
                    
                    if (settings.IsServerMode() || settings.IsSystemBackup())
                    {                        
                        // Highest run level is set only on Windows version 6 and later, and only
                        // for the service-account case.
                        if (System.Environment.OSVersion.Version.Major >= 6)// for vista and above                        
                            td.Principal.RunLevel = TaskRunLevel.Highest;// admin mode
                        // CreateOrUpdate replaces any existing task of the same name, so calling
                        // this again for a job changes its schedule in place.
                        ts.RootFolder.RegisterTaskDefinition(taskName, td, TaskCreation.CreateOrUpdate, "System", null, TaskLogonType.ServiceAccount);
                    }
                    else
                    {                       
                        ts.RootFolder.RegisterTaskDefinition(taskName, td, TaskCreation.CreateOrUpdate, null, null, TaskLogonType.InteractiveToken);
                    }

                    Policy.AddSQLBackupTask(taskName);
                }
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("Failed creating Backup schedule task", ex);
            }
        }

        /// <summary>
        /// The end time is three minutes from now; after that each one-minute tick raises the event.
        /// A timer of an earlier call is disposed first.
        /// </summary>
        public void vStartEndTimeChecker()
        {
            int endtimeminutes = 3;
            dtSQLBackupEndtime = DateTime.Now.AddMinutes(endtimeminutes);
            oEndTimeChecker?.Dispose();
            this.oEndTimeChecker = new Timer();
            // 60000 ms is one minute; the tick at about one minute is before the end time, so the
            // event first fires on about the third or fourth tick.
            oEndTimeChecker.Interval = 60000;
            oEndTimeChecker.Elapsed += new System.Timers.ElapsedEventHandler(oEndTimeChecker_Elapsed);            
            oEndTimeChecker.Enabled = true;
        }
        
        public delegate void SQLBackupEndTimeFired();
        public event SQLBackupEndTimeFired SQLBackupEndTimeFiredEvent;        
        /// <summary>
        /// System.Timers.Timer raises this on a thread-pool thread, and the handler sets that
        /// thread's culture to the invariant culture before checking.
        /// </summary>
        private void oEndTimeChecker_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo(string.Empty);
            // The event repeats on every later tick until vRemoveTask stops the timer or another
            // vStartEndTimeChecker call replaces it.
            if (DateTime.Now > dtSQLBackupEndtime)
            {
                SQLBackupEndTimeFiredEvent?.Invoke();               
            }
        }

        /// <summary>
        /// Stops the end-time timer first, then deletes the job's task of this backup type by the
        /// same name SetSQLScheduler built. The Policy entry is removed only if the lookup and
        /// delete raise no exception; an exception is logged instead.
        /// </summary>
        public void vRemoveTask(SharedClass.BackupType backupType, string JOBID)
        {
            string backupName = Settings.GetInstance()._brandingVars.IsBranded ? Settings.GetInstance()._brandingVars.ProductName : "Dalvonia";
            string taskName = backupName + "_" + JOBID + "_" + backupType;
            
            if(oEndTimeChecker != null)
            {
                oEndTimeChecker.Stop();
            }

            try
            {
                using (TaskService ts = new TaskService())
                {
                    // FindTask searches all folders, while the delete targets the root folder,
                    // where SetSQLScheduler registers tasks.
                    if (ts.FindTask(taskName, true) != null)
                    {
                        ts.RootFolder.DeleteTask(taskName, true);
                    }
                }

                Policy.RemoveSQLBackupTask(taskName);
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException(ex.Message, ex);
            }
        }

        /// <summary>
        /// A task that fails to be removed is logged and keeps its Policy entry; the loop goes on
        /// with the next one.
        /// </summary>
        public static void RemoveAllSQLJobs()
        {
            List<string> allTasks = Policy.GetSQLBackupTasks();
            // Every name comes from Policy, so tasks registered without a Policy entry are not
            // touched here.
            foreach (string task in allTasks)
            {
                try
                {
                    using (TaskService ts = new TaskService())
                    {
                        // A name that Policy still holds but that has no task left is just removed
                        // from Policy.
                        if (ts.FindTask(task, true) != null)
                        {
                            ts.RootFolder.DeleteTask(task, true);
                        }
                    }

                    Policy.RemoveSQLBackupTask(task);
                }
                catch (Exception ex)
                {
                    CoreStaticMembers.ologger.LogException(ex.Message, ex);
                    continue;
                }
            }
        }

        /// <summary>
        /// Removes orphaned SQL backup scheduled tasks that no longer have corresponding jobs in the database
        /// </summary>
        /// <param name="validJobIds">List of valid job IDs currently in the database</param>
        public static void CleanupOrphanedScheduledTasks(System.Collections.Generic.ICollection<string> validJobIds)
        {
            // A failure in setup or in listing tasks is logged and ends the cleanup; a failure on
            // one orphan only skips that orphan.
            try
            {
                // Validate input parameter
                if (validJobIds == null)
                {
                    CoreStaticMembers.ologger.LogToFile("Skipping orphaned task cleanup: validJobIds is null");
                    return;
                }

                // Validate Settings instance and ProductName are initialized
                Settings settings = Settings.GetInstance();
                if (settings == null || settings._brandingVars == null)
                {
                    CoreStaticMembers.ologger.LogToFile("Skipping orphaned task cleanup: Settings not initialized");
                    return;
                }
                string backupName = settings._brandingVars.IsBranded ? settings._brandingVars.ProductName : "Dalvonia";

                CoreStaticMembers.ologger.LogToFile("Starting cleanup of orphaned SQL backup scheduled tasks");
                
                using (TaskService ts = new TaskService())
                {
                    // Pattern to match SQL backup tasks: ProductName_[JobGUID]_[Complete|Diff|Trans]
                    // Example: MyBackup_a1b2c3d4-e5f6-7890-abcd-ef1234567890_Complete
                    // Pattern: ^{ProductName}_([a-fA-F0-9\-]+)_(Complete|Diff|Trans)$
                    System.Text.RegularExpressions.Regex taskPattern = new System.Text.RegularExpressions.Regex(
                        @"^" + System.Text.RegularExpressions.Regex.Escape(backupName) + @"_([a-fA-F0-9\-]+)_(Complete|Diff|Trans)$");
                    
                    // Names are collected first and deleted afterwards, so the task collection is
                    // not changed while it is enumerated.
                    var orphanedTasks = new System.Collections.Generic.List<string>();
                    
                    // Find all SQL backup tasks
                    var allTasks = ts.RootFolder.GetTasks(null); // Get all tasks in root folder
                    
                    foreach (var task in allTasks)
                    {
                        string taskName = task.Name;
                        System.Text.RegularExpressions.Match match = taskPattern.Match(taskName);
                        
                        if (match.Success)
                        {
                            // Group 1 holds only hex digits and hyphens, so a task whose job ID
                            // has other characters never matches and is never removed here.
                            string jobGuid = match.Groups[1].Value;
                            
                            // Check if this job exists in the database
                            if (!validJobIds.Contains(jobGuid))
                            {
                                orphanedTasks.Add(taskName);
                                CoreStaticMembers.ologger.LogToFile($"Found orphaned scheduled task: {taskName} (Job ID: {jobGuid} no longer exists)");
                            }
                        }
                    }
                    
                    // Delete orphaned tasks
                    foreach (string orphanedTask in orphanedTasks)
                    {
                        try
                        {
                            ts.RootFolder.DeleteTask(orphanedTask, true);
                            // Reached only when the delete succeeds, so a failed delete keeps its
                            // Policy entry.
                            Policy.RemoveSQLBackupTask(orphanedTask);
                            CoreStaticMembers.ologger.LogToFile($"Removed orphaned scheduled task: {orphanedTask}");
                        }
                        catch (Exception ex)
                        {
                            CoreStaticMembers.ologger.LogException($"Failed to delete orphaned scheduled task: {orphanedTask}", ex);
                        }
                    }
                    
                    if (orphanedTasks.Count > 0)
                    {
                        CoreStaticMembers.ologger.LogToFile($"Cleanup complete. Removed {orphanedTasks.Count} orphaned scheduled task(s)");
                    }
                    else
                    {
                        CoreStaticMembers.ologger.LogToFile("Cleanup complete. No orphaned scheduled tasks found");
                    }
                }
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("Failed to cleanup orphaned scheduled tasks", ex);
            }
        }

        /// <summary>
        /// Deletes every root-folder task whose name has JOBID between its first two underscores,
        /// whatever the backup type; errors are logged, not thrown.
        /// </summary>
        public void DeleteCompleteJob(string JOBID)
        {
            try
            {
                using (TaskService ts = new TaskService())
                {
                    // Escaping an underscore yields a plain underscore, so the pattern is
                    // _([^_]*)_, and GetTasks returns only names with at least two underscores.
                    System.Text.RegularExpressions.Regex Reg = new System.Text.RegularExpressions.Regex(System.Text.RegularExpressions.Regex.Escape("_") +
                                                        "([^_]*)" + System.Text.RegularExpressions.Regex.Escape("_"));
                    var tasks = ts.RootFolder.GetTasks(Reg);

                    string taskName;
                    foreach (var task in tasks)
                    {
                        //TaskName_JID_SQLType
                        taskName = task.Name;
                        // For "Dalvonia_J1_Complete" the first match is "_J1_" and group 1 is
                        // "J1"; the comparison with JOBID is exact and case-sensitive.
                        string TaskID = System.Text.RegularExpressions.Regex.Match(task.Name, Reg.ToString()).Groups[1].Value;
                        if (TaskID == JOBID)
                        {
                            ts.RootFolder.DeleteTask(task.Name, true);
                            Policy.RemoveSQLBackupTask(task.Name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException(ex.Message, ex);
            }
        }

        /// <summary>
        /// A failed lookup, or a null task whose property access then throws, is caught and returns
        /// the current time instead of throwing.
        /// </summary>
        public DateTime dtiGetSQLSchedulerNextRun(string sTaskName)
        {
            using (TaskService ts = new TaskService())
            {
                try
                {
                    Microsoft.Win32.TaskScheduler.Task task = ts.GetTask(sTaskName);

                    return task.NextRunTime;
                }
                catch
                    {
                    return DateTime.Now;
                    }
            }
        }

        public DateTime dtiGetSQLSchedulerLastRun(string sTaskName)
        {
            using (TaskService ts = new TaskService())
            {
                try
                {
                    Microsoft.Win32.TaskScheduler.Task task =
                    ts.GetTask(sTaskName);
                    // MinValue means the task has never run; it is reported as now, the same value
                    // returned for every failure.
                    if (task.LastRunTime == DateTime.MinValue)
                        return DateTime.Now;

                    return task.LastRunTime;
                }
                catch
                {
                    return DateTime.Now;
                }
            }
        }

        public static void RenameSQLIntelligentTasks()
        {
        }

        #region obsolete
        #pragma warning disable 0168, 414        
        /// <summary>
        /// Asks schtasks.exe to query the name, with double quotes removed so it stays one quoted
        /// argument, and reports whether the standard output contains the name.
        /// </summary>
        bool taskExists(string taskname)
        {
            System.Diagnostics.ProcessStartInfo si = new System.Diagnostics.ProcessStartInfo()
            {
                FileName = "schtasks.exe",
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                Arguments = "/query /TN \"" + (taskname ?? string.Empty).Replace("\"", string.Empty) + "\"",
                RedirectStandardOutput = true
            };
            // ReadToEnd blocks until the process closes its output.
            using (var p = System.Diagnostics.Process.Start(si))
            using (var sr = p.StandardOutput)
                return sr.ReadToEnd().Contains(taskname);
        }
        #pragma warning restore 0168, 414

        #endregion

    }
}
