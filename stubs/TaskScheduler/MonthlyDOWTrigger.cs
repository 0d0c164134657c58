// Stand-in for Microsoft.Win32.TaskScheduler.MonthlyDOWTrigger (the Windows Task Scheduler): on DaysOfWeek in the
// WeeksOfMonth of every month (the first week is days 1-7, the last week the month's last seven days).
using System;
using System.Xml;

namespace Microsoft.Win32.TaskScheduler
{
    public class MonthlyDOWTrigger : Trigger
    {
        public DaysOfTheWeek DaysOfWeek { get; set; } = DaysOfTheWeek.Sunday;
        public WhichWeek WeeksOfMonth { get; set; } = WhichWeek.FirstWeek;
        public override TaskTriggerType TriggerType => TaskTriggerType.MonthlyDOW;

        protected override bool Fires(DateTime day)
        {
            int week = (day.Day - 1) / 7;
            bool inWeek = (week < 4 && (WeeksOfMonth & (WhichWeek)(1 << week)) != 0)
                || ((WeeksOfMonth & WhichWeek.LastWeek) != 0 && day.AddDays(7).Month != day.Month);
            return inWeek && IsDayOf(DaysOfWeek, day);
        }

        internal override void Save(XmlElement element)
        {
            base.Save(element);
            element.SetAttribute("DaysOfWeek", ((int)DaysOfWeek).ToString());
            element.SetAttribute("WeeksOfMonth", ((int)WeeksOfMonth).ToString());
        }

        internal override void Load(XmlElement element)
        {
            base.Load(element);
            DaysOfWeek = (DaysOfTheWeek)int.Parse(element.GetAttribute("DaysOfWeek"));
            WeeksOfMonth = (WhichWeek)int.Parse(element.GetAttribute("WeeksOfMonth"));
        }
    }
}
