using System.Collections.Generic;
using System.Xml;
using Dalvonia.CommonTypes;

namespace Dalvonia
{
    /// <summary>
    /// The date-range step: for each file whose current version lies outside the range, the
    /// newest older version inside it is put in the restore list (none: the file is left out).
    /// </summary>
    public class ListVersionsForDownload : DownloadListHandler
    {
        private List<string> _abortList = new List<string>();

        public void SetAbortList(List<string> abortList)
        {
            _abortList = abortList;
        }

        public void GetVersionsList(MachineInfo info, Dictionary<string, RestoreWorkers.RestoreMachineItemInfo> items, RestoreWorkers worker)
        {
            long nCount = 0;
            foreach (KeyValuePair<string, RestoreWorkers.RestoreMachineItemInfo> machine in items)
            {
                foreach (RestoreWorkers.RestoreItemInfo file in machine.Value.Items)
                {
                    if (!_abortList.Contains(file.Path))
                        continue;
                    XmlNode xMessage = Call(info, machine.Key, "ListVersionsForDownload", "Path", file.Path);
                    if (xMessage == null)
                        return;
                    XmlNode xNewest = null;
                    // Versions come oldest first.
                    foreach (XmlNode xVersion in xMessage.SelectNodes("Versions/Version"))
                        if (IsInDateRange(worker, xVersion))
                            xNewest = xVersion;
                    if (xNewest != null)
                        AddFile(worker, xNewest);
                    OnProgress(++nCount);
                }
            }
            OnComplete(worker);
        }
    }
}
