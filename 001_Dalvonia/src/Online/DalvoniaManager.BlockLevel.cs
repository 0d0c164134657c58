using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Dalvonia.CommonTypes;
using DalvoniaSharedLib;

namespace Dalvonia
{
    /// <summary>
    /// Queued items the server does not de-duplicate: a cold-storage item (UploadFile with ColdStorage="1",
    /// kept in the server's cold storage) and a block-level file (UploadBlockLevel: &lt;File Path Size M_Date&gt;
    /// with its &lt;Delta Hash&gt; and, when the base is new, its &lt;Base Hash&gt;, each Base64). An item read
    /// through a snapshot names the path to read in Source.
    /// </summary>
    public partial class DalvoniaManager
    {
        private void vUploadStoredItems(MachineInfo oMachineInfo, List<XmlElement> items)
        {
            List<UploadedFileInfo> uploaded = new List<UploadedFileInfo>();
            List<DalvoniaErrorCodes> codes = new List<DalvoniaErrorCodes>();
            foreach (XmlElement xItem in items)
            {
                string sPath = xItem.GetAttribute("Path");
                uploaded.Add(new UploadedFileInfo { sFileName = Convert.ToBase64String(Encoding.UTF8.GetBytes(sPath)) });
                if (xItem.HasAttribute("Delta"))
                {
                    codes.Add(eUploadBlockLevel(oMachineInfo, xItem));
                    continue;
                }
                try
                {
                    codes.Add(eUploadFile(oMachineInfo, sPath, sFileHash(sGetSource(xItem)), sGetSource(xItem), true));
                }
                catch (Exception ex)
                {
                    CoreStaticMembers.ologger.LogException("DalvoniaManager --- cannot read " + sPath, ex);
                    codes.Add(DalvoniaErrorCodes.ClientException);
                }
            }
            UploadMultiFilesComplete?.Invoke(uploaded.ToArray(), codes.ToArray());
        }

        /// <summary>
        /// Sends the delta (and the new base) of a block-level file. When the server does not take them, the
        /// local base is dropped, so the next pass sends a new base.
        /// </summary>
        private DalvoniaErrorCodes eUploadBlockLevel(MachineInfo oMachineInfo, XmlElement xItem)
        {
            string sPath = xItem.GetAttribute("Path"), sDelta = xItem.GetAttribute("Delta");
            XmlDocument xdoc = new XmlDocument();
            XmlElement xAction = (XmlElement)xdoc.AppendChild(xdoc.CreateElement("OnlineApi")).AppendChild(xdoc.CreateElement("Action"));
            xAction.SetAttribute("Name", "UploadBlockLevel");
            vAddAccount(xAction, oMachineInfo);
            XmlNode xReply = null;
            try
            {
                XmlElement xFile = (XmlElement)xAction.AppendChild(xdoc.CreateElement("File"));
                xFile.SetAttribute("Path", sGetRemotePath(sPath));
                xFile.SetAttribute("Size", new FileInfo(sGetSource(xItem)).Length.ToString());
                xFile.SetAttribute("M_Date", File.GetLastWriteTimeUtc(sPath).ToFileTimeUtc().ToString());
                foreach (string sPart in new[] { "Base", "Delta" })
                {
                    if (!xItem.HasAttribute(sPart))
                        continue;
                    XmlElement xPart = (XmlElement)xFile.AppendChild(xdoc.CreateElement(sPart));
                    xPart.SetAttribute("Hash", sFileHash(xItem.GetAttribute(sPart)));
                    xPart.InnerText = Convert.ToBase64String(File.ReadAllBytes(xItem.GetAttribute(sPart)));
                }
                xReply = xSend(xdoc);
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("DalvoniaManager --- cannot upload the blocks of " + sPath, ex);
            }
            File.Delete(sDelta);
            if (xReply != null)
                return DalvoniaErrorCodes.Success;
            File.Delete(xDeltaManager.xdeltaManager.GetBaseFilePath(sPath));
            return DalvoniaErrorCodes.ClientException;
        }

        private static string sGetSource(XmlElement xItem)
        {
            return xItem.HasAttribute("Source") ? xItem.GetAttribute("Source") : xItem.GetAttribute("Path");
        }

        private static string sFileHash(string sFile)
        {
            using (SHA256 sha = SHA256.Create())
            using (FileStream stream = File.OpenRead(sFile))
                return BitConverter.ToString(sha.ComputeHash(stream)).Replace("-", "");
        }
    }
}
