// Stand-in for Microsoft.Win32.TaskScheduler.DailyTrigger (the Windows Task Scheduler): every DaysInterval days.
using System;
using System.Xml;

namespace Microsoft.Win32.TaskScheduler
{
    public class DailyTrigger : Trigger
    {
        public short DaysInterval { get; set; } = 1;
        public override TaskTriggerType TriggerType => TaskTriggerType.Daily;

        protected override bool Fires(DateTime day) => (day - StartBoundary.Date).Days % DaysInterval == 0;

        internal override void Save(XmlElement element)
        {
            base.Save(element);
            element.SetAttribute("DaysInterval", DaysInterval.ToString());
        }

        internal override void Load(XmlElement element)
        {
            base.Load(element);
            DaysInterval = short.Parse(element.GetAttribute("DaysInterval"));
        }
    }
}
