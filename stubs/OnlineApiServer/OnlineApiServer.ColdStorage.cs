// Stand-in for the online backup service's cold-storage jobs: a cold-storage download list opens a job
// (machines/<GUID>/csjobs/<id>.xml), ListColdStorageJob tells which files of it are ready (every file that
// the data still holds, at once) and drops the confirmed ones, AbortColdStorageJob/Files cancel them.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace OnlineApiServer
{
    public partial class OnlineApiServer
    {
        private const int ServerCallPending = 29;

        /// <summary>
        /// A cold-storage list adds its files to the JobID sent (else to a new job) and names the job;
        /// another open job of the machine gives 29 unless ForceResetCSJobs cancels it.
        /// </summary>
        private string ListWithJob(string guid, Func<string, string> field, bool cold, XElement files)
        {
            if (!cold && field("IsForColdStorage") != "True")
                return Reply(Success, files);
            string jobs = Path.Combine(_dataFolder, "machines", guid, "csjobs"), job = Path.Combine(jobs, Path.GetFileName(field("JobID")) + ".xml");
            Directory.CreateDirectory(jobs);
            string[] others = Directory.GetFiles(jobs, "*.xml").Where(f => f != job).ToArray();
            if (field("JobID") == "" || !File.Exists(job))
            {
                if (others.Any() && field("ForceResetCSJobs") != "True")
                    return Reply(ServerCallPending, "A cold-storage job is pending");
                Array.ForEach(others, File.Delete);
                job = Path.Combine(jobs, Guid.NewGuid().ToString("N") + ".xml");
            }
            XElement items = File.Exists(job) ? XElement.Load(job) : new XElement("Job", new XAttribute("Next", 0));
            foreach (XElement file in files.Elements("File"))
            {
                items.Add(new XElement("Item", new XAttribute("ID", (int)items.Attribute("Next")), new XAttribute("FileID", FileID((string)file.Attribute("Path"))),
                    file.Attribute("Path"), file.Attribute("URL") ?? file.Attribute("BaseURL")));
                items.SetAttributeValue("Next", (int)items.Attribute("Next") + 1);
            }
            items.Save(job);
            files.SetAttributeValue("JobID", Path.GetFileNameWithoutExtension(job));
            return Reply(Success, files);
        }

        private string ColdStorageJob(XElement account, Func<string, string> field)
        {
            string guid = field("GUID");
            if (!account.Elements("Machine").Any(m => (string)m.Attribute("GUID") == guid))
                return Reply(10, "Unknown machine " + guid);
            string job = Path.Combine(_dataFolder, "machines", guid, "csjobs", Path.GetFileName(field("JobID")) + ".xml");
            if (!File.Exists(job))
                return Reply(28, "No cold-storage job " + field("JobID"));
            if (field("Action") == "AbortColdStorageJob")
            {
                File.Delete(job);
                return Reply(Success, "");
            }
            XElement items = XElement.Load(job);
            string[] drop = field(field("Action") == "AbortColdStorageFiles" ? "FileIDs" : "Confirmed").Split(',');
            items.Elements("Item").Where(i => drop.Contains((string)i.Attribute(field("Action") == "AbortColdStorageFiles" ? "FileID" : "ID"))).Remove();
            if (items.Elements("Item").Any())
                items.Save(job);
            else
                File.Delete(job);
            string machines = Path.GetFullPath(Path.Combine(_dataFolder, "machines")) + Path.DirectorySeparatorChar;
            return Reply(Success, field("Action") == "AbortColdStorageFiles" ? null : new XElement("Items", new XAttribute("UnknownFailed", 0), new XAttribute("IsThereMore", "False"),
                items.Elements("Item").Select(i => new XElement("Item", i.Attribute("ID"), i.Attribute("FileID"), i.Attribute("Path"),
                    new XAttribute("Ready", File.Exists(machines + Uri.UnescapeDataString(((string)i.Attribute("URL") ?? (string)i.Attribute("BaseURL")).Substring((_prefix + DownloadPath).Length))) ? 1 : 0)))));
        }

        /// <summary>
        /// The client's key of a file: the 64-bit FNV-1a hash of its UTF-8 path.
        /// </summary>
        private static ulong FileID(string path)
        {
            ulong hash = 14695981039346656037UL;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(path))
                hash = (hash ^ b) * 1099511628211UL;
            return hash;
        }
    }
}
