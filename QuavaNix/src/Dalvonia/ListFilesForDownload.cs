using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Dalvonia.CommonTypes;

namespace Dalvonia
{
    /// <summary>
    /// Lists every file under the chosen paths (a folder with all its subfolders) with its
    /// download URL, and puts them in the restore list.
    /// </summary>
    public class ListFilesForDownload : DownloadListHandler
    {
        private readonly List<string> _abortList = new List<string>();

        /// <summary>
        /// With a date range: the files whose current version lies outside it; the versions step
        /// looks for an older version of these.
        /// </summary>
        public List<string> GetAbortList()
        {
            return _abortList;
        }

        public void AbortPopulation()
        {
            _bAbort = true;
        }

        /// <summary>
        /// items comes back holding the listed files (the chosen folders expanded).
        /// </summary>
        public void GetFilesList(MachineInfo info, ref Dictionary<string, RestoreWorkers.RestoreMachineItemInfo> items, RestoreWorkers worker, bool bReportCompletion)
        {
            Dictionary<string, RestoreWorkers.RestoreMachineItemInfo> files = new Dictionary<string, RestoreWorkers.RestoreMachineItemInfo>();
            long nCount = 0;
            foreach (KeyValuePair<string, RestoreWorkers.RestoreMachineItemInfo> machine in items)
            {
                files[machine.Key] = new RestoreWorkers.RestoreMachineItemInfo { MachineFlags = machine.Value.MachineFlags };
                foreach (RestoreWorkers.RestoreItemInfo chosen in machine.Value.Items)
                {
                    XmlNode xMessage = Call(info, machine.Key, "ListFilesForDownload", "Path", chosen.Path.Replace(":", "").Replace('\\', '/'),
                        "Version", chosen.Version.ToString(), "Deleted", worker.bRestoreDeletedFiles.ToString(), "IsForColdStorage", worker.bIsColdStorageRestore.ToString(),
                        "JobID", worker.sColdStorageJobIDs.FirstOrDefault(j => j.Value == machine.Key).Key ?? "");
                    if (xMessage == null || _bAbort)
                        return;
                    XmlAttribute xJobID = (XmlAttribute)xMessage.SelectSingleNode("Files/@JobID");
                    if (xJobID != null)
                        worker.sColdStorageJobIDs[xJobID.Value] = machine.Key;
                    foreach (XmlNode xFile in xMessage.SelectNodes("Files/File"))
                    {
                        if (worker.EnableDateRange && !IsInDateRange(worker, xFile))
                            _abortList.Add(xFile.Attributes["Path"].Value);
                        else
                            AddFile(worker, xFile);
                        files[machine.Key].Items.Add(new RestoreWorkers.RestoreItemInfo { Path = xFile.Attributes["Path"].Value, Version = chosen.Version });
                        OnProgress(++nCount);
                    }
                }
            }
            items = files;
            if (bReportCompletion)
                OnComplete(worker);
        }
    }
}
