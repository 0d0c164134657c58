// Stand-in for Microsoft.Win32.TaskScheduler.WeeklyTrigger (the Windows Task Scheduler): every week on DaysOfWeek.
using System;
using System.Xml;

namespace Microsoft.Win32.TaskScheduler
{
    public class WeeklyTrigger : Trigger
    {
        public DaysOfTheWeek DaysOfWeek { get; set; } = DaysOfTheWeek.Sunday;
        public override TaskTriggerType TriggerType => TaskTriggerType.Weekly;

        protected override bool Fires(DateTime day) => IsDayOf(DaysOfWeek, day);

        internal override void Save(XmlElement element)
        {
            base.Save(element);
            element.SetAttribute("DaysOfWeek", ((int)DaysOfWeek).ToString());
        }

        internal override void Load(XmlElement element)
        {
            base.Load(element);
            DaysOfWeek = (DaysOfTheWeek)int.Parse(element.GetAttribute("DaysOfWeek"));
        }
    }
}
