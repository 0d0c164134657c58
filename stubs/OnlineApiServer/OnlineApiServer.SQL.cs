// Stand-in for the online backup service's SQL Server restore answers: a machine's backed-up
// databases (ListDatabases), the backups that restore one database to a chosen time
// (ListBackupTypes) and the download list of one backup (ListDBForDownload), from the machine's
// sql/<JobID>/<Instance>/<Database>/<yyyyMMddHHmmss>_<Full|Differential|Log>.bak files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace OnlineApiServer
{
    public partial class OnlineApiServer
    {
        private string Sql(XElement account, Func<string, string> field)
        {
            string guid = field("GUID");
            XElement machine = account.Elements("Machine").FirstOrDefault(m => (string)m.Attribute("GUID") == guid);
            if (machine == null)
                return Reply(10, "Unknown machine " + guid);
            string root = Path.Combine(_dataFolder, "machines", guid, "sql");
            if (field("Action") == "ListDBForDownload")
            {
                string file = Path.Combine(root, field("Path"));
                if (!File.Exists(file) || !Path.GetFullPath(file).StartsWith(Path.GetFullPath(root) + Path.DirectorySeparatorChar))
                    return Reply(28, "No backup " + field("Path"));
                return Reply(Success, new XElement("Files", Entry(guid, "File", field("Path"), new FileInfo(file), Backup(root, file).Time)));
            }
            List<SqlBackup> backups = Directory.Exists(root) ? Directory.GetFiles(root, "*.bak", SearchOption.AllDirectories).Select(f => Backup(root, f)).OrderBy(b => b.Time).ToList() : new List<SqlBackup>();
            if (field("Action") == "ListDatabases")
                return Reply(Success, new XElement("Databases", backups.GroupBy(b => b.JobID + "/" + b.Instance + "/" + b.Database).Select(g => new XElement("Database",
                    new XAttribute("JobID", g.First().JobID), new XAttribute("Name", (string)machine.Attribute("Name") + "/" + g.First().Instance + "/" + g.First().Database),
                    new XAttribute("LastBackup", g.Last().Time), g.Select(b => b.Element())))));
            // The last full backup up to the chosen time, the last differential after it, then the logs after those.
            DateTime selected = DateTime.FromFileTimeUtc(long.Parse(field("SelectedTime")));
            List<SqlBackup> chain = new List<SqlBackup>();
            foreach (SqlBackup backup in backups.Where(b => b.JobID == field("JobID") && (string)machine.Attribute("Name") + "/" + b.Instance + "/" + b.Database == field("DatabaseName") && b.Time <= selected))
            {
                if (backup.Type == "Full")
                    chain.Clear();
                else if (backup.Type == "Differential")
                    chain.RemoveAll(b => b.Type != "Full");
                if (chain.Count > 0 || backup.Type == "Full")
                    chain.Add(backup);
            }
            return Reply(Success, chain.Select(b => b.Element()));
        }

        private static SqlBackup Backup(string root, string file)
        {
            string[] parts = file.Substring(root.Length + 1).Split(Path.DirectorySeparatorChar);
            string[] name = Path.GetFileNameWithoutExtension(file).Split('_');
            return new SqlBackup
            {
                JobID = parts[0], Instance = parts[1], Database = parts[2], Path = string.Join("/", parts), Type = name[1],
                Time = DateTime.ParseExact(name[0], "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal)
            };
        }

        private class SqlBackup
        {
            public string JobID, Instance, Database, Path, Type;
            public DateTime Time;

            /// <summary>
            /// A backup point as the client reads it (Dalvonia.Restore.Databases.TimelineSelection).
            /// </summary>
            public XElement Element()
            {
                return new XElement("TimelineSelection", new XAttribute("Type", Type), new XAttribute("Time", Time), new XAttribute("Path", Path));
            }
        }
    }
}
