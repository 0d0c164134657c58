// Stand-in for Microsoft.Win32.TaskScheduler.Action (the Windows Task Scheduler): what a task does when it runs.
namespace Microsoft.Win32.TaskScheduler
{
    public abstract class Action
    {
        public abstract void Run();
    }
}
