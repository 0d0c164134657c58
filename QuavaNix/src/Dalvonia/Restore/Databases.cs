using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Dalvonia.Restore
{
    /// <summary>
    /// A backed-up database of an SQL machine (Name: machine/instance/database), its backup points,
    /// and the backups chosen to restore it (ListTimelineSelection, null until a point is chosen).
    /// </summary>
    [XmlRoot("Database")]
    public class Databases
    {
        [XmlAttribute]
        public string Name;
        [XmlAttribute]
        public string JobID;
        [XmlAttribute]
        public DateTime LastBackup;
        [XmlElement("TimelineSelection")]
        public List<TimelineSelection> Backups = new List<TimelineSelection>();
        [XmlIgnore]
        public List<TimelineSelection> ListTimelineSelection;

        /// <summary>
        /// One backup point: its type (Full, Differential, Log), time and path on the server.
        /// </summary>
        public class TimelineSelection
        {
            [XmlAttribute]
            public string Type;
            [XmlAttribute]
            public DateTime Time;
            [XmlAttribute]
            public string Path;
        }
    }
}
