/*
 * Turns a list of deleted-file records into purge request files, then asks the online manager to
 * run a purge. A request first splits the list into groups of at most 100. From each group it
 * drops any record whose path hash already appears in an existing *.PurgeGSXMl file, and saves the
 * rest as a "delete" action file. It then hands the manager a settings document and a "Purge"
 * action naming the purge folder. Manager events are wired once per instance and relayed: delete
 * results asynchronously, errors directly.
 */
using System;
using System.Collections.Generic;
using DalvoniaSharedLib;
using System.Xml;
using Dalvonia.CommonTypes;

using ZetaLongPaths;

namespace Dalvonia
{
    #region   DELETE HANDLER
    public class Delete : OnlineHandlerBase
    {
        /// <summary>
        /// Set on the first request so that later requests on the same instance do not attach the
        /// manager handlers again.
        /// </summary>
        private bool bEventsSubscribed = false;

        /// <summary>
        /// Records supplied by the constructor. When the list has fewer than 100 entries, the
        /// duplicate filtering removes entries from this list itself rather than from a copy.
        /// </summary>
        private List<Dalvonia.Versioning.DeletedFile> _lstDeletedFiles = null;
        public override event OnlineHandlerActionProgress OnlineHandlerActionProgressEvent;
        public override event OnlineHandlerActionComplete OnlineHandlerActionCompleteEvent;
        public override event OnlineHandlerError OnlineHandlerErrorEvent;
        public override event OnlineHandleDeleteFilesCompleteDelegate OnlineHandleDeleteFilesCompleteEvent;
        public Delete(List<Dalvonia.Versioning.DeletedFile> lstDeletedFile)
        {
            _lstDeletedFiles = lstDeletedFile;
        }

        #region PUBLIC METHODEZ


        /// <summary>
        /// Purge files are generated before the action documents are built and queued, so they are
        /// already on disk when vPrepareActions runs.
        /// </summary>
        public override void vSendOnlineHandlerRequest(MachineInfo oMachineInfo)
        {
            if (bEventsSubscribed == false)
            {
                oDalvoniaManager.DeleteFilesComplete += new SharedEvents.DeleteFilesCompleteDelegate(oDalvoniaManager_DeleteFilesComplete);
                oDalvoniaManager.ErrorOccurred += new SharedEvents.ErrorDelegate(oDalvoniaManager_ErrorOccurred);

                bEventsSubscribed = true;
            }
            vGeneratePurgeGSXMLz();
            List<XmlDocument> lstXmlDocz = new List<XmlDocument>();
            // The settings document goes first and the Purge action second; the machine info is
            // given only to the settings builder, not to the action.
            lstXmlDocz.Add(xDocCreateSettingsXMLforOMCall(null, false, false, oMachineInfo));
            lstXmlDocz.Add(xDocCreateDeleteActionXML());
            oDalvoniaManager.vPrepareActions(lstXmlDocz.ToArray(), true);
        }

        private void oDalvoniaManager_DeleteFilesComplete(Dictionary<string, bool> filesStates)
        {
            // BeginInvoke raises the event asynchronously on a thread-pool thread, so this handler
            // returns without waiting for subscribers.
            OnlineHandleDeleteFilesCompleteEvent.BeginInvoke(filesStates, null, null);
        }

        private void oDalvoniaManager_ErrorOccurred(DalvoniaErrorCodes errorCode, string errorMessage)
        {
            // Relayed synchronously on whichever thread raised ErrorOccurred, unlike the
            // delete-complete relay above.
            OnlineHandlerErrorEvent(errorCode, errorMessage);
        }

        public override bool bComparePolicy(XmlNode xNodeData)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region PRIVATE METHODEZ

        /// <summary>
        /// Builds the "Purge" action: the shared header plus one PurgeFilesDirectory element
        /// holding the configured purge folder path. On an exception the error is logged and the
        /// document is returned as far as it got, or null if the header itself failed.
        /// </summary>
        private XmlDocument xDocCreateDeleteActionXML()
        {
            XmlDocument xDocAction = null;
            try
            {
                xDocAction = xmlDocBuildActionHeader("Purge", 1, "");
                XmlElement xElementActionRoot = (XmlElement)xDocAction.SelectSingleNode("OnlineApi/Action");

                #region PURGE FILES DIRECTORY

                XmlElement xElePurgeFilesDIrectory = xDocAction.CreateElement("PurgeFilesDirectory");
                xElePurgeFilesDIrectory.InnerText = CoreStaticMembers.oSettings.OnlinePurgeFolderPath;

                xElementActionRoot.AppendChild(xElePurgeFilesDIrectory);

                #endregion

            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogToFile("Upload --- xDocCreateDeleteActionXML Exception ::: " + ex.Message, JalteTra.LogActionStatus.STATUS_FAILED, JalteTra.LogActionType.TYPE_FILE);
            }
            return xDocAction;
        }

        /// <summary>
        /// Handles one group of records. It collects the path hashes already listed in purge files
        /// in the purge folder and removes matching records from the group. If any records remain,
        /// it writes them as a new "delete" action file.
        /// </summary>
        private void vGeneratePurgeGSXML(List<Dalvonia.Versioning.DeletedFile> lstDeletedFiles)
        {
            string PurgeFilesDirectory = CoreStaticMembers.oSettings.OnlinePurgeFolderPath;
            {
                ZlpDirectoryInfo zlpPurgeDirectory = new ZlpDirectoryInfo(PurgeFilesDirectory);
                // Only files with this extension are read. A load or parse error in one file is
                // logged and the loop moves on to the next file.
                ZlpFileInfo[] zFiles = zlpPurgeDirectory.GetFiles("*.PurgeGSXMl");
                foreach (ZlpFileInfo oFile in zFiles)
                {
                    XmlDocument oPurgeConfirmXml = null;
                    try
                    {
                        oPurgeConfirmXml = new XmlDocument();
                        oPurgeConfirmXml.Load(oFile.FullName);
                        if (null != oPurgeConfirmXml)
                        {
                            XmlNodeList list = oPurgeConfirmXml.GetElementsByTagName("Path");
                            foreach (XmlNode item in list)
                            {
                                // The hash is the trimmed text of the first child node of each
                                // Path element. In files written by this method that child is the
                                // text set from sPathHash, so records that were already queued
                                // match.
                                var fileHash = item.ChildNodes[0].InnerText.Trim();
                                // RemoveAll drops every record with that hash, including
                                // duplicates within the same group.
                                lstDeletedFiles.RemoveAll(file => file.sPathHash == fileHash);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        CoreStaticMembers.ologger.LogToFile("Error on Reading Purge Request XML Ex Message ::: " + ex.Message, JalteTra.LogActionStatus.STATUS_FAILED, JalteTra.LogActionType.TYPE_FILE);
                    }
                }
                // A group emptied by the filtering produces no file.
                if (lstDeletedFiles.Count > 0)
                {
                    XmlDocument xDocPurgeFOrClient;
                    // Uses action type "delete" with the number 4 in the shared header builder;
                    // each remaining record becomes one Path child of OnlineApi/Action.
                    xDocPurgeFOrClient = xmlDocBuildActionHeader("delete", 4, "");
                    XmlElement xmlElmActionRoot = (XmlElement)xDocPurgeFOrClient.SelectSingleNode("OnlineApi/Action");
                    foreach (Dalvonia.Versioning.DeletedFile item in lstDeletedFiles)
                    {
                        string path = item.sPathHash;
                        XmlElement xmlElmPath = xDocPurgeFOrClient.CreateElement("Path");
                        xmlElmPath.InnerText = path;
                        xmlElmActionRoot.AppendChild(xmlElmPath);

                        XmlAttribute xmlAttrRecursive = xDocPurgeFOrClient.CreateAttribute("recursive");
                        // bool.ToString gives "False", so every record is written as
                        // non-recursive.
                        xmlAttrRecursive.Value = false.ToString();
                        xmlElmPath.Attributes.Append(xmlAttrRecursive);

                        XmlAttribute xmlAttrFileHash = xDocPurgeFOrClient.CreateAttribute("FileHash");
                        xmlAttrFileHash.Value = item.sFileHash;
                        // Each InsertAfter anchors on the attribute added just before it, fixing
                        // the order: recursive, FileHash, FileCost, UncompressedSize,
                        // CompressedSize.
                        xmlElmPath.Attributes.InsertAfter(xmlAttrFileHash, xmlAttrRecursive);

                        XmlAttribute xmlAttrFileCost = xDocPurgeFOrClient.CreateAttribute("FileCost");
                        xmlAttrFileCost.Value = item.lFileCost.ToString();
                        xmlElmPath.Attributes.InsertAfter(xmlAttrFileCost, xmlAttrFileHash);

                        XmlAttribute xmlAttrUncompressedSize =
                            xDocPurgeFOrClient.CreateAttribute("UncompressedSize");
                        xmlAttrUncompressedSize.Value = item.lUnCompressedSize.ToString();
                        xmlElmPath.Attributes.InsertAfter(xmlAttrUncompressedSize, xmlAttrFileCost);

                        XmlAttribute xmlAttrCompressedSize = xDocPurgeFOrClient.CreateAttribute("CompressedSize");
                        xmlAttrCompressedSize.Value = item.lCompressedSize.ToString();
                        xmlElmPath.Attributes.InsertAfter(xmlAttrCompressedSize, xmlAttrUncompressedSize);
                    }

                    // The name is the purge folder path string with "_", a new GUID and the
                    // extension appended, so each group gets a distinct file.
                    Settings.SaveXml(xDocPurgeFOrClient, PurgeFilesDirectory + "_" + Guid.NewGuid().ToString() + ".PurgeGSXMl");
                }
            }
        }
        /// <summary>
        /// Splits _lstDeletedFiles into consecutive groups of nMaxItemsAllowed and runs
        /// vGeneratePurgeGSXML on each, so no purge file lists more than 100 records.
        /// </summary>
        private void vGeneratePurgeGSXMLz()
        {
            int nMaxItemsAllowed = 100;

            // Fewer than 100 records, including zero, go through as one group, and the list itself
            // is passed. Exactly 100 records fall to the loop below as a single group with no
            // remainder.
            if (nMaxItemsAllowed > _lstDeletedFiles.Count)
            {
                vGeneratePurgeGSXML(_lstDeletedFiles);
                return;
            }
            
            // Example with 250 records: nIterations is 2 and 250 % 100 is 50. The loop groups
            // indices 0–99 and 100–199, and the remainder group takes 200–249.
            int nIterations = _lstDeletedFiles.Count / nMaxItemsAllowed;
            bool bRemainder = ((_lstDeletedFiles.Count % nMaxItemsAllowed) == 0) ? false : true;

            int i;

            for (i = 0; i < nIterations; i++)
            {
                List<Dalvonia.Versioning.DeletedFile> lstDelFiles = new List<Dalvonia.Versioning.DeletedFile>();

                for (int n = 0; n < nMaxItemsAllowed; n++)
                    lstDelFiles.Add(_lstDeletedFiles[n + i * nMaxItemsAllowed]);

                vGeneratePurgeGSXML(lstDelFiles);
            }

            if (bRemainder == true)
            {
                List<Dalvonia.Versioning.DeletedFile> lstDelFiles = new List<Dalvonia.Versioning.DeletedFile>();

                // After the loop, i equals nIterations, so nMaxItemsAllowed * i is the first index
                // not yet grouped.
                for (int n = 0; n < (_lstDeletedFiles.Count % nMaxItemsAllowed); n++)
                    lstDelFiles.Add(_lstDeletedFiles[(nMaxItemsAllowed * i) + n]);

                vGeneratePurgeGSXML(lstDelFiles);
            }
        }

        #endregion
    }
    #endregion
}
