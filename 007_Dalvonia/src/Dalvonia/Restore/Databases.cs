using System.Collections.Generic;

namespace Dalvonia.Restore
{
    public class Databases
    {
        public List<TimelineSelection> ListTimelineSelection;

        public class TimelineSelection
        {
        }
    }
}
