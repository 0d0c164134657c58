// Stand-in for the online backup service's backup side: the de-duplication check (CheckDeDuplication), the
// uploads (UploadFile) and the last backup date (UpdateBackupDate), kept in a machine's files/, coldstorage/,
// blocklevel/, versions/, hashes/ and lastbackup in the data folder.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;

namespace OnlineApiServer
{
    public partial class OnlineApiServer
    {
        /// <summary>
        /// CheckDeDuplication and UploadFile (AccountEmail, AccountPassWord and GUID are children of the
        /// Action, checked by Answer).
        /// </summary>
        private string BackupAction(XElement account, XElement action)
        {
            string guid = (string)action.Element("GUID");
            if (!account.Elements("Machine").Any(m => (string)m.Attribute("GUID") == guid))
                return Reply(10, "Unknown machine " + guid);
            string machine = Path.Combine(_dataFolder, "machines", guid);
            if ((string)action.Attribute("Name") == "UploadFile")
            {
                XElement upload = action.Element("File");
                byte[] content = Convert.FromBase64String(upload.Value);
                if (Hash(content) != (string)upload.Attribute("Hash"))
                    return Reply(ClientException, "The content does not match its hash");
                if (upload.Attribute("BlockLevel") != null)
                    StoreBlockLevel(machine, (string)upload.Attribute("Path"), (string)upload.Attribute("BlockLevel"), content, (string)upload.Attribute("Size"), (string)upload.Attribute("M_Date"));
                else
                    Store(machine, Folder(upload), (string)upload.Attribute("Path"), content, (string)upload.Attribute("M_Date"));
                return Reply(Success, new XElement("File", new XAttribute("Path", (string)upload.Attribute("Path"))));
            }
            // A content the machine already holds (at this path, or under another one) needs no upload.
            return Reply(Success, new XElement("Files", action.Elements("File").Select(f =>
                new XElement("File", new XAttribute("Path", (string)f.Attribute("Path")), new XAttribute("Held", Held(machine, Folder(f), (string)f.Attribute("Path"), (string)f.Attribute("Hash")) ? "1" : "0")))));
        }

        /// <summary>
        /// A file with ColdStorage="1" goes to coldstorage/, any other to files/.
        /// </summary>
        private static string Folder(XElement file)
        {
            return (string)file.Attribute("ColdStorage") == "1" ? "coldstorage" : "files";
        }

        private bool Held(string machine, string folder, string path, string hash)
        {
            string target = Path.Combine(machine, folder, path.Trim('/'));
            if (File.Exists(target) && Hash(File.ReadAllBytes(target)) == hash)
                return true;
            string index = Path.Combine(machine, "hashes", hash);
            string source = File.Exists(index) ? Path.Combine(machine, File.ReadAllText(index)) : null;
            if (source == null || !File.Exists(source) || Hash(File.ReadAllBytes(source)) != hash)
                return false;
            Store(machine, folder, path, File.ReadAllBytes(source), null);
            return true;
        }

        /// <summary>
        /// A block-level file: its base (which drops the delta of the former base) or its xdelta3 delta against
        /// the base, in blocklevel/&lt;path&gt;/, with the file's size in size.
        /// </summary>
        private void StoreBlockLevel(string machine, string path, string part, byte[] content, string size, string modified)
        {
            lock (_dataFolder)
            {
                string folder = Directory.CreateDirectory(Path.Combine(machine, "blocklevel", path.Trim('/'))).FullName;
                if (part == "base")
                    File.Delete(Path.Combine(folder, "delta"));
                string target = Path.Combine(folder, part == "base" ? "base" : "delta");
                File.WriteAllBytes(target, content);
                File.WriteAllText(Path.Combine(folder, "size"), size);
                if (!string.IsNullOrEmpty(modified))
                    File.SetLastWriteTimeUtc(target, DateTime.FromFileTimeUtc(long.Parse(modified)));
            }
        }

        /// <summary>
        /// Writes &lt;folder&gt;/&lt;path&gt; (its time the client's M_Date, FILETIME UTC), moving the copy it replaces
        /// to versions/&lt;path&gt;/&lt;now, yyyyMMddHHmmss UTC&gt;; hashes/&lt;SHA-256&gt; names it for later checks.
        /// </summary>
        private void Store(string machine, string folder, string path, byte[] content, string modified)
        {
            path = path.Trim('/');
            lock (_dataFolder)
            {
                string target = Path.Combine(machine, folder, path);
                if (File.Exists(target))
                {
                    string versions = Directory.CreateDirectory(Path.Combine(machine, "versions", path)).FullName;
                    DateTime now = DateTime.UtcNow;
                    while (File.Exists(Path.Combine(versions, now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture))))
                        now = now.AddSeconds(1);
                    File.Move(target, Path.Combine(versions, now.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture)));
                }
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.WriteAllBytes(target, content);
                if (!string.IsNullOrEmpty(modified))
                    File.SetLastWriteTimeUtc(target, DateTime.FromFileTimeUtc(long.Parse(modified)));
                Directory.CreateDirectory(Path.Combine(machine, "hashes"));
                File.WriteAllText(Path.Combine(machine, "hashes", Hash(content)), folder + "/" + path);
            }
        }

        private static string Hash(byte[] content)
        {
            using (SHA256 sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(content)).Replace("-", "");
        }

        /// <summary>
        /// MetaFunction UpdateBackupDate: GUID, BackupDate (FILETIME UTC) is kept in the machine's lastbackup.
        /// </summary>
        private string UpdateBackupDate(XElement account, Func<string, string> field)
        {
            string guid = field("GUID");
            if (!account.Elements("Machine").Any(m => (string)m.Attribute("GUID") == guid))
                return Reply(10, "Unknown machine " + guid);
            string date = DateTime.FromFileTimeUtc(long.Parse(field("BackupDate"))).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(_dataFolder, "machines", guid)).FullName, "lastbackup"), date);
            return Reply(Success, new XElement("BackupDate", date));
        }
    }
}
