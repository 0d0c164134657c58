/*
 * Holds a snapshot of a restore job's progress in public fields and turns it into an XML string.
 * The constructor gives every field an idle, zero or empty starting value, so a fresh instance can
 * be serialized at once. BuildRestoreStatus reads each field once and writes it as a child element
 * under root/response, always in the same fixed order, and returns the whole document as text.
 */
using System.Xml;

namespace QuavaNix {
    public class RestoreProgress {
        /// <summary>
        /// Written as its underlying integer, not its name, so renumbering or reordering the enum
        /// changes what readers of the XML receive.
        /// </summary>
        public RestoreProgressState progressState;
        public string CurrentFile;
        /// <summary>
        /// No range is enforced here; whatever value is set, even below 0 or above 100, is written
        /// as is.
        /// </summary>
        public int ProgressPercentage;
        /// <summary>
        /// Written under the element name completed_count, as FinishedSize is under completed_size
        /// and Speed under download_speed.
        /// </summary>
        public ulong FinishedCount;
        public ulong TotalCount;
        public ulong FailedCount;
        public ulong FinishedSize;
        public ulong TotalSize;
        public ulong Speed;
        public string LogPath;

        /// <summary>
        /// Strings start empty rather than null, so BuildRestoreStatus writes empty text for them.
        /// </summary>
        public RestoreProgress() {
            progressState = RestoreProgressState.Idle;
            CurrentFile = "";
            ProgressPercentage = 0;
            FinishedCount = 0;
            TotalCount = 0;
            FailedCount = 0;
            FinishedSize = 0;
            TotalSize = 0;
            Speed = 0;
            LogPath = "";
        }

        public static string BuildRestoreStatus(RestoreProgress progress) {
            // Create the XmlDocument.
            XmlDocument doc = new XmlDocument();

            // Create the XML Declaration, and append it to XML document
            XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            // The document is still empty, so root is null and InsertBefore adds the declaration
            // as the first child; the root element appended next therefore follows it, as XML
            // requires.
            XmlElement root = doc.DocumentElement;
            doc.InsertBefore(dec, root);

            // Create root node
            XmlElement xrootele = doc.CreateElement(string.Empty, "root", string.Empty);
            doc.AppendChild(xrootele);

            XmlElement response = doc.CreateElement("response");
            xrootele.AppendChild(response);

            {
                XmlElement curFile = doc.CreateElement("progress_state");
                curFile.InnerText = ((int)progress.progressState).ToString();
                response.AppendChild(curFile);
            }

            {
                XmlElement curFile = doc.CreateElement("current_file");
                // InnerText escapes characters such as < and & in the path, so any file name still
                // yields well-formed XML.
                curFile.InnerText = progress.CurrentFile;
                response.AppendChild(curFile);
            }

            {
                XmlElement curFile = doc.CreateElement("progress_percentage");
                curFile.InnerText = progress.ProgressPercentage.ToString();
                response.AppendChild(curFile);
            }

            {
                XmlElement count = doc.CreateElement("completed_count");
                count.InnerText = progress.FinishedCount.ToString();
                response.AppendChild(count);
            }

            {
                XmlElement count = doc.CreateElement("total_count");
                count.InnerText = progress.TotalCount.ToString();
                response.AppendChild(count);
            }

            {
                XmlElement count = doc.CreateElement("failed_count");
                count.InnerText = progress.FailedCount.ToString();
                response.AppendChild(count);
            }

            {
                XmlElement count = doc.CreateElement("completed_size");
                count.InnerText = progress.FinishedSize.ToString();
                response.AppendChild(count);
            }

            {
                XmlElement count = doc.CreateElement("total_size");
                count.InnerText = progress.TotalSize.ToString();
                response.AppendChild(count);
            }

            {
                XmlElement spd = doc.CreateElement("download_speed");
                spd.InnerText = progress.Speed.ToString();
                response.AppendChild(spd);
            }

            {
                XmlElement logPath = doc.CreateElement("log_path");
                logPath.InnerText = progress.LogPath;
                response.AppendChild(logPath);
            }            

            doc.AppendChild(xrootele);            

            // InnerXml returns the declaration and the root element as one unindented string.
            return doc.InnerXml;
        }

    }
}
