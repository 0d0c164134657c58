// Stand-in for Microsoft.Win32.TaskScheduler.TaskDefinition (the Windows Task Scheduler): a task's triggers,
// actions, principal and description, before and after it is registered.
using System.Collections.Generic;

namespace Microsoft.Win32.TaskScheduler
{
    public class TaskDefinition
    {
        public class TaskSettings { public TaskCompatibility Compatibility { get; set; } = TaskCompatibility.V2; }
        public class TaskRegistrationInfo { public string Description { get; set; } }
        public class TaskPrincipal
        {
            public TaskLogonType LogonType { get; set; } = TaskLogonType.InteractiveToken;
            public TaskRunLevel RunLevel { get; set; } = TaskRunLevel.LUA;
        }

        public TaskSettings Settings { get; } = new TaskSettings();
        public TaskRegistrationInfo RegistrationInfo { get; } = new TaskRegistrationInfo();
        public TaskPrincipal Principal { get; } = new TaskPrincipal();
        public List<Action> Actions { get; } = new List<Action>();
        public List<Trigger> Triggers { get; } = new List<Trigger>();
    }
}
