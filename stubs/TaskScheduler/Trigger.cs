// Stand-in for Microsoft.Win32.TaskScheduler.Trigger (the Windows Task Scheduler): when a task runs.
using System;
using System.Globalization;
using System.Xml;

namespace Microsoft.Win32.TaskScheduler
{
    public abstract class Trigger
    {
        public DateTime StartBoundary { get; set; } = DateTime.Now;
        public bool Enabled { get; set; } = true;
        public abstract TaskTriggerType TriggerType { get; }

        /// <summary>
        /// The first time this trigger fires strictly after the given time; MinValue when it never does.
        /// </summary>
        public DateTime NextRunAfter(DateTime after)
        {
            // No one logs on here, so a logon trigger never fires.
            if (!Enabled || TriggerType == TaskTriggerType.Logon)
                return DateTime.MinValue;
            if (TriggerType == TaskTriggerType.Time)
                return StartBoundary > after ? StartBoundary : DateTime.MinValue;
            // The recurring triggers fire at the start time of the day on the days that Fires accepts.
            DateTime day = (after > StartBoundary ? after : StartBoundary).Date;
            for (int i = 0; i <= 366 * 2; i++, day = day.AddDays(1))
            {
                DateTime run = day + StartBoundary.TimeOfDay;
                if (run > after && run >= StartBoundary && Fires(day))
                    return run;
            }
            return DateTime.MinValue;
        }

        protected virtual bool Fires(DateTime day) => true;

        protected static bool IsDayOf(DaysOfTheWeek days, DateTime day) => (days & (DaysOfTheWeek)(1 << (int)day.DayOfWeek)) != 0;

        internal virtual void Save(XmlElement element)
        {
            element.SetAttribute("Type", TriggerType.ToString());
            element.SetAttribute("Start", StartBoundary.ToString("o", CultureInfo.InvariantCulture));
            element.SetAttribute("Enabled", Enabled.ToString());
        }

        internal virtual void Load(XmlElement element)
        {
            StartBoundary = DateTime.Parse(element.GetAttribute("Start"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            Enabled = bool.Parse(element.GetAttribute("Enabled"));
        }

        internal static Trigger Create(XmlElement element)
        {
            Trigger trigger;
            switch ((TaskTriggerType)Enum.Parse(typeof(TaskTriggerType), element.GetAttribute("Type")))
            {
                case TaskTriggerType.Daily: trigger = new DailyTrigger(); break;
                case TaskTriggerType.Weekly: trigger = new WeeklyTrigger(); break;
                case TaskTriggerType.MonthlyDOW: trigger = new MonthlyDOWTrigger(); break;
                case TaskTriggerType.Logon: trigger = new LogonTrigger(); break;
                default: trigger = new TimeTrigger(); break;
            }
            trigger.Load(element);
            return trigger;
        }
    }
}
