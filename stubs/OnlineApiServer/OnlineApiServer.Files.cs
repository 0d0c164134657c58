// Stand-in for the online backup service's file listing (ListFiles): one folder of a machine's
// backed-up files, from the machine's files/, blocklevel/, deleted/ and coldstorage/ folders in the data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace OnlineApiServer
{
    public partial class OnlineApiServer
    {
        // Dalvonia.FileFlags.FlagsNumbers (the protocol).
        private const int FolderFlag = 1, DeletedFlag = 2, ColdStorageFlag = 4;
        private const string ColdStorageFolder = "Cold Storage";

        private string ListFiles(XElement account, Func<string, string> field)
        {
            string guid = field("GUID");
            if (!account.Elements("Machine").Any(m => (string)m.Attribute("GUID") == guid))
                return Reply(10, "Unknown machine " + guid);
            string machine = Path.Combine(_dataFolder, "machines", guid);
            string path = field("Path").Trim('/');
            bool cold = field("IsForColdStorage") == "True";
            // A cold-storage path starts with the "Cold Storage" folder that the root listing shows.
            if (cold)
                path = path.IndexOf('/') < 0 ? "" : path.Substring(path.IndexOf('/') + 1);
            string[] sources = cold ? new[] { "coldstorage" } : new[] { "files", "blocklevel", "deleted" };
            int[] flags = cold ? new[] { ColdStorageFlag } : new[] { 0, 0, DeletedFlag };
            SortedDictionary<string, XElement> entries = new SortedDictionary<string, XElement>(StringComparer.Ordinal);
            for (int i = 0; i < sources.Length; i++)
            {
                DirectoryInfo dir = new DirectoryInfo(Path.Combine(machine, sources[i], path));
                if (dir.Exists)
                    foreach (FileSystemInfo info in dir.GetFileSystemInfos().Where(f => !entries.ContainsKey(f.Name)))
                        entries[info.Name] = FileEntry(machine, path, info, info.Name, flags[i]);
            }
            DirectoryInfo coldRoot = new DirectoryInfo(Path.Combine(machine, "coldstorage"));
            if (!cold && path == "" && coldRoot.Exists && coldRoot.EnumerateFileSystemInfos().Any())
                entries[ColdStorageFolder] = FileEntry(machine, path, coldRoot, ColdStorageFolder, ColdStorageFlag);
            int index = int.Parse(field("Index")), limit = int.Parse(field("Limit"));
            return Reply(Success, new XElement("Files", new XAttribute("IsThereMore", entries.Count > (index + 1) * limit ? "true" : "false"),
                entries.Values.Skip(index * limit).Take(limit)));
        }

        private static XElement FileEntry(string machine, string path, FileSystemInfo info, string name, int flag)
        {
            // A block-level file is a folder holding its base and delta.
            if (info is DirectoryInfo && !File.Exists(Path.Combine(info.FullName, "base")))
                return new XElement("File", new XAttribute("Path", name), new XAttribute("Size", 0), new XAttribute("M_Date", 0), new XAttribute("Flag", flag | FolderFlag));
            string versions = Path.Combine(machine, "versions", path, name);
            FileInfo file = info as FileInfo ?? new FileInfo(Path.Combine(info.FullName, File.Exists(Path.Combine(info.FullName, "delta")) ? "delta" : "base"));
            return new XElement("File", new XAttribute("Path", name), new XAttribute("Size", info is FileInfo ? file.Length : BlockSize(info.FullName)),
                new XAttribute("M_Date", file.LastWriteTimeUtc.ToFileTimeUtc()), new XAttribute("Flag", flag),
                new XAttribute("Versions", 1 + (Directory.Exists(versions) ? Directory.GetFiles(versions).Length : 0)));
        }
    }
}
