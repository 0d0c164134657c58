// Stand-in for the online backup service's restore downloads: the download list of the chosen
// paths (ListFilesForDownload), a file's versions (ListVersionsForDownload), and each file's bytes
// (GET of its download URL), from a machine's files/, blocklevel/, deleted/, versions/ and
// coldstorage/ folders in the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace OnlineApiServer
{
    public partial class OnlineApiServer
    {
        private const string DownloadPath = "download/";

        private string Downloads(XElement account, Func<string, string> field)
        {
            string guid = field("GUID");
            if (!account.Elements("Machine").Any(m => (string)m.Attribute("GUID") == guid))
                return Reply(10, "Unknown machine " + guid);
            string path = field("Path").Trim('/');
            List<XElement> versions = Versions(guid, path).ToList();
            if (field("Action") == "ListVersionsForDownload")
                return Reply(Success, new XElement("Versions", versions));
            int version = int.Parse(field("Version"));
            if (version >= 0)
                return version < versions.Count ? ListWithJob(guid, field, false, new XElement("Files", new XElement(versions[version]) { Name = "File" })) : Reply(28, "No version " + version);
            // The first source holding a path wins; deleted files only when asked for.
            string[] sources = path == ColdStorageFolder || path.StartsWith(ColdStorageFolder + "/") ? new[] { "coldstorage" }
                : field("Deleted") == "True" ? new[] { "files", "blocklevel", "deleted" } : new[] { "files", "blocklevel" };
            SortedDictionary<string, XElement> files = new SortedDictionary<string, XElement>(StringComparer.Ordinal);
            foreach (string source in sources)
            {
                string stored = source == "coldstorage" ? path.Substring(Math.Min(path.Length, ColdStorageFolder.Length + 1)) : path;
                string root = Path.Combine(_dataFolder, "machines", guid, source, stored);
                IEnumerable<string> found = File.Exists(root) ? new[] { root } : Directory.Exists(root) ? Directory.GetFiles(root, "*", SearchOption.AllDirectories) : new string[0];
                foreach (string file in found)
                {
                    string below = file.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/');
                    if (source == "blocklevel" && Path.GetFileName(file) != "base")
                        continue;
                    string name = (path + (source == "blocklevel" ? below.Substring(0, below.Length - "/base".Length) : below)).TrimStart('/');
                    if (!files.ContainsKey(name))
                        files[name] = source == "blocklevel" ? BlockEntry(guid, name, Path.GetDirectoryName(file)) : Entry(guid, "File", name, new FileInfo(file), File.GetLastWriteTimeUtc(file));
                }
            }
            return ListWithJob(guid, field, sources[0] == "coldstorage", new XElement("Files", files.Values));
        }

        /// <summary>
        /// versions/&lt;path&gt;/&lt;yyyyMMddHHmmss&gt;, oldest first, numbered from 0.
        /// </summary>
        private IEnumerable<XElement> Versions(string guid, string path)
        {
            DirectoryInfo dir = new DirectoryInfo(Path.Combine(_dataFolder, "machines", guid, "versions", path));
            if (!dir.Exists)
                return new XElement[0];
            return dir.GetFiles().OrderBy(f => f.Name, StringComparer.Ordinal).Select((f, i) => Entry(guid, "Version", path, f,
                DateTime.ParseExact(f.Name, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal), new XAttribute("Number", i)));
        }

        private XElement Entry(string guid, string element, string path, FileInfo file, DateTime backupUtc, params object[] more)
        {
            return new XElement(element, new XAttribute("Path", path), new XAttribute("Size", file.Length),
                new XAttribute("M_Date", file.LastWriteTimeUtc.ToFileTimeUtc()), new XAttribute("B_Date", backupUtc.ToFileTimeUtc()),
                new XAttribute("URL", Url(guid, file.FullName)), more);
        }

        /// <summary>
        /// A block-level file: its base and xdelta delta; Size is the rebuilt size (the size file, else the base's).
        /// Without a delta yet, the base is the whole file.
        /// </summary>
        private XElement BlockEntry(string guid, string path, string dir)
        {
            FileInfo baseFile = new FileInfo(Path.Combine(dir, "base")), delta = new FileInfo(Path.Combine(dir, "delta"));
            // Before its first delta, the file is its base.
            if (!delta.Exists)
                return Entry(guid, "File", path, baseFile, baseFile.LastWriteTimeUtc);
            return new XElement("File", new XAttribute("Path", path), new XAttribute("Size", BlockSize(dir)),
                new XAttribute("M_Date", delta.LastWriteTimeUtc.ToFileTimeUtc()), new XAttribute("B_Date", delta.LastWriteTimeUtc.ToFileTimeUtc()),
                new XAttribute("BaseURL", Url(guid, baseFile.FullName)), new XAttribute("BaseSize", baseFile.Length),
                new XAttribute("DeltaURL", Url(guid, delta.FullName)), new XAttribute("DeltaSize", delta.Length));
        }

        private static long BlockSize(string dir)
        {
            string size = Path.Combine(dir, "size");
            return File.Exists(size) ? long.Parse(File.ReadAllText(size).Trim()) : new FileInfo(Path.Combine(dir, "base")).Length;
        }

        /// <summary>
        /// &lt;prefix&gt;download/&lt;GUID&gt;/&lt;folder&gt;/&lt;path&gt;: the file's place under machines/&lt;GUID&gt;/.
        /// </summary>
        private string Url(string guid, string fullName)
        {
            string below = fullName.Substring(Path.GetFullPath(Path.Combine(_dataFolder, "machines", guid)).Length + 1);
            return _prefix + DownloadPath + guid + "/" + string.Join("/", below.Split(Path.DirectorySeparatorChar).Select(Uri.EscapeDataString));
        }

        /// <summary>
        /// GET of a download URL: the file's bytes, or 404.
        /// </summary>
        private void ServeDownload(HttpListenerContext context)
        {
            string machines = Path.GetFullPath(Path.Combine(_dataFolder, "machines")) + Path.DirectorySeparatorChar;
            string below = context.Request.Url.AbsolutePath.Substring(new Uri(_prefix).AbsolutePath.Length);
            string file = below.StartsWith(DownloadPath) ? Path.GetFullPath(machines + Uri.UnescapeDataString(below.Substring(DownloadPath.Length))) : "";
            if (file.StartsWith(machines) && File.Exists(file))
            {
                using (FileStream stream = File.OpenRead(file))
                {
                    context.Response.ContentLength64 = stream.Length;
                    try
                    {
                        stream.CopyTo(context.Response.OutputStream);
                    }
                    catch (Exception)
                    {
                        // The client cut the transfer (restore aborted) or Stop closed the listener.
                        context.Response.Abort();
                        return;
                    }
                }
            }
            else
                context.Response.StatusCode = 404;
            context.Response.Close();
        }
    }
}
