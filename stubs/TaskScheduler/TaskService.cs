// Stand-in for Microsoft.Win32.TaskScheduler.TaskService (the Windows Task Scheduler, a host this machine lacks):
// the tasks live in the folder "TaskScheduler" of the local application data; TaskSchedulerService starts them.
using System;
using System.IO;

namespace Microsoft.Win32.TaskScheduler
{
    public class TaskService : IDisposable
    {
        public static string TasksFolder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TaskScheduler");

        public TaskFolder RootFolder { get; } = new TaskFolder(TasksFolder);

        public TaskDefinition NewTask() => new TaskDefinition();

        /// <summary>
        /// The task of that name, or null; there are no sub-folders, so searchAllFolders changes nothing.
        /// </summary>
        public Task FindTask(string name, bool searchAllFolders = true) => RootFolder.GetTask(name);

        public Task GetTask(string taskPath) => RootFolder.GetTask(taskPath);

        public void Dispose()
        {
        }
    }
}
