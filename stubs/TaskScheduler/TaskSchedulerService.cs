// Stand-in for the Windows Task Scheduler service: every second it starts the actions of the tasks in
// TaskService.TasksFolder whose trigger has fired since they last ran. Run it as `mono Microsoft.Win32.TaskScheduler.exe`.
using System;
using System.Threading;

namespace Microsoft.Win32.TaskScheduler
{
    public static class TaskSchedulerService
    {
        public static void Main(string[] args)
        {
            Console.WriteLine("Task Scheduler stand-in: tasks in " + TaskService.TasksFolder);
            while (true)
            {
                using (TaskService ts = new TaskService())
                {
                    foreach (Task task in ts.RootFolder.GetTasks(null))
                    {
                        if (!task.IsDue(DateTime.Now))
                            continue;
                        Console.WriteLine(DateTime.Now.ToString("s") + " running " + task.Name);
                        try
                        {
                            task.Run();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(task.Name + " failed: " + ex.Message);
                        }
                    }
                }
                Thread.Sleep(1000);
            }
        }
    }
}
