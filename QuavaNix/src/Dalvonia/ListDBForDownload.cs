using System.Collections.Generic;
using System.Xml;
using Dalvonia.CommonTypes;

namespace Dalvonia
{
    /// <summary>
    /// Lists the backup files of the chosen databases with their download URLs, and puts them in
    /// the restore list; _ListSQLBackupFiles tracks which of them are downloaded.
    /// </summary>
    public class ListDBForDownload : DownloadListHandler
    {
        public static Dictionary<ulong, RestoreWorkers.RestoreSQLItemInfo> _ListSQLBackupFiles = new Dictionary<ulong, RestoreWorkers.RestoreSQLItemInfo>();

        public void GetDBBackupForDownload(MachineInfo info, ref Dictionary<string, RestoreWorkers.RestoreMachineSQLItemInfo> items, RestoreWorkers worker, bool bReportCompletion)
        {
            _ListSQLBackupFiles.Clear();
            long nCount = 0;
            foreach (KeyValuePair<string, RestoreWorkers.RestoreMachineSQLItemInfo> machine in items)
            {
                foreach (RestoreWorkers.RestoreSQLItemInfo backup in machine.Value.Items)
                {
                    XmlNode xMessage = Call(info, machine.Key, "ListDBForDownload", "Path", backup.Path);
                    if (xMessage == null)
                        return;
                    foreach (XmlNode xFile in xMessage.SelectNodes("Files/File"))
                    {
                        AddFile(worker, xFile);
                        worker.nTotalDBRestoreSize += ulong.Parse(xFile.Attributes["Size"].Value);
                        _ListSQLBackupFiles[Platform.ComputeHash(xFile.Attributes["Path"].Value)] = new RestoreWorkers.RestoreSQLItemInfo { Path = xFile.Attributes["Path"].Value };
                        OnProgress(++nCount);
                    }
                }
            }
            if (bReportCompletion)
                OnComplete(worker);
        }
    }
}
