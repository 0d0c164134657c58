using System.Collections.Generic;
using System.Xml;
using Dalvonia.CommonTypes;
using DalvoniaSharedLib;

namespace Dalvonia
{
    /// <summary>
    /// Asks the server which files of a cold-storage job it has readied (or failed to) since the
    /// last call; the item ids received last time are confirmed with the request. The call blocks.
    /// </summary>
    public class ColdStorageListCompleteHandler
    {
        private Settings _settings;
        private RestoreWorkers _worker;
        private Dictionary<string, List<int>> _lastIDs = new Dictionary<string, List<int>>();
        private readonly Dictionary<string, List<int>> _receivedIDs = new Dictionary<string, List<int>>();
        private readonly List<ulong> _successKeys = new List<ulong>();
        private readonly List<ulong> _failedKeys = new List<ulong>();
        private DalvoniaErrorCodes _lastError;
        private ulong _nUnknownFailed;
        private bool _bIsThereMore;

        public bool IsAnyDataReceived { get; private set; }

        public void SetSettings(Settings settings)
        {
            _settings = settings;
        }

        public void SetWorker(RestoreWorkers worker)
        {
            _worker = worker;
        }

        public void SetLastReceivedIDs(Dictionary<string, List<int>> ids)
        {
            _lastIDs = ids;
        }

        /// <summary>
        /// Reply: Items/Item (ID, FileID, Ready 1 or 0) with the attributes UnknownFailed and IsThereMore.
        /// A block-level file's delta item goes with its FileID.
        /// </summary>
        public void vSendOnlineHandlerRequest(MachineInfo info, string sJobID)
        {
            List<int> confirmed;
            _lastIDs.TryGetValue(sJobID, out confirmed);
            XmlNode xMessage;
            _lastError = MetaFunctionHandler.Call(_settings._Configurations.TempServiceURL, out xMessage, "Action", "ListColdStorageJob", "AccountEmail", info.AccountEmail,
                "AccountPassWord", info.AccountPassWord, "GUID", info.MachineGUID, "JobID", sJobID, "Confirmed", confirmed == null ? "" : string.Join(",", confirmed));
            if (_lastError != DalvoniaErrorCodes.Success)
                return;
            XmlElement xItems = (XmlElement)xMessage.SelectSingleNode("Items");
            _receivedIDs[sJobID] = new List<int>();
            foreach (XmlElement xItem in xItems.SelectNodes("Item"))
            {
                _receivedIDs[sJobID].Add(int.Parse(xItem.GetAttribute("ID")));
                ulong fileID = ulong.Parse(xItem.GetAttribute("FileID"));
                List<ulong> keys = xItem.GetAttribute("Ready") == "1" ? _successKeys : _failedKeys;
                keys.Add(fileID);
                if (_worker.GetItemFromDeltaListByID(fileID) != null)
                    keys.Add(Platform.ComputeHash(fileID + ""));
            }
            IsAnyDataReceived = _receivedIDs[sJobID].Count > 0;
            _nUnknownFailed = ulong.Parse(xItems.GetAttribute("UnknownFailed"));
            _bIsThereMore = xItems.GetAttribute("IsThereMore") == "True";
        }

        public DalvoniaErrorCodes GetLastError()
        {
            return _lastError;
        }

        public List<ulong> GetSuccessKeys()
        {
            return _successKeys;
        }

        public List<ulong> GetFailedKeys()
        {
            return _failedKeys;
        }

        public ulong GetFailedCount()
        {
            return _nUnknownFailed;
        }

        public Dictionary<string, List<int>> GetLastCSIDs()
        {
            return _receivedIDs;
        }

        public bool IsThereMore()
        {
            return _bIsThereMore;
        }
    }
}
