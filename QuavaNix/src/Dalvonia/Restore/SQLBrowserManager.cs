using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using DalvoniaSharedLib;
using GetFilesAndFolders;

namespace Dalvonia.Restore
{
    /// <summary>
    /// The SQL side of the restore browser: the account's machines that hold SQL backups and the
    /// backups of one database. The calls block and raise their events on the caller's thread.
    /// </summary>
    public class SQLBrowserManager
    {
        public delegate void SQLServerURLCompleteDelegate(string serverURL);
        public delegate void SQLServerURLErrorDelegate(DalvoniaErrorCodes code);
        public delegate void SQLMachinesListCompleteDelegate(List<MachineItem> machines);
        public delegate void SQLMachinesListErrorDelegate(DalvoniaErrorCodes code);
        public delegate void BackupTypesListCompleteDelegate(ArrayList backuptypes, bool bIsColdStorage);
        public delegate void BackupTypesListErrorDelegeate(DalvoniaErrorCodes code);
        public delegate void DatabasesListCompleteDelegate(List<Databases> databases);

        public event SQLServerURLCompleteDelegate eventSQLServerURLComplete;
        public event SQLServerURLErrorDelegate eventSQLServerURLError;
        public event SQLMachinesListCompleteDelegate eventSQLListMachinesComplete;
        public event SQLMachinesListErrorDelegate eventSQLListMachinesError;
        public event BackupTypesListCompleteDelegate eventListBackuptTypesComplete;
        public event BackupTypesListErrorDelegeate eventListBackupTypesError;
        public event DatabasesListCompleteDelegate eventListDatabasesComplete;
        public event BackupTypesListErrorDelegeate eventListDatabasesError;

        public class MachineItem
        {
            public string Name;
            public string GUID;

            public override string ToString()
            {
                return Name;
            }
        }

        public void GetServerURL(UserInfo userInfo)
        {
            BrowserManage browser = new BrowserManage();
            browser.eventServerURLComplete += serverURL => eventSQLServerURLComplete(serverURL);
            browser.eventServerURLError += code => eventSQLServerURLError(code);
            browser.GetServerURL(userInfo);
        }

        public void GetSQLMachines(UserInfo userInfo)
        {
            BrowserManage browser = new BrowserManage();
            browser.eventListMachinesError += code => eventSQLListMachinesError(code);
            browser.eventListMachinesComplete += (machines, planInfo) => eventSQLListMachinesComplete(
                machines.Where(m => m.HasSQLBackups).Select(m => new MachineItem { Name = m.Name, GUID = m.GUID }).ToList());
            browser.GetMachines(userInfo);
        }

        /// <summary>
        /// Asks the server for the backed-up databases of the machine userInfo.GUID, each with its
        /// backup points.
        /// </summary>
        public void GetDatabases(UserInfo userInfo)
        {
            XmlNode xMessage;
            DalvoniaErrorCodes code = MetaFunctionHandler.Call(userInfo.Server, out xMessage, "Action", "ListDatabases", "AccountEmail", userInfo.UserName,
                "AccountPassWord", userInfo.Password, "GUID", userInfo.GUID);
            if (code != DalvoniaErrorCodes.Success)
            {
                eventListDatabasesError(code);
                return;
            }
            XmlSerializer serializer = new XmlSerializer(typeof(Databases));
            eventListDatabasesComplete(xMessage.SelectNodes("Databases/Database").Cast<XmlNode>().Select(x => (Databases)serializer.Deserialize(new XmlNodeReader(x))).ToList());
        }

        /// <summary>
        /// Asks the server for the backups of database dbName in SQL job jobId that restore it to
        /// selectedTime; each reply element becomes one Databases.TimelineSelection.
        /// </summary>
        public void GetBackupTypesToView(UserInfo userInfo, bool bIsColdStorage, DateTime selectedTime, string jobId, string dbName)
        {
            XmlNode xMessage;
            DalvoniaErrorCodes code = MetaFunctionHandler.Call(userInfo.Server, out xMessage, "Action", "ListBackupTypes", "AccountEmail", userInfo.UserName,
                "AccountPassWord", userInfo.Password, "GUID", userInfo.GUID, "JobID", jobId, "DatabaseName", dbName, "SelectedTime", selectedTime.ToFileTimeUtc().ToString());
            if (code != DalvoniaErrorCodes.Success)
            {
                eventListBackupTypesError(code);
                return;
            }
            ArrayList backupTypes = new ArrayList();
            XmlSerializer serializer = new XmlSerializer(typeof(Databases.TimelineSelection));
            foreach (XmlNode xBackup in xMessage.SelectNodes("TimelineSelection"))
                backupTypes.Add(serializer.Deserialize(new XmlNodeReader(xBackup)));
            eventListBackuptTypesComplete(backupTypes, bIsColdStorage);
        }
    }
}
