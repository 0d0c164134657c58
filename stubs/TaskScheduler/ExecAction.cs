// Stand-in for Microsoft.Win32.TaskScheduler.ExecAction (the Windows Task Scheduler): starts a program with arguments.
using System.Diagnostics;
using System.IO;

namespace Microsoft.Win32.TaskScheduler
{
    public class ExecAction : Action
    {
        public string Path { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }

        public ExecAction(string path, string arguments, string workingDirectory)
        {
            Path = path;
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
        }

        public override void Run()
        {
            Process.Start(new ProcessStartInfo(Path, Arguments ?? "")
            {
                UseShellExecute = false,
                WorkingDirectory = WorkingDirectory ?? System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path))
            });
        }
    }
}
