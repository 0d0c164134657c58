using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Dalvonia.CommonTypes;
using DalvoniaSharedLib;

namespace Dalvonia
{
    /// <summary>
    /// The CheckDeDuplication action: the backup pass queues each file to send as a file
    /// &lt;DeDupItem Path="local path" [ColdStorage="1"] [BlockLevel="base|delta" Upload="the base or delta" Size]/&gt;
    /// (*.xml) in the folder the action names. The manager names the
    /// queued files and their SHA-256 to the server, which answers which contents it already holds
    /// (and files those itself); the rest are uploaded (UploadFile), one call each. Results are raised as
    /// FilesDeDuplicationCheck (held by the server), UploadMultiFilesComplete (uploaded) and, when the
    /// queue has been gone through, CheckDeDupQueCompleteEvent. The account and machine are this machine's.
    /// </summary>
    public partial class DalvoniaManager
    {
        public event SharedEvents.DeDuplicationCheckDelegate FilesDeDuplicationCheck;
        public event SharedEvents.CheckDeDpQueComplete CheckDeDupQueCompleteEvent;
        public event SharedEvents.MultiFilesCompleteDelegate UploadMultiFilesComplete;
        public event SharedEvents.WebDeletedFilesComplete WebDeletedFilesCompleteEvent;
        public event SharedEvents.UserFlagsUpdate UserFlagsUpdateEvent;
        public event SharedEvents.RemoveItemDelegate RemoveItemEvent;

        private void vCheckDeDuplication(XmlDocument xDocAction)
        {
            XmlElement xAction = (XmlElement)xDocAction.SelectSingleNode("OnlineApi/Action");
            MachineInfo oMachineInfo = new MachineInfo();
            oMachineInfo.bloadMachineInfoFromDisk();
            Dictionary<string, string> hashes = new Dictionary<string, string>();
            Dictionary<string, XmlElement> queued = new Dictionary<string, XmlElement>();
            string[] queue = Directory.GetFiles(xAction.SelectSingleNode("DeDupTempDirDirectory").InnerText, "*.xml");
            foreach (string sItem in queue)
            {
                XmlDocument xItem = new XmlDocument();
                xItem.Load(sItem);
                string sPath = xItem.DocumentElement.GetAttribute("Path");
                try
                {
                    using (SHA256 sha = SHA256.Create())
                    using (FileStream stream = File.OpenRead(sUploadPath(xItem.DocumentElement)))
                        hashes[sPath] = BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "");
                    queued[sPath] = xItem.DocumentElement;
                }
                catch (Exception ex)
                {
                    CoreStaticMembers.ologger.LogException("DalvoniaManager --- cannot read " + sPath, ex);
                }
            }
            if (hashes.Count > 0)
            {
                vAddAccount(xAction, oMachineInfo);
                // A block-level base or delta is always sent.
                foreach (KeyValuePair<string, string> file in hashes)
                    if (!queued[file.Key].HasAttribute("BlockLevel"))
                        xAddFile(xAction, file.Key, file.Value, queued[file.Key]);
                HashSet<string> heldByServer = new HashSet<string>();
                if (xAction.SelectSingleNode("File") != null)
                {
                    XmlNode xReply = xSend(xDocAction);
                    if (xReply == null)
                        return;
                    foreach (XmlElement xFile in xReply.SelectNodes("Files/File[@Held='1']"))
                        heldByServer.Add(xFile.GetAttribute("Path"));
                }
                List<string> held = new List<string>(), heldHashes = new List<string>(), heldRemote = new List<string>();
                List<UploadedFileInfo> uploaded = new List<UploadedFileInfo>();
                List<DalvoniaErrorCodes> codes = new List<DalvoniaErrorCodes>();
                foreach (KeyValuePair<string, string> file in hashes)
                {
                    if (heldByServer.Contains(sGetRemotePath(file.Key)) && !queued[file.Key].HasAttribute("BlockLevel"))
                    {
                        held.Add(file.Key);
                        heldHashes.Add(file.Value);
                        heldRemote.Add(sGetRemotePath(file.Key));
                        continue;
                    }
                    uploaded.Add(new UploadedFileInfo { sFileName = Convert.ToBase64String(Encoding.UTF8.GetBytes(file.Key)) });
                    codes.Add(eUploadFile(oMachineInfo, file.Key, file.Value, queued[file.Key]));
                }
                if (held.Count > 0)
                    FilesDeDuplicationCheck?.Invoke(held.ToArray(), held.ConvertAll(f => DalvoniaErrorCodes.Success).ToArray(), heldHashes.ToArray(), heldRemote.ToArray());
                if (uploaded.Count > 0)
                    UploadMultiFilesComplete?.Invoke(uploaded.ToArray(), codes.ToArray());
            }
            foreach (string sItem in queue)
                File.Delete(sItem);
            CheckDeDupQueCompleteEvent?.Invoke();
        }

        /// <summary>
        /// The MarkDeleted action: the files the backup pass no longer found (Path elements), in one call with
        /// this machine's account; each the server now holds as deleted is raised as RemoveItemEvent.
        /// </summary>
        private void vMarkDeleted(XmlDocument xDocAction)
        {
            XmlElement xAction = (XmlElement)xDocAction.SelectSingleNode("OnlineApi/Action");
            if (xAction.SelectSingleNode("Path") == null)
                return;
            MachineInfo oMachineInfo = new MachineInfo();
            oMachineInfo.bloadMachineInfoFromDisk();
            vAddAccount(xAction, oMachineInfo);
            XmlNode xMessage = xSend(xDocAction);
            if (xMessage != null)
                foreach (KeyValuePair<string, bool> file in dicFilesStates(xMessage, new Dictionary<string, bool>()))
                    if (file.Value)
                        RemoveItemEvent?.Invoke(file.Key, oMachineInfo.MachineGUID);
        }

        /// <summary>
        /// The bytes to send for a queued file: the file, or the block-level base or delta it names (Upload).
        /// </summary>
        private static string sUploadPath(XmlElement xQueued)
        {
            return xQueued.HasAttribute("Upload") ? xQueued.GetAttribute("Upload") : xQueued.GetAttribute("Path");
        }

        private DalvoniaErrorCodes eUploadFile(MachineInfo oMachineInfo, string sPath, string sHash, XmlElement xQueued)
        {
            XmlDocument xdoc = new XmlDocument();
            XmlElement xAction = (XmlElement)xdoc.AppendChild(xdoc.CreateElement("OnlineApi")).AppendChild(xdoc.CreateElement("Action"));
            xAction.SetAttribute("Name", "UploadFile");
            vAddAccount(xAction, oMachineInfo);
            try
            {
                XmlElement xFile = xAddFile(xAction, sPath, sHash, xQueued);
                xFile.SetAttribute("M_Date", File.GetLastWriteTimeUtc(sPath).ToFileTimeUtc().ToString());
                xFile.InnerText = Convert.ToBase64String(File.ReadAllBytes(sUploadPath(xQueued)));
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("DalvoniaManager --- cannot upload " + sPath, ex);
                return DalvoniaErrorCodes.ClientException;
            }
            return xSend(xdoc) == null ? DalvoniaErrorCodes.ClientException : DalvoniaErrorCodes.Success;
        }

        private static void vAddAccount(XmlElement xAction, MachineInfo oMachineInfo)
        {
            xAction.AppendChild(xAction.OwnerDocument.CreateElement("AccountEmail")).InnerText = oMachineInfo.AccountEmail;
            xAction.AppendChild(xAction.OwnerDocument.CreateElement("AccountPassWord")).InnerText = oMachineInfo.AccountPassWord;
            xAction.AppendChild(xAction.OwnerDocument.CreateElement("GUID")).InnerText = oMachineInfo.MachineGUID;
        }

        /// <summary>
        /// Names the file to the server, with how the pass stores it: ColdStorage="1", BlockLevel="base|delta"
        /// and the file's Size.
        /// </summary>
        private static XmlElement xAddFile(XmlElement xAction, string sPath, string sHash, XmlElement xQueued)
        {
            XmlElement xFile = (XmlElement)xAction.AppendChild(xAction.OwnerDocument.CreateElement("File"));
            xFile.SetAttribute("Path", sGetRemotePath(sPath));
            xFile.SetAttribute("Hash", sHash);
            foreach (string sName in new[] { "ColdStorage", "BlockLevel", "Size" })
                if (xQueued.HasAttribute(sName))
                    xFile.SetAttribute(sName, xQueued.GetAttribute(sName));
            return xFile;
        }

        /// <summary>
        /// Sends the action; returns the reply's Message, or null after raising ErrorOccurred.
        /// </summary>
        private XmlNode xSend(XmlDocument xDocAction)
        {
            string sResponse = sPost(xDocAction);
            if (sResponse == null)
                return null;
            XmlDocument xReply = new XmlDocument();
            xReply.LoadXml(sResponse);
            DalvoniaErrorCodes code = (DalvoniaErrorCodes)Convert.ToInt32(xReply.SelectSingleNode("OnlineApi/Response/ErrorCode").InnerText);
            XmlNode xMessage = xReply.SelectSingleNode("OnlineApi/Response/Message");
            if (code == DalvoniaErrorCodes.Success)
                return xMessage;
            ErrorOccurred?.Invoke(code, xMessage.InnerText);
            return null;
        }

        /// <summary>
        /// The server's name of a local path, as the restore reads it back: C:\Users\a.txt is C/Users/a.txt,
        /// \\server\share\a.txt NETWORK/server/share/a.txt, and /home/a.txt (no drive letters here) C/home/a.txt.
        /// </summary>
        public static string sGetRemotePath(string sLocalPath)
        {
            if (sLocalPath.StartsWith(@"\\"))
                return "NETWORK/" + sLocalPath.Substring(2).Replace('\\', '/');
            if (sLocalPath.Length > 1 && sLocalPath[1] == ':')
                return sLocalPath.Substring(0, 1).ToUpper() + "/" + sLocalPath.Substring(2).Replace('\\', '/').TrimStart('/');
            return "C/" + sLocalPath.TrimStart('/');
        }
    }
}
