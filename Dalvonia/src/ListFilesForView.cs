/*
 * Lists the contents of one remote path, page by page, and hands the whole list to
 * eventViewFilesComplete once the server reports no more pages. GetFilesList resets the
 * per-request state, subscribes to the manager's completion and error events, and sends the first
 * request: a settings document plus a ListFiles action built from _PathToBrowse, _Index and
 * _Limit. Each response is parsed into FileInfoItem entries that accumulate in _Files. When more
 * pages exist, _Index is incremented and the request is sent again through _delSendReq. Server or
 * transport errors go through oDalvoniaManager_ErrorOccurred, which retries on a one-shot timer
 * with exponential backoff before raising OnlineHandlerErrorEvent.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.SqlServer.Server;
using Dalvonia.CommonTypes;
using DalvoniaSharedLib;
using System.Linq;
using ZetaLongPaths;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;

namespace Dalvonia
{
    public class ListFilesForView : OnlineHandlerBase
    {
        /// <summary>
        /// Normalized path sent as the Path setting and used as the base when combining each
        /// returned entry name.
        /// </summary>
        private string _PathToBrowse = string.Empty;
        private bool _bIsColdStorage;
        private bool _isMobile;
        private bool _isGCloud;
        /// <summary>
        /// Zero-based page number sent as Index; reset by GetFilesList and incremented once per
        /// page that reports IsThereMore.
        /// </summary>
        private long _Index;
        /// <summary>
        /// Page size sent as Limit in every ListFiles request.
        /// </summary>
        private long _Limit = 1000;
        private string _sourceMachineGUID = "";
        private string _restoreToken = "";

        public class FileInfoItem
        {
            public string FilePath = string.Empty;
            public long FileSize;
            public DateTime modDate = DateTime.MinValue;
            /// <summary>
            /// Parsed from the Flag attribute; the Folder bit makes the response handler clear
            /// modDate.
            /// </summary>
            public FileFlags.FlagsNumbers fileFlags;
            public int Versions;
        }

        public delegate void ListViewFilesComplete(DalvoniaErrorCodes code, string sCurrentPath, List<FileInfoItem> items);

        /// <summary>
        /// Accumulates entries across all pages of one request; cleared only in GetFilesList.
        /// </summary>
        private List<FileInfoItem> _Files = new List<FileInfoItem>();

        public override event OnlineHandlerBase.OnlineHandlerActionProgress OnlineHandlerActionProgressEvent;
        public override event OnlineHandlerBase.OnlineHandlerActionComplete OnlineHandlerActionCompleteEvent;
        public override event OnlineHandlerBase.OnlineHandlerError OnlineHandlerErrorEvent;
        public event ListViewFilesComplete eventViewFilesComplete;

        private Dalvonia.CommonTypes.MachineInfo _info;
        private Settings thisSettings;

        // Retry related fields
        private const int MAX_RETRIES = 5;
        private string _lastErrorMessage = string.Empty;
        private DalvoniaErrorCodes _lastErrorCode = DalvoniaErrorCodes.Success;
        /// <summary>
        /// One-shot timer for the pending retry; disposed and nulled before a new one is scheduled,
        /// when it fires, and on a successful response.
        /// </summary>
        private Timer _retryTimer;
        /// <summary>
        /// Retries made for the current page; reset on each new request and on every successful
        /// response.
        /// </summary>
        private int nRetries;

        public void SetSettings(Settings settings)
        {
            thisSettings = settings;
        }

        /// <summary>
        /// Sends the settings document and the ListFiles action together, so every page and every
        /// retry resend reflects the current _Index and _PathToBrowse.
        /// </summary>
        public override void vSendOnlineHandlerRequest( MachineInfo oMachineInfo)
        {
            if(thisSettings == null)
            {
                // SetSettings must be called before any request is sent.
                throw new Exception("Invalid Setttings specified");
            }
            oDalvoniaManager.vPrepareActions(new[] { xDocCreateSettingsXMLforOMCall(thisSettings), xDocCreateListFilesViewsActionXML(oMachineInfo) }, true);
        }

        public void GetFilesList(MachineInfo Info, string sPath, bool bIsColdStorage, bool forceColdStorage, bool isMobile, bool isGCloud, string sourceMachineGUID = "", string restoreToken = "")
        {

            // Reset retry counter and error state for new request
            nRetries = 0;
            _lastErrorCode = DalvoniaErrorCodes.Success;
            _lastErrorMessage = string.Empty;
            if (String.IsNullOrEmpty(sPath))
                sPath = string.Empty;

            // Drops drive colons and converts backslashes, so "C:\Users\a" becomes "C/Users/a".
            sPath = sPath.Replace(":", ""); 
            sPath = sPath.Replace('\\', '/');
            
            _PathToBrowse = sPath;
            // Cold storage applies when the path begins with "Cold Storage" or "Storage", or when
            // forceColdStorage is set.
            if ((sPath.StartsWith("Cold Storage") || sPath.StartsWith("Storage")) | forceColdStorage)
                _bIsColdStorage = true;
            else
                _bIsColdStorage = false;

            _Files.Clear();
            _info = Info;
            _Index = 0;
            _isMobile = isMobile;
            _isGCloud = isGCloud;
            _sourceMachineGUID = sourceMachineGUID;
            _restoreToken = restoreToken;
            // Removing before adding keeps exactly one subscription even when GetFilesList is
            // called repeatedly. A new delegate for the same target and method compares equal, so
            // the removal matches the earlier subscription.
            oDalvoniaManager.MetaFunctionCompleteEvent -= new SharedEvents.MetaFunctionsCompleteDelegate(oDalvoniaManager_MetaFunctionCompleteEvent);
            oDalvoniaManager.ErrorOccurred -= new SharedEvents.ErrorDelegate(oDalvoniaManager_ErrorOccurred);
            oDalvoniaManager.MetaFunctionCompleteEvent += new SharedEvents.MetaFunctionsCompleteDelegate(oDalvoniaManager_MetaFunctionCompleteEvent);
            oDalvoniaManager.ErrorOccurred += new SharedEvents.ErrorDelegate(oDalvoniaManager_ErrorOccurred);

            // Same remove-then-add pattern, so the next-page send on _delSendReq calls
            // vSendOnlineHandlerRequest only once.
            _delSendReq -= vSendOnlineHandlerRequest;
            _delSendReq += vSendOnlineHandlerRequest;

            vSendOnlineHandlerRequest(Info);
        }

        private void oDalvoniaManager_ErrorOccurred(DalvoniaErrorCodes errorCode, string errorMessage)
        {
            _lastErrorCode = errorCode;
            _lastErrorMessage = errorMessage;
            // Retries only while the code is not Success and fewer than MAX_RETRIES attempts have
            // been made. Anything else, including a Success code, falls through to the error
            // event.
            if(_lastErrorCode != DalvoniaErrorCodes.Success && nRetries < MAX_RETRIES)
            {
                nRetries++;
                const string logMsgFormat = "Retry attempt {0} of {1} for error: {2} - {3}";
                CoreStaticMembers.ologger.LogToFile(string.Format(logMsgFormat, nRetries, MAX_RETRIES, errorCode, errorMessage), JalteTra.LogActionStatus.Debug, JalteTra.LogActionType.OnlineProcess);

                // Exponential backoff: 1s, 2s, 4s, 8s, 16s
                int delayMs = (int)Math.Pow(2, nRetries - 1) * 1000;
                ScheduleRetry(delayMs);
            }
            else
            {
                if(nRetries >= MAX_RETRIES)
                {
                    const string logMsgFormat = "Max retries ({0}) exceeded. Final error: {1} - {2}";
                    CoreStaticMembers.ologger.LogToFile(string.Format(logMsgFormat, MAX_RETRIES, errorCode, errorMessage), JalteTra.LogActionStatus.Debug, JalteTra.LogActionType.Error);
                }
                // Reports the last stored code and message. The event is invoked directly, so a
                // handler must be attached before requesting.
                OnlineHandlerErrorEvent(_lastErrorCode, _lastErrorMessage);
            }
        }
        
        private void ScheduleRetry(int delayMs)
        {
            // Disposing any earlier timer leaves at most one retry pending.
            if(_retryTimer != null)
            {
                _retryTimer.Dispose();
                _retryTimer = null;
            }
            
            // A due time of delayMs with an Infinite period makes the timer fire exactly once.
            _retryTimer = new Timer(ExecuteRetry, null, delayMs, Timeout.Infinite);
        }
        
        /// <summary>
        /// Runs on a thread-pool thread when the retry timer fires. It resends the stored request
        /// for the same _Index, so the failed page is requested again.
        /// </summary>
        private void ExecuteRetry(object state)
        {
            try
            {
                if(_retryTimer != null)
                {
                    _retryTimer.Dispose();
                    _retryTimer = null;
                }
                
                // _info is only set by GetFilesList, so no retry is sent before the first request.
                if(_info != null)
                {
                    CoreStaticMembers.ologger.LogToFile(string.Format("Executing retry attempt {0}", nRetries), JalteTra.LogActionStatus.Debug, JalteTra.LogActionType.UserActions);
                    vSendOnlineHandlerRequest(_info);
                }
            }
            catch(Exception ex)
            {
                CoreStaticMembers.ologger.LogException("Exception during retry execution", ex);
                // A failure while resending is reported as ClientException instead of being
                // retried.
                OnlineHandlerErrorEvent(DalvoniaErrorCodes.ClientException, "Retry execution failed: " + ex.Message);
            }
        }

        private delegate void SendRequestDel(MachineInfo info);
        /// <summary>
        /// Holds vSendOnlineHandlerRequest so the next page can be sent asynchronously through
        /// BeginInvoke rather than from inside this completion callback.
        /// </summary>
        private event SendRequestDel _delSendReq;

        /// <summary>
        /// Handles one page of results. Error codes go to the retry path; success resets retry
        /// state, parses File nodes into _Files, then either requests the next page or raises
        /// completion.
        /// </summary>
        private void oDalvoniaManager_MetaFunctionCompleteEvent(string sMetaActionResult)
        {
            try
            {
                XmlDocument xdocResult = new XmlDocument();
                xdocResult.LoadXml(sMetaActionResult);

                // Check error codes first
                DalvoniaErrorCodes errorCode = DalvoniaErrorCodes.Success;
                XmlNode xErrorNode = xdocResult.SelectSingleNode("/OnlineApi/Response/ErrorCode");
                XmlNode xMessageNode = xdocResult.SelectSingleNode("/OnlineApi/Response/Message");

                // A missing ErrorCode node is treated as Success.
                if(xErrorNode != null)
                {
                    errorCode = (DalvoniaErrorCodes)Convert.ToInt32(xErrorNode.InnerText);
                    if(errorCode != DalvoniaErrorCodes.Success)
                    {
                        // Call the error handler which will handle retries
                        oDalvoniaManager_ErrorOccurred(errorCode, xMessageNode != null ? xMessageNode.InnerText : "");
                        return;
                    }
                }

                // Success case - reset retry counter and error state
                nRetries = 0;
                _lastErrorCode = DalvoniaErrorCodes.Success;
                _lastErrorMessage = string.Empty;
                
                // Cancel any pending retry timer
                if(_retryTimer != null)
                {
                    _retryTimer.Dispose();
                    _retryTimer = null;
                }

                // Process successful response
                XmlNode xResults = xdocResult.SelectSingleNode("/OnlineApi/Response/Message/Files");
                bool isThereMore = false;
                isThereMore = Convert.ToBoolean(xResults.Attributes.GetNamedItem("IsThereMore").Value);

                foreach (XmlNode node in xResults.SelectNodes("File"))
                {
                    // A failure inside this block skips only the current entry and is logged; the
                    // remaining nodes are still processed.
                    try
                    {
                        FileInfoItem item = new FileInfoItem();
                        string sPath = node.Attributes.GetNamedItem("Path").Value;
                        string path = "";
                        try
                        {
                            path = ZlpPathHelper.Combine(_PathToBrowse, sPath);
                        }
                        catch(Exception _Ex)
                        {
                            // Fallback join when Combine throws, for example "docs" and "a.txt"
                            // give "docs/a.txt".
                            path = string.Format("{0}/{1}", _PathToBrowse, sPath);
                        }
                        string sMatchPath = path;
                        if(_isMobile)
                        {
                            // For mobile, entries whose path contains a separator must match
                            // AllowedMobilePaths. A path with no separator is kept without a
                            // check.
                            if(sMatchPath.Contains('/') || sMatchPath.Contains('\\') )
                            { 
                                
                                if(!MobilePathPatterns.AllowedMobilePaths.IsMatch(path))
                                continue;
                            }
                        }
                        if(_isGCloud)
                        {
                            // For GCloud, the first segment is stripped before matching, so
                            // "root/a/b" is checked as "a/b". The stored FilePath still keeps the
                            // full path.
                            if(sMatchPath.Contains('/'))
                                sMatchPath = sMatchPath.Remove(0, sMatchPath.IndexOf('/') + 1);
                            else if (sMatchPath.Contains('\\'))
                                sMatchPath = sMatchPath.Remove(0, sMatchPath.IndexOf('\\') + 1);


                            if(sMatchPath.Contains('/') || sMatchPath.Contains('\\') )
                            { 
                                
                                if(!MobilePathPatterns.AllowedMobilePaths.IsMatch(sMatchPath))
                                continue;
                            }
                        }
                            item.FilePath = path;
                        // Validate the file path is not null or empty before adding
                        if(String.IsNullOrEmpty(item.FilePath))
                        {
                            CoreStaticMembers.ologger.LogToFile("File path found empty in result from server, skipping this entry", JalteTra.LogActionStatus.Debug,
                                JalteTra.LogActionType.Error);
                            continue;
                        }
                        // The Size attribute is required. A missing or non-numeric value drops
                        // this entry through the per-node catch.
                        item.FileSize = Convert.ToInt64(node.Attributes.GetNamedItem("Size").Value);
                        try
                        {
                            // M_Date is read as a Windows file time and converted to local time.
                            // Zero, negative, missing or unparsable values leave modDate at
                            // MinValue.
                            long lModDate = Convert.ToInt64(node.Attributes.GetNamedItem("M_Date").Value);
                            if (lModDate > 0)
                                item.modDate = DateTime.FromFileTime(lModDate);
                        }
                        catch (Exception E)
                        {
                            item.modDate = DateTime.MinValue;
                        }
                        item.fileFlags = (FileFlags.FlagsNumbers)Convert.ToInt64(node.Attributes.GetNamedItem("Flag").Value);
                        // Versions is optional and defaults to 0.
                        item.Versions = node.Attributes.GetNamedItem("Versions") == null ? 0 : Convert.ToInt32(node.Attributes.GetNamedItem("Versions").Value);
                        // Folders never carry a modification date, whatever M_Date held.
                        if ((item.fileFlags & FileFlags.FlagsNumbers.Folder) == FileFlags.FlagsNumbers.Folder)
                            item.modDate = DateTime.MinValue;

                        _Files.Add(item);
                    }
                    catch(Exception _ex)
                    {
                        CoreStaticMembers.ologger.LogToFile("Exception while parsing node, possible xml malformation or invalid windows path", JalteTra.LogActionStatus.Debug,
                            JalteTra.LogActionType.Warning);
                        CoreStaticMembers.ologger.LogToFile("Returned node: "+node.ToString(), JalteTra.LogActionStatus.Debug,
                            JalteTra.LogActionType.Warning);
                        CoreStaticMembers.ologger.LogException(_ex.Message, _ex);
                    }
                }

                // The next page is requested without clearing _Files, so completion receives
                // entries from every page.
                if (isThereMore && _info != null)
                {
                    _Index++;
                    _delSendReq.BeginInvoke(_info, null, null);
                }
                else
                {
                    // errorCode is always Success here, because error responses returned earlier.
                    eventViewFilesComplete(errorCode, _PathToBrowse, _Files);
                }
            }
            catch(Exception _ex)
            {
                CoreStaticMembers.ologger.LogToFile("Exception while parsing result, possible xml malformation", JalteTra.LogActionStatus.Debug,
                           JalteTra.LogActionType.Warning);
                CoreStaticMembers.ologger.LogToFile("Resturned xml: " + sMetaActionResult, JalteTra.LogActionStatus.Debug,
                           JalteTra.LogActionType.Warning);
                CoreStaticMembers.ologger.LogToFile("Exception message: " + _ex.Message);
                OnlineHandlerErrorEvent(DalvoniaErrorCodes.ClientException, "");
            }
        }

        /// <summary>
        /// Builds the MetaFunction action whose ClientXml holds the ListFiles settings. On an
        /// exception it logs and returns whatever document exists, which is null if building the
        /// header failed.
        /// </summary>
        private XmlDocument xDocCreateListFilesViewsActionXML(Dalvonia.CommonTypes.MachineInfo oMachineInfo)
        {
            XmlDocument xdocMain = null;

            try
            {
                string ActionID = Guid.NewGuid().ToString();

                // create the main document element.....
                xdocMain = xmlDocBuildActionHeader("MetaFunction", 1, "");
                XmlElement xlemParent = (XmlElement) xdocMain.SelectSingleNode("OnlineApi/Action");
                XmlElement xSubElement = xdocMain.CreateElement("ClientXml");

                StringBuilder sbSubElemet = new StringBuilder();
                sbSubElemet.Append(@"<Root><Settings>");
                sbSubElemet.Append(@"<Action>ListFiles</Action>");
                // A "]]>" inside the value is split across two CDATA sections, so the text cannot
                // end the section early.
                sbSubElemet.Append(@"<AccountEmail><![CDATA[" + (oMachineInfo.AccountEmail ?? "").Replace("]]>", "]]]]><![CDATA[>") + "]]></AccountEmail>");
                sbSubElemet.Append(@"<AccountPassWord><![CDATA[" + (oMachineInfo.AccountPassWord ?? "").Replace("]]>", "]]]]><![CDATA[>") + "]]></AccountPassWord>");
                sbSubElemet.Append(@"<Index><![CDATA["+_Index+"]]></Index>");
                sbSubElemet.Append(@"<Limit><![CDATA["+_Limit+"]]></Limit>");
                sbSubElemet.Append(@"<Path><![CDATA["+_PathToBrowse+"]]></Path>");
                sbSubElemet.Append(@"<IsForColdStorage>"+_bIsColdStorage.ToString()+"</IsForColdStorage>");
                if (Settings.GetInstance().IsSystemBackup())
                {
                    // For system backups, an explicit source machine GUID overrides the current
                    // machine's GUID.
                    if (!string.IsNullOrEmpty(_sourceMachineGUID))
                        sbSubElemet.Append(@"<GUID><![CDATA["+_sourceMachineGUID+"]]></GUID>");
                    else
                        sbSubElemet.Append(@"<GUID><![CDATA[" + oMachineInfo.MachineGUID + "]]></GUID>");

                    // The destination GUID is filled only when a restore token is present;
                    // otherwise the element is empty.
                    sbSubElemet.Append("<TVDestMachinGUID><![CDATA[" + (!String.IsNullOrEmpty(_restoreToken) ? oMachineInfo.MachineGUID : "") + "]]></TVDestMachinGUID>"); // Destination machine GUID for restore
                    sbSubElemet.Append("<TVRestoreToken><![CDATA[" + _restoreToken + "]]></TVRestoreToken>");
                }
                else
                {
                    sbSubElemet.Append(@"<GUID><![CDATA[" + oMachineInfo.MachineGUID + "]]></GUID>");
                }
                sbSubElemet.Append(@"</Settings></Root>");
                xSubElement.InnerXml = sbSubElemet.ToString();

                xlemParent.AppendChild(xSubElement);
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogToFile("ListMachines --- sCreateListMachinesActionXML Exception ::: " + ex.Message, JalteTra.LogActionStatus.Debug,
                               JalteTra.LogActionType.Warning);
            }


            return xdocMain;
        }

        /// <summary>
        /// Every policy is accepted without inspecting the node.
        /// </summary>
        public override bool bComparePolicy(XmlNode xNodeData)
        {
            return true;
        }
    }
}
