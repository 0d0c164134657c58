// Stand-in for Microsoft.Win32.TaskScheduler.TimeTrigger (the Windows Task Scheduler): fires once, at StartBoundary.
namespace Microsoft.Win32.TaskScheduler
{
    public class TimeTrigger : Trigger
    {
        public override TaskTriggerType TriggerType => TaskTriggerType.Time;
    }
}
