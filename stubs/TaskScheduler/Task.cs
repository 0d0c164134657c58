// Stand-in for Microsoft.Win32.TaskScheduler.Task (the Windows Task Scheduler): a registered task, kept as one
// XML file in the scheduler's folder; its run times come from its triggers.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace Microsoft.Win32.TaskScheduler
{
    public class Task
    {
        public string Name { get; private set; }
        public TaskDefinition Definition { get; private set; }
        /// <summary>MinValue until the task has run.</summary>
        public DateTime LastRunTime { get; private set; } = DateTime.MinValue;
        DateTime _registered;
        string _file;

        /// <summary>The next time a trigger fires; MinValue when none will.</summary>
        public DateTime NextRunTime => NextRunAfter(DateTime.Now > LastRunTime ? DateTime.Now : LastRunTime);

        DateTime NextRunAfter(DateTime after)
        {
            DateTime[] runs = Definition.Triggers.Select(t => t.NextRunAfter(after)).Where(t => t != DateTime.MinValue).ToArray();
            return runs.Length == 0 ? DateTime.MinValue : runs.Min();
        }

        /// <summary>
        /// Due when a trigger has fired since the task last ran (or since it was registered).
        /// </summary>
        public bool IsDue(DateTime now)
        {
            DateTime next = NextRunAfter(LastRunTime == DateTime.MinValue ? _registered : LastRunTime);
            return next != DateTime.MinValue && next <= now;
        }

        /// <summary>
        /// Starts every action and records the run.
        /// </summary>
        public void Run()
        {
            LastRunTime = DateTime.Now;
            Save();
            foreach (Action action in Definition.Actions)
                action.Run();
        }

        internal static Task Create(string file, string name, TaskDefinition definition)
        {
            Task task = new Task { _file = file, Name = name, Definition = definition, _registered = DateTime.Now };
            task.Save();
            return task;
        }

        void Save()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = (XmlElement)doc.AppendChild(doc.CreateElement("Task"));
            root.SetAttribute("Name", Name);
            root.SetAttribute("Registered", _registered.ToString("o", CultureInfo.InvariantCulture));
            root.SetAttribute("LastRun", LastRunTime.ToString("o", CultureInfo.InvariantCulture));
            root.SetAttribute("Description", Definition.RegistrationInfo.Description ?? "");
            root.SetAttribute("Compatibility", Definition.Settings.Compatibility.ToString());
            root.SetAttribute("LogonType", Definition.Principal.LogonType.ToString());
            root.SetAttribute("RunLevel", Definition.Principal.RunLevel.ToString());
            foreach (Trigger trigger in Definition.Triggers)
                trigger.Save((XmlElement)root.AppendChild(doc.CreateElement("Trigger")));
            foreach (ExecAction action in Definition.Actions.OfType<ExecAction>())
            {
                XmlElement exec = (XmlElement)root.AppendChild(doc.CreateElement("Exec"));
                exec.SetAttribute("Path", action.Path ?? "");
                exec.SetAttribute("Arguments", action.Arguments ?? "");
                if (action.WorkingDirectory != null)
                    exec.SetAttribute("WorkingDirectory", action.WorkingDirectory);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            string temp = _file + ".tmp";
            doc.Save(temp);
            if (File.Exists(_file))
                File.Delete(_file);
            File.Move(temp, _file);
        }

        internal static Task Load(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            XmlElement root = doc.DocumentElement;
            TaskDefinition definition = new TaskDefinition();
            definition.RegistrationInfo.Description = root.GetAttribute("Description");
            definition.Settings.Compatibility = (TaskCompatibility)Enum.Parse(typeof(TaskCompatibility), root.GetAttribute("Compatibility"));
            definition.Principal.LogonType = (TaskLogonType)Enum.Parse(typeof(TaskLogonType), root.GetAttribute("LogonType"));
            definition.Principal.RunLevel = (TaskRunLevel)Enum.Parse(typeof(TaskRunLevel), root.GetAttribute("RunLevel"));
            foreach (XmlElement trigger in root.SelectNodes("Trigger"))
                definition.Triggers.Add(Trigger.Create(trigger));
            foreach (XmlElement exec in root.SelectNodes("Exec"))
                definition.Actions.Add(new ExecAction(exec.GetAttribute("Path"), exec.GetAttribute("Arguments"),
                    exec.HasAttribute("WorkingDirectory") ? exec.GetAttribute("WorkingDirectory") : null));
            return new Task
            {
                _file = file,
                Name = root.GetAttribute("Name"),
                Definition = definition,
                _registered = DateTime.Parse(root.GetAttribute("Registered"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind),
                LastRunTime = DateTime.Parse(root.GetAttribute("LastRun"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind)
            };
        }
    }
}
