using System;
using System.Xml;
using Dalvonia.CommonTypes;
using DalvoniaSharedLib;

namespace Dalvonia
{
    /// <summary>
    /// Base of the population handlers: each asks the account's server (TempServiceURL) for the
    /// files to restore and fills a RestoreWorkers with them. The calls block.
    /// </summary>
    public abstract class DownloadListHandler
    {
        public delegate void DownloadListFilesCompleteDelegate(DalvoniaErrorCodes code, RestoreWorkers worker);
        public delegate void DownloadListFilesProgressDelegate(long count);
        public delegate void DownloadListFilesErrorDelegate(DalvoniaErrorCodes code);

        public event DownloadListFilesCompleteDelegate eventDownloadListFilesComplete;
        public event DownloadListFilesProgressDelegate eventDownloadListFilesProgress;
        public event DownloadListFilesErrorDelegate eventDownloadListFilesError;

        /// <summary>
        /// True asks the server to cancel earlier cold-storage jobs of the machine.
        /// </summary>
        public bool ForceResetCSJobs;

        protected volatile bool _bAbort;
        private Settings _settings;

        public void SetSettings(Settings settings)
        {
            _settings = settings;
        }

        /// <summary>
        /// The reply's Message node, or null after raising the error event.
        /// </summary>
        protected XmlNode Call(MachineInfo info, string sGUID, string sAction, params string[] fields)
        {
            string[] all = new string[10 + fields.Length];
            new[] { "Action", sAction, "AccountEmail", info.AccountEmail, "AccountPassWord", info.AccountPassWord, "GUID", sGUID,
                "ForceResetCSJobs", ForceResetCSJobs.ToString() }.CopyTo(all, 0);
            fields.CopyTo(all, 10);
            XmlNode xMessage;
            DalvoniaErrorCodes code = MetaFunctionHandler.Call(_settings._Configurations.TempServiceURL, out xMessage, all);
            if (code == DalvoniaErrorCodes.Success)
                return xMessage;
            CoreStaticMembers.ologger.LogError(sAction + " failed: " + code);
            eventDownloadListFilesError?.Invoke(code);
            return null;
        }

        protected void OnProgress(long nCount)
        {
            eventDownloadListFilesProgress?.Invoke(nCount);
        }

        protected void OnComplete(RestoreWorkers worker)
        {
            eventDownloadListFilesComplete?.Invoke(DalvoniaErrorCodes.Success, worker);
        }

        /// <summary>
        /// The file's backup or modification time (as the worker's date range asks) lies in the range.
        /// </summary>
        protected static bool IsInDateRange(RestoreWorkers worker, XmlNode xFile)
        {
            DateTime date = DateTime.FromFileTime(Convert.ToInt64(xFile.Attributes[worker.DateRangeOption == RestoreWorkers.DateRangeOptions.BackupTime ? "B_Date" : "M_Date"].Value));
            return date >= worker.DateRangeStart && date <= worker.DateRangeEnd;
        }

        /// <summary>
        /// Adds a listed file (File or Version node) to the restore list with its destination. A
        /// block-level file (DeltaURL) becomes a source item (the base) under the path's hash, a
        /// block item (the delta) under the hash of that key's text, and a delta item.
        /// </summary>
        protected static void AddFile(RestoreWorkers worker, XmlNode xFile)
        {
            Func<string, string> attr = name => xFile.Attributes[name] == null ? null : xFile.Attributes[name].Value;
            RestoreFileInfoItem item = new RestoreFileInfoItem();
            item.FilePath = attr("Path");
            item.FileSizeFlat = item.FileSizeCompressed = Convert.ToUInt64(attr("Size"));
            item.ModifiedDate = DateTime.FromFileTimeUtc(Convert.ToInt64(attr("M_Date")));
            item.BackupDate = DateTime.FromFileTimeUtc(Convert.ToInt64(attr("B_Date")));
            item.DownloadURL = attr("URL");
            item.IsOlderVersion = xFile.Name == "Version" || worker.IsVersionRestore;
            VerifyRestoreRequirements.BuildRestoreDestiantion(ref item, worker.Options);
            ulong id = Platform.ComputeHash(item.FilePath);
            worker.nTotalCopySize += item.FileSizeFlat;
            if (attr("DeltaURL") == null)
            {
                worker.nTotalDownloadSize += item.FileSizeCompressed;
                worker.AddOrUpdateItemInRestoreList(id, item, true);
                return;
            }
            RestoreFileInfoItem block = item;
            item.IsBlockSource = true;
            item.DownloadURL = attr("BaseURL");
            item.FileSizeCompressed = Convert.ToUInt64(attr("BaseSize"));
            block.IsBlockFile = true;
            block.DownloadURL = attr("DeltaURL");
            block.FileSizeFlat = block.FileSizeCompressed = Convert.ToUInt64(attr("DeltaSize"));
            worker.nTotalDownloadSize += item.FileSizeCompressed + block.FileSizeCompressed;
            worker.AddOrUpdateItemInRestoreList(id, item, true);
            worker.AddOrUpdateItemInRestoreList(Platform.ComputeHash(id + ""), block, true);
            worker.AddOrUpdateItemInDeltaList(id, new RestoreWorkers.DeltaItem { BlockSourceItem = item, BLockItem = block }, true);
        }
    }
}
