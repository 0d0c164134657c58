// Stand-in for Microsoft.Win32.TaskScheduler.LogonTrigger (the Windows Task Scheduler): Delay after UserId logs on.
// No one logs on to this stand-in, so it never fires.
using System;
using System.Xml;

namespace Microsoft.Win32.TaskScheduler
{
    public class LogonTrigger : Trigger
    {
        public TimeSpan Delay { get; set; }
        public string UserId { get; set; }
        public override TaskTriggerType TriggerType => TaskTriggerType.Logon;

        internal override void Save(XmlElement element)
        {
            base.Save(element);
            element.SetAttribute("Delay", Delay.ToString());
            element.SetAttribute("UserId", UserId ?? "");
        }

        internal override void Load(XmlElement element)
        {
            base.Load(element);
            Delay = TimeSpan.Parse(element.GetAttribute("Delay"));
            UserId = element.GetAttribute("UserId");
        }
    }
}
