// Stand-in for the online backup service's answers to the backup agent's handlers: the machine's policy,
// the account's info, machine statistics, and the purge, removal, rename and deletion on the machine of its
// backed-up files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace OnlineApiServer
{
    public partial class OnlineApiServer
    {
        private static readonly string[] AgentActions = { "GetMachinePolicy", "GetUserInfo", "SendMachineStatistics", "Purge", "RemoveFiles", "Rename", "MarkDeleted" };

        private string AgentAction(XElement account, string name, XElement action, XElement fields)
        {
            if (name == "GetUserInfo")
                return Reply(Success, new XElement("UserInfo", new XElement("Email", (string)account.Attribute("Email")),
                    new XElement("Quota", (string)account.Attribute("Quota") ?? "0"), new XElement("UsedSpace", UsedSpace(account)),
                    new XElement("Machines", account.Elements("Machine").Select(m => new XElement("Machine", m.Attribute("GUID"), m.Attribute("Name"))))));
            string guid = (string)fields.Element("GUID") ?? "";
            XElement machine = account.Elements("Machine").FirstOrDefault(m => (string)m.Attribute("GUID") == guid);
            if (machine == null)
                return Reply(10, "Unknown machine " + guid);
            string folder = Path.Combine(_dataFolder, "machines", guid);
            switch (name)
            {
                case "GetMachinePolicy":
                    return Reply(Success, new XElement(machine.Element("Policy") ?? new XElement("Policy")));
                case "SendMachineStatistics":
                    XElement statistics = new XElement("Statistics", new XAttribute("Received", DateTime.UtcNow.ToString("o")),
                        fields.Elements().Where(e => !new[] { "Action", "Username", "Password", "GUID" }.Contains(e.Name.LocalName)));
                    Directory.CreateDirectory(folder);
                    statistics.Save(Path.Combine(folder, "statistics.xml"));
                    return Reply(Success, statistics);
                case "Purge":
                    // A Path holds the key of a deleted file's path (FileID, as in the listing: C/Docs/a.txt).
                    string deleted = Path.Combine(folder, "deleted");
                    Dictionary<string, string> byKey = Directory.Exists(deleted) ? Directory.GetFiles(deleted, "*", SearchOption.AllDirectories)
                        .ToDictionary(f => FileID(f.Substring(deleted.Length + 1).Replace('\\', '/')).ToString()) : new Dictionary<string, string>();
                    return FilesResult(action.Elements("Path").Select(p => p.Value.Trim()), key => byKey.ContainsKey(key) && Remove(byKey[key], deleted));
                case "RemoveFiles":
                    string files = Path.Combine(folder, "files");
                    return FilesResult(action.Elements("Path").Select(p => (string)p.Attribute("Path")), p => Remove(Path.Combine(files, StoredPath(p)), files));
                case "MarkDeleted":
                    // A file gone from the machine moves from files/ to deleted/ (a deleted copy held there goes to versions/).
                    string current = Path.Combine(folder, "files");
                    return FilesResult(action.Elements("Path").Select(p => (string)p.Attribute("Path")), p =>
                    {
                        string file = Path.Combine(current, StoredPath(p));
                        if (File.Exists(file))
                        {
                            Store(folder, "deleted", StoredPath(p), File.ReadAllBytes(file), File.GetLastWriteTimeUtc(file).ToFileTimeUtc().ToString());
                            Remove(file, current);
                        }
                        return !File.Exists(file);
                    });
                default:
                    // The versions of a renamed file move with it.
                    Dictionary<string, string> renames = action.Elements("Path").ToDictionary(p => (string)p.Attribute("OldName"), p => (string)p.Attribute("NewName"));
                    return FilesResult(renames.Keys, old =>
                    {
                        bool moved = Move(folder, "files", StoredPath(old), StoredPath(renames[old]));
                        if (moved)
                            Move(folder, "versions", StoredPath(old), StoredPath(renames[old]));
                        return moved;
                    });
            }
        }

        /// <summary>
        /// Runs the job on each path: &lt;Files&gt;&lt;File Path Done="true|false"/&gt;...&lt;/Files&gt;.
        /// </summary>
        private static string FilesResult(IEnumerable<string> paths, Func<string, bool> job)
        {
            return Reply(Success, new XElement("Files", paths.ToList().Select(p => new XElement("File", new XAttribute("Path", p), new XAttribute("Done", job(p))))));
        }

        /// <summary>
        /// A client path as the data folder stores it: C:\Docs\a.txt is C/Docs/a.txt, \\server\share\a.txt
        /// NETWORK/server/share/a.txt, and a path with no drive letter (/home/a.txt) C/home/a.txt.
        /// </summary>
        private static string StoredPath(string path)
        {
            if (path.StartsWith(@"\\"))
                return "NETWORK/" + path.Substring(2).Replace('\\', '/');
            if (path.Length > 1 && path[1] == ':')
                return path.Substring(0, 1).ToUpper() + "/" + path.Substring(2).Replace('\\', '/').TrimStart('/');
            return "C/" + path.TrimStart('/');
        }

        /// <summary>
        /// Deletes the file or folder, then the folders it leaves empty below root.
        /// </summary>
        private static bool Remove(string path, string root)
        {
            if (File.Exists(path))
                File.Delete(path);
            else if (Directory.Exists(path))
                Directory.Delete(path, true);
            else
                return false;
            Prune(Path.GetDirectoryName(path), root);
            return true;
        }

        private static void Prune(string dir, string root)
        {
            for (; dir.Length > root.Length && !Directory.EnumerateFileSystemEntries(dir).Any(); dir = Path.GetDirectoryName(dir))
                Directory.Delete(dir);
        }

        /// <summary>
        /// Moves area/from to area/to (a file or a folder) when from exists and to does not.
        /// </summary>
        private static bool Move(string folder, string area, string from, string to)
        {
            string source = Path.Combine(folder, area, from), target = Path.Combine(folder, area, to);
            if ((!File.Exists(source) && !Directory.Exists(source)) || File.Exists(target) || Directory.Exists(target))
                return false;
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            if (File.Exists(source))
                File.Move(source, target);
            else
                Directory.Move(source, target);
            Prune(Path.GetDirectoryName(source), Path.Combine(folder, area));
            return true;
        }
    }
}
