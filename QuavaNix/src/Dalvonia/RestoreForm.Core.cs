using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Dalvonia.Restore;
using DalvoniaSharedLib;

namespace Dalvonia
{
    public partial class RestoreForm
    {
        BrowserManage browserManager;
        SQLBrowserManager sqlbrowserManager;
        bool AuthIdle = true;

        public RestoreForm()
        {
            InitializeComponent();
            _ThisForm = this;
            Text = GHelper.GetResourceString("IDS_RESTORE_APP_TITLE", true);

            browserManager = new BrowserManage();
            browserManager.eventServerURLComplete += browserManager_eventServerURLComplete;
            browserManager.eventServerURLError += browserManager_eventServerURLError;
            browserManager.eventListMachinesComplete += (machines, plan) => BeginInvoke(new UpdateMachinesListDel(UpdateMachinesList), machines, plan);
            browserManager.eventListMachinesError += browserManager_eventServerURLError;
            sqlbrowserManager = new SQLBrowserManager();
            sqlbrowserManager.eventSQLServerURLComplete += sqlbrowserManager_eventSQLServerURLComplete;
            sqlbrowserManager.eventSQLServerURLError += sqlbrowserManager_eventSQLServerURLError;
            sqlbrowserManager.eventSQLListMachinesComplete += machines => BeginInvoke(new SQLUpdateMachinesListDel(SQLUpdateMachinesList), machines);
            sqlbrowserManager.eventSQLListMachinesError += sqlbrowserManager_eventSQLServerURLError;

            InitializeAuthPanel();
            IntializeRestoreOptionsPanel();
            LoadBrowseColors();
            InitializeBrowsePanel();
            LoadProgressColors();
            LoadFinishColors();
            InitializeSQLPanels();
            // No page comes before the first sign-in, so Back closes the window.
            btnAuthBack.Tag = 1;
            GotoPage(Pages.PageAuth);
        }

        static void DummyFunction()
        {
        }

        void GotoPage(Pages page)
        {
            if (InvokeRequired)
            {
                Invoke(new GotoPageDel(GotoPage), page);
                return;
            }
            for (int i = 0; i < _pages.Length; i++)
                _pages[i].Visible = i == (int)page;
            _CurrentPage = page;
        }

        void GetServerURL()
        {
            _ServerURLThread = new Thread(() => browserManager.GetServerURL(_UserInfo)) { Name = "ServerURL", IsBackground = true };
            _ServerURLThread.Start();
        }

        void GetMachines()
        {
            _GetMachinesThread = new Thread(() => browserManager.GetMachines(_UserInfo)) { Name = "GetMachines", IsBackground = true };
            _GetMachinesThread.Start();
        }

        void GetSQLMachines()
        {
            _GetSQLMachinesThread = new Thread(() => sqlbrowserManager.GetSQLMachines(_UserInfo)) { Name = "GetSQLMachines", IsBackground = true };
            _GetSQLMachinesThread.Start();
        }

        /// <summary>
        /// Signed in: the account's machines fill the list and the wizard moves on.
        /// </summary>
        void UpdateMachinesList(List<BrowserManage.MachineItem> Machines, BrowserManage.PlanInfo PlanInfo)
        {
            MachinesCBox.Items.Clear();
            MachinesCBox.Items.AddRange(Machines.ToArray());
            if (Machines.Count > 0)
            {
                _CurrentMachine = Machines[0];
                MachinesCBox.SelectedIndex = 0;
            }
            SetAuthIdleState();
            // Without database backup the account restores files only; otherwise the restore-type page chooses.
            bool bDBBackup = Settings.GetInstance()._OnlineSettings.IsDBBackupEnabled();
            if (!bDBBackup)
                FilesRestore = true;
            GotoPage(bDBBackup ? Pages.PageResType : Pages.PageBrowse);
        }

        void SQLUpdateMachinesList(List<SQLBrowserManager.MachineItem> Machines)
        {
            cmbMachines.Items.Clear();
            cmbMachines.Items.AddRange(Machines.ToArray());
            if (Machines.Count > 0)
            {
                _SQLCurrentMachine = Machines[0];
                cmbMachines.SelectedIndex = 0;
            }
            SetAuthIdleState();
        }

        void ListMachinesErrorHandler(DalvoniaErrorCodes code)
        {
            GHelper.GMessageBox(GetSignInErrorString(code), GHelper.GetResourceString("APP_TITLE", true), MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
            SetAuthIdleState();
        }

        void SQLListMachinesErrorHandler(DalvoniaErrorCodes code)
        {
            ListMachinesErrorHandler(code);
        }

        /// <summary>
        /// The message for a sign-in error: the restore's text for the code, but for the two codes
        /// only sign-in raises (a blocked user, a failed server lookup).
        /// </summary>
        string GetSignInErrorString(DalvoniaErrorCodes code)
        {
            if (code == DalvoniaErrorCodes.BlockedUser)
                return GHelper.GetResourceString("IDS_ERR_USER_SUSPENDED", true);
            return GetRestoreErrorString(code == DalvoniaErrorCodes.LookupFailed ? DalvoniaErrorCodes.ERR_ONLINE_AUTHENTICATION : code);
        }
    }
}
