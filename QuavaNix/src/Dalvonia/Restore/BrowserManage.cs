using System;
using System.Collections.Generic;
using System.Xml;
using Dalvonia.CommonTypes;
using DalvoniaSharedLib;
using GetFilesAndFolders;

namespace Dalvonia.Restore
{
    /// <summary>
    /// Sign-in side of the restore browser: finds the account's server and lists its machines.
    /// Both calls block, so callers run them on worker threads; the events fire on that thread.
    /// </summary>
    public class BrowserManage
    {
        public delegate void ServerURLCompleteDelegate(string serverURL);
        public delegate void ServerURLErrorDelegate(DalvoniaErrorCodes code);
        public delegate void MachinesListCompleteDelegate(List<MachineItem> machines, PlanInfo planInfo);
        public delegate void MachinesListErrorDelegate(DalvoniaErrorCodes code);

        public event ServerURLCompleteDelegate eventServerURLComplete;
        public event ServerURLErrorDelegate eventServerURLError;
        public event MachinesListCompleteDelegate eventListMachinesComplete;
        public event MachinesListErrorDelegate eventListMachinesError;

        public class MachineItem
        {
            public string Name;
            public string GUID;
            public bool HasSQLBackups;
            public MachineInfo.MachineFlags MachineFlags;
            public MachineInfo.MachineStatusFlags MachineStatus;
            public MachineInfo.MachineSubType MachineSubType;
            public Dictionary<RestoreOptions.MachinePaths, string> MachinePaths = new Dictionary<RestoreOptions.MachinePaths, string>();

            public bool isMobile()
            {
                return MachineSubType == MachineInfo.MachineSubType.Mobile;
            }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// What the ListMachines reply says of the account's plan.
        /// </summary>
        public class PlanInfo
        {
            public bool IsDBBackupEnabled;
        }

        public void GetServerURL(UserInfo userInfo)
        {
            XmlNode xMessage;
            DalvoniaErrorCodes code = MetaFunctionHandler.Call(null, out xMessage, "Action", "GetServerURL", "AccountEmail", userInfo.UserName);
            if (code == DalvoniaErrorCodes.Success)
                eventServerURLComplete(xMessage.SelectSingleNode("ServerURL").InnerText);
            else
                eventServerURLError(code);
        }

        /// <summary>
        /// Lists the machines on userInfo.Server. On success the account's online settings are
        /// loaded before eventListMachinesComplete is raised.
        /// </summary>
        public void GetMachines(UserInfo userInfo)
        {
            ListMachines listMachines = new ListMachines();
            listMachines.ServerURL = userInfo.Server;
            listMachines.SetSettings(Settings.GetInstance());
            listMachines.isManualLogin(userInfo.IsManualLogin);
            listMachines.OnlineHandlerErrorEvent += (code, message) => eventListMachinesError(code);
            listMachines.OnlineHandlerActionCompleteEvent += response => ListMachinesComplete(userInfo, response);
            listMachines.vSendOnlineHandlerRequest(new MachineInfo { AccountEmail = userInfo.UserName, AccountPassWord = userInfo.Password });
        }

        private void ListMachinesComplete(UserInfo userInfo, string sXmlResponse)
        {
            List<MachineItem> machines = new List<MachineItem>();
            PlanInfo planInfo = new PlanInfo();
            try
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(sXmlResponse);
                // ListMachines passes InvalidCredentials (without BlockedUser) through as a result.
                XmlNode xError = xdoc.SelectSingleNode("/OnlineApi/Response/ErrorCode");
                if (xError != null && Convert.ToInt32(xError.InnerText) == (int)DalvoniaErrorCodes.InvalidCredentials)
                {
                    eventListMachinesError(DalvoniaErrorCodes.InvalidCredentials);
                    return;
                }
                foreach (XmlElement xMachine in xdoc.SelectNodes("/OnlineApi/Response/Message/Machines/Machine"))
                {
                    machines.Add(new MachineItem
                    {
                        Name = xMachine.GetAttribute("Name"),
                        GUID = xMachine.GetAttribute("GUID"),
                        HasSQLBackups = xMachine.GetAttribute("SQL") == "1",
                        MachineFlags = (MachineInfo.MachineFlags)Convert.ToInt64(xMachine.GetAttribute("Flags")),
                        MachineStatus = (MachineInfo.MachineStatusFlags)Convert.ToInt32(xMachine.GetAttribute("Status")),
                        MachineSubType = (MachineInfo.MachineSubType)Convert.ToInt32(xMachine.GetAttribute("SubType"))
                    });
                }
                planInfo.IsDBBackupEnabled = ((XmlElement)xdoc.SelectSingleNode("/OnlineApi/Response/Message/Plan")).GetAttribute("DBBackup") == "1";
                Settings.GetInstance().LoadOnlineSettings(userInfo.UserName, userInfo.Password, "", "", "", "", "");
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("ListMachinesComplete", ex);
                eventListMachinesError(DalvoniaErrorCodes.ClientException);
                return;
            }
            eventListMachinesComplete(machines, planInfo);
        }
    }
}
