// Stand-in for the online backup service's block-level and cold-storage uploads: UploadBlockLevel keeps a file's
// xdelta3 base, its latest delta and its size in blocklevel/<path>/; UploadFile with ColdStorage="1" keeps the
// file in coldstorage/<path>.
using System;
using System.IO;
using System.Xml.Linq;

namespace OnlineApiServer
{
    public partial class OnlineApiServer
    {
        /// <summary>
        /// &lt;File Path Size M_Date&gt;&lt;Base Hash&gt;Base64&lt;/Base&gt;&lt;Delta Hash&gt;Base64&lt;/Delta&gt;&lt;/File&gt;: Base only
        /// when the client made a new one; without it the stored base must exist (else 28).
        /// </summary>
        private string UploadBlockLevel(string machine, XElement upload)
        {
            string path = ((string)upload.Attribute("Path")).Trim('/');
            string dir = Path.Combine(machine, "blocklevel", path);
            byte[] baseBytes = Part(upload.Element("Base")), delta = Part(upload.Element("Delta"));
            if ((upload.Element("Base") != null && baseBytes == null) || delta == null)
                return Reply(ClientException, "A part does not match its hash");
            lock (_dataFolder)
            {
                if (baseBytes == null && !File.Exists(Path.Combine(dir, "base")))
                    return Reply(28, "No base is held for " + path);
                Directory.CreateDirectory(dir);
                if (baseBytes != null)
                    File.WriteAllBytes(Path.Combine(dir, "base"), baseBytes);
                File.WriteAllBytes(Path.Combine(dir, "delta"), delta);
                File.SetLastWriteTimeUtc(Path.Combine(dir, "delta"), DateTime.FromFileTimeUtc(long.Parse((string)upload.Attribute("M_Date"))));
                File.WriteAllText(Path.Combine(dir, "size"), long.Parse((string)upload.Attribute("Size")).ToString());
            }
            return Reply(Success, new XElement("File", new XAttribute("Path", path)));
        }

        /// <summary>
        /// A part's bytes, or null when it is missing or does not match its Hash.
        /// </summary>
        private static byte[] Part(XElement part)
        {
            byte[] content = part == null ? null : Convert.FromBase64String(part.Value);
            return content != null && Hash(content) == (string)part.Attribute("Hash") ? content : null;
        }

        private void StoreCold(string machine, string path, byte[] content, string modified)
        {
            string target = Path.Combine(machine, "coldstorage", path.Trim('/'));
            lock (_dataFolder)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.WriteAllBytes(target, content);
                File.SetLastWriteTimeUtc(target, DateTime.FromFileTimeUtc(long.Parse(modified)));
            }
        }
    }
}
