/*
 * Holds the restore form's shared state, nested types and delegate signatures, plus the step that
 * takes the user from the SQL database grid to the SQL restore options page. When Next is clicked,
 * each checked grid row becomes current in turn. The database name is read from the third
 * '/'-separated part of its DatabaseName cell, and its timeline selections go into
 * DicRestoreCriteria. They come either from ListOfDatabasesAndTheirBackups, keyed by row index, or
 * from a blocking background fetch whose callback, RetrieveDefaultBackups, adds the entry. The
 * destination controls are then laid out for a local or remote server and the options page is
 * shown.
 */
namespace Dalvonia
{
   using GetFilesAndFolders;
   using Microsoft.Win32;
   using Restore;
   using System;
   using System.Collections;
   using System.Collections.Generic;
   using System.Drawing;
   using System.Drawing.Drawing2D;
   using System.Linq;
   using System.Security;
   using System.Security.AccessControl;
   using System.Security.Principal;
   using System.Threading;
   using System.Timers;
   using System.Windows.Forms;
   using System.Xml.Schema;
   using Dalvonia.CommonTypes;
   using QuavaNix;

   public partial class RestoreForm : Form
   {
        /// <summary>
        /// These lock objects are static, so every instance of the form shares them; none of them
        /// is taken in the code here.
        /// </summary>
        private static readonly object LockProgress = new object();
        private static readonly object SpeedLock = new object();
        private static readonly object FailedCountLock = new object();
        private static readonly object FinishedCountLock = new object();
        private static readonly object DownloadFinishLock = new object();

        public static bool FilesRestore = true;
        /// <summary>
        /// Keyed by grid row index and read with dgvDatabases.CurrentRow.Index, so each checked row
        /// needs an entry at its index or the indexer throws KeyNotFoundException.
        /// </summary>
        public static Dictionary<int, Databases> ListOfDatabasesAndTheirBackups = new Dictionary<int, Databases>();
        /// <summary>
        /// Keyed by the database name that GetDatabaseInfo returns. It is cleared and refilled on
        /// each Next click, and Add throws ArgumentException if two checked rows give the same
        /// name.
        /// </summary>
        public static Dictionary<string, List<Databases.TimelineSelection>> DicRestoreCriteria = new Dictionary<string, List<Databases.TimelineSelection>>();
        #region Cache to list view
        /// <summary>
        /// Pairs a folder path with its files, held in an untyped ArrayList.
        /// </summary>
        class CacheItems
        {
            public string FolderPath;
            public ArrayList files;
        }

        /// <summary>
        /// Orders MyListViewItem rows for a list view sort by one column and direction; the default
        /// constructor sorts column 0 ascending.
        /// </summary>
        private class ListViewItemComparer : IComparer
        {
            CaseInsensitiveComparer ObjectCompare = new CaseInsensitiveComparer();
            private int col;
            private SortOrder order;
            public ListViewItemComparer()
            {
                col = 0;
                order = SortOrder.Ascending;
            }
            public ListViewItemComparer(int column, SortOrder order)
            {
                col = column;
                this.order = order;
            }
            /// <summary>
            /// Compares in three tiers: special items before others, then folders before files,
            /// then the column value. Descending negates every tier, so special items and folders
            /// end up at the bottom. SortOrder.None makes every pair equal.
            /// </summary>
            public int Compare(object x, object y)
            {
                int returnVal = 0;

                DalvoniaListViewLib.MyListViewItem itemX = (DalvoniaListViewLib.MyListViewItem)x;
                DalvoniaListViewLib.MyListViewItem itemY = (DalvoniaListViewLib.MyListViewItem)y;

                //Sorting Special items to be above all
                if (itemX.IsSpecial != itemY.IsSpecial)
                {
                    // Reached only when exactly one of the two is special.
                    if (itemX.IsSpecial)
                    {
                        if (order == SortOrder.Ascending) return -1;
                        else if (order == SortOrder.Descending) return 1;
                        else return 0;
                    }
                    else if (itemY.IsSpecial)
                    {
                        if (order == SortOrder.Ascending) return 1;
                        else if (order == SortOrder.Descending) return -1;
                        else return 0;
                    }
                    else
                        return 0;
                }

                //Sorting folders to be above files
                if (itemX.IsFolder != itemY.IsFolder)
                {
                    if (itemX.IsFolder)
                    {
                        if (order == SortOrder.Ascending) return -1;
                        else if (order == SortOrder.Descending) return 1;
                        else return 0;
                    }
                    else if (itemY.IsFolder)
                    {
                        if (order == SortOrder.Ascending) return 1;
                        else if (order == SortOrder.Descending) return -1;
                        else return 0;
                    }
                    else
                        return 0;
                }

                //Actual comparison of items including number and strings
                string xValue = (string)itemX.SubItems[col].Tag;
                // A string Tag wins over the visible Text, so a sub-item can sort by a raw value
                // while showing formatted text. A Tag that is not a string makes the cast throw.
                if (xValue == null)
                    xValue = itemX.SubItems[col].Text;
                string yValue = (string)itemY.SubItems[col].Tag;
                if (yValue == null)
                    yValue = itemY.SubItems[col].Text;

                //Checking to see if string-data can be converted to number
                ulong xNumber;
                // Both values must parse as unsigned integers for a numeric compare. For example,
                // "9" and "10" compare as 9 < 10, whereas as strings "10" comes first.
                bool xIsNumeric = ulong.TryParse(xValue, out xNumber);
                ulong yNumber;
                bool yIsNumeric = ulong.TryParse(yValue, out yNumber);

                //Actual comparisons
                if (xIsNumeric && yIsNumeric)//is a number
                {
                    // The boxed ulongs are compared through their IComparable implementation.
                    returnVal = ObjectCompare.Compare(xNumber, yNumber);
                }
                else//is a string
                {
                    // Used when either side is not a number, such as "10" against "abc"; the
                    // comparison ignores case.
                    returnVal = ObjectCompare.Compare(xValue, yValue);
                }


                //Descending is just the inverse of ascending
                if (order == SortOrder.Ascending)
                    return returnVal;
                else if (order == SortOrder.Descending)
                    return -returnVal;
                else
                    return 0;
            }
        }

        #endregion

        #region Pages and presets
        /// <summary>
        /// Explicit int values give each wizard page a fixed number; GotoPage takes these values.
        /// </summary>
        public enum Pages : int
        {
            PageAuth = 0,
            PageResType = 1,
            PageBrowse = 2,
            PageOption = 3,
            PageResSQL = 4,
            PageResSQLOptions = 5,
            PageProgress = 6,
            PageFinish = 7,
        }

        /// <summary>
        /// Holds login details and a restore-and-continue flag for a preset restore.
        /// </summary>
        public class RestorePreset
        {

            public string Email;
            public string Password;
            public bool IsRestoreAndContinue;

        }
        #endregion
        /// <summary>
        /// Callback signatures for the form. For example, BackupTypesError wraps
        /// ListDatabasesErrorHandler in a ListDatabasesErrorDelegate to post it to the form's
        /// thread with BeginInvoke.
        /// </summary>
        public delegate void AbortBackupDelegate();

        private delegate void AbortCSJobDelegate(bool bHide);

        private delegate void AbortRestoreDelegate();

        private delegate void AddItemCallback(object o);

        private delegate void ComputeProgressDelegate(object[] obj);

        private delegate void DownloadErrorHandlerDelegate(object[] param);

        private delegate void FinalizeRestoreDelegate();

        private delegate void FinishDelegate();

        public delegate bool ForceCloseUIDel(bool bAbortedByUser, bool bForceInvoke);

        private delegate void ForceSortDelegate();

        private delegate void GotoPageDel(Pages page);

        private delegate void HideNonBlock();

        private delegate void LisMachinesErrorDelegate(DalvoniaSharedLib.DalvoniaErrorCodes code);

        private delegate void ListDatabasesErrorDelegate(DalvoniaSharedLib.DalvoniaErrorCodes code);

        private delegate void ListFilesErrorDelegate(DalvoniaSharedLib.DalvoniaErrorCodes code);

        /// <summary>
        /// Members take the implicit values 0, 1 and 2 in declared order.
        /// </summary>
        private enum ProcessDPIAwareness
        {
            ProcessDPIUnaware,
            ProcessSystemDPIAware,
            ProcessPerMonitorDPIAware
        }

        private delegate void RefreshStateDelegate();

        private delegate void RefreshViewDelegate();

        public delegate void RestoreCompletedDelegate();

        public delegate void RestoreStartedDelegate();

        public delegate void ResumeBackupDelegate();

        private delegate void SQLListMachinesErrorDelegate(DalvoniaSharedLib.DalvoniaErrorCodes code);

        private delegate void SQLUpdateMachinesListDel(List<SQLBrowserManager.MachineItem> Machines);

        private delegate void SetBrowseIdleStateDelegate();

        private delegate void SetBrowserWorkingStateDelegate();

        private delegate void SetCSCalculatingDelegate();

        private delegate void SetCSIdleDelegate();

        private delegate void SetSQLBrowseIdleStateDelegate();

        private delegate void SetSQLBrowserWorkingStateDelegate();

        private delegate void SetSQLOptionsBrowseIdleStateDelegate();

        private delegate void SetSQLOptionsBrowserWorkingStateDelegate();

        private delegate void ShowLogDelegate();

        private delegate void ShowNonBlockDel(string message, int LinkId, string LinkText);

        private delegate void ShowOriginalDestinationRootErrorDelegate(string Drive);

        private delegate bool ShowPendingCSJobsDelegate();

        private delegate void ShowSQLException(string msg);

        private delegate void SwitchToAuthenticationIdleStateDelegate();

        private delegate void SwitchToAuthenticationWorkingStateDelegate();

        private delegate void UpdateDatabasesListDel(object[] args);

        private delegate void UpdateFilesListDel(object[] args);

        private delegate void UpdateMachinesListDel(List<BrowserManage.MachineItem> Machines, BrowserManage.PlanInfo PlanInfo);

        private delegate void UpdateProgressDel(object[] args);

        private delegate void VoidIntDelegate(int n, bool b);

        private delegate void WorkAreaCheckDelegate(object sender, ElapsedEventArgs e);

        /// <summary>
        /// Column positions in dgvDatabases, used to cast cells to their check box or link type;
        /// JobID is read only by name.
        /// </summary>
        private enum enumDGServerDBsIndex
        {
            Checked = 0,
            DatabaseName = 1,
            LastBackup = 2,
            SelectedTime = 3,
            PointInTime = 4
        }

        public delegate int getCurrentItemCallBack(object LV);

        public delegate bool getIndeterminedItemCallBack(int ItemsCount);

        private delegate void t_TransitionCompletedEventDelegate(object sender, Transitions.Transition.Args e);

        /// <summary>
        /// Validates the checked databases, collects restore criteria for each one, then shows the
        /// options page. Any early return leaves the user on the current page.
        /// </summary>
        private void btnSQLRestoreOptionsNext_Click(Object sender, MouseEventArgs e)
        {
            // This first pass only checks whether at least one row is checked.
            bool found_checked = false;
            foreach (DataGridViewRow row in dgvDatabases.Rows)
            {
                if (Convert.ToBoolean(((DataGridViewCheckBoxCell)row.Cells[(int)enumDGServerDBsIndex.Checked]).Value) == true)
                {
                    found_checked = true;
                    break;
                }
            }
            if (!found_checked)
            {
                GHelper.GMessageBox(GHelper.GetResourceString("BACKUP_DATABASE_ERROR", true),
                                       GHelper.GetResourceString("APP_TITLE", true), MessageBoxButtons.OK,
                                       MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);

                return;
            }

            // Emptied before refilling so that entries from an earlier click cannot linger.
            DicRestoreCriteria.Clear();

            if (dgvDatabases.Rows.Count == 0 || dgvDatabases.Rows == null)
            {
                return;
            }

            // Each checked database in turn becomes the current row.
            foreach (DataGridViewRow row in dgvDatabases.Rows)
            {
            if (!Convert.ToBoolean(((DataGridViewCheckBoxCell)row.Cells[(int)enumDGServerDBsIndex.Checked]).Value))
                continue;
            // Setting CurrentCell moves CurrentRow to this row, and both GetDatabaseInfo and the
            // index lookup below read CurrentRow.
            dgvDatabases.CurrentCell = row.Cells[(int)enumDGServerDBsIndex.DatabaseName];
            // A name GetDatabaseInfo cannot read has already sent the user back with its message.
            string sDatabase = GetDatabaseInfo(dgvDatabases);
            if (sDatabase == null)
                return;
            // A selection already stored for this row is used as is, with no fetch.
            if (ListOfDatabasesAndTheirBackups[dgvDatabases.CurrentRow.Index].ListTimelineSelection != null)
            {
                DicRestoreCriteria.Add(sDatabase, ListOfDatabasesAndTheirBackups[dgvDatabases.CurrentRow.Index].ListTimelineSelection);
            }
            else
            {
                // RetrieveDefaultBackups adds the entry to DicRestoreCriteria when the fetch
                // completes, before the next checked row is taken.
                // Only one fetch thread runs at a time; a click while one is still alive starts no
                // new fetch.
                if (_FetchBackupTypesThread == null || !_FetchBackupTypesThread.IsAlive)
                {
                    // The fetch reads the time, job and name cells of SelectedRows[0], not of the
                    // loop's row.
                    _FetchBackupTypesThread = new Thread(() => sqlbrowserManager.GetBackupTypesToView(_UserInfo, false, Convert.ToDateTime(dgvDatabases.SelectedRows[0].Cells["SelectedTime"].Value), Convert.ToString(dgvDatabases.SelectedRows[0].Cells["JobID"].Value), Convert.ToString(dgvDatabases.SelectedRows[0].Cells["DatabaseName"].Value)));
                    _FetchBackupTypesThread.Name = "DefaultBackups";
                    _FetchBackupTypesThread.Start();
                    // Join blocks the form's thread until the fetch returns, so
                    // RetrieveDefaultBackups has either added the entry or not before the
                    // ContainsKey check.
                    _FetchBackupTypesThread.Join();
                    // A failed fetch added no entry: BackupTypesError shows why, and the page stays.
                    if (!DicRestoreCriteria.ContainsKey(sDatabase))
                        return;
                }
            }
            }
            // Local means the first selected row's name contains this machine's name;
            // String.Contains is an ordinal, case-sensitive substring test.
            if (((string)dgvDatabases.SelectedRows[0].Cells[(int)enumDGServerDBsIndex.DatabaseName].Value).Contains(Environment.MachineName))
            {
                IsLocal = true;
            }
            else
            {
                IsLocal = false;
            }

            // For a local server, both the local-drive choice and the manual path are offered.
            if (IsLocal)
            {
                rbLocalPathRestore.Visible = true;
                lblDLocation.Visible = true;
                cmbLocalDrivesRestore.Visible = true;
                cmbLocalDrivesRestore.Enabled = true;
                rbManualPathRestore.Visible = true;
                lblManualPathRestore.Visible = true;
                txtManualPathRestore.Visible = true;

                // The manual path row is placed at y 540, below the drive controls, with its text
                // box disabled.
                lblManualPathRestore.Location = new Point(62, 540);
                txtManualPathRestore.Top = lblManualPathRestore.Top;

                txtManualPathRestore.Enabled = false;
            }
            else
            {
                // For a remote server, only the manual path is offered, moved up to y 487 and
                // enabled.
                lblManualPathRestore.Enabled = true;
                txtManualPathRestore.Enabled = true;
                rbLocalPathRestore.Visible = false;
                lblDLocation.Visible = false;
                cmbLocalDrivesRestore.Visible = false;
                cmbLocalDrivesRestore.Enabled = false;
                rbManualPathRestore.Visible = false;
                lblManualPathRestore.Visible = true;
                txtManualPathRestore.Visible = true;
                lblManualPathRestore.Location = new Point(62, 487);
                txtManualPathRestore.Top = lblManualPathRestore.Top;
            }

            // The panel is raised before GotoPage switches to the options page.
            pnlSQLRestoreOptions.BringToFront();
            GotoPage(Pages.PageResSQLOptions);
        }

        /// <summary>
        /// Posting with BeginInvoke lets the fetch thread report an error without blocking. The
        /// handler runs once the form's thread processes messages again.
        /// </summary>
        private void BackupTypesError(DalvoniaSharedLib.DalvoniaErrorCodes code)
        {
            BeginInvoke(new ListDatabasesErrorDelegate(ListDatabasesErrorHandler), code);
        }

        /// <summary>
        /// Copies the fetched timeline selections into a typed list and stores them under the
        /// current row's database name. An empty fetch still stores an empty list, so the Next
        /// handler's ContainsKey check passes.
        /// </summary>
        public void RetrieveDefaultBackups(ArrayList backuptypes, bool bIsColdStorage)
        {
            var tResult = new List<Databases.TimelineSelection>();
            if (backuptypes.Count > 0)
            {
                // Each element is cast to TimelineSelection, and any other element type throws
                // InvalidCastException.
                foreach (Databases.TimelineSelection dTmln in backuptypes)
                {
                    tResult.Add(dTmln);
                }

            }
            // The key comes from the grid's current row, so this relies on CurrentRow still being
            // the row the Next handler is processing. If GetDatabaseInfo returns null, Add throws
            // ArgumentNullException.
            DicRestoreCriteria.Add(GetDatabaseInfo(dgvDatabases), tResult);
        }

        /// <summary>
        /// Returns the third '/'-separated part of the current row's DatabaseName; for example,
        /// "x/y/z" gives "z".
        /// </summary>
        private string GetDatabaseInfo(DataGridView sqlData)
        {
            try
            {
                string[] DatabaseInfo = sqlData.CurrentRow.Cells["DatabaseName"].Value.ToString().Split('/');
                return DatabaseInfo[2];//it starts from 0
            }
            catch (Exception ex)
            {
                // A value with fewer than three parts, or a missing cell value, lands here. The
                // error is logged, the wizard goes back to the database page, a message is shown
                // and null is returned.
                CoreStaticMembers.ologger.LogException(ex.Message, ex);
                GotoPage(Pages.PageResSQL);
                GHelper.GMessageBox("There were no files to restore", GHelper.GetResourceString("APP_TITLE", true),
                                   MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                return null;
            }
        }

        /// <summary>
        /// A click on a row's check box checks or unchecks it. Every row's point-in-time link is
        /// reset to the default blue, then the clicked row's link is drawn white.
        /// </summary>
        private void dgvDatabases_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Returns early when the grid has no rows.
            if (dgvDatabases.Rows.Count == 0 || dgvDatabases.Rows == null)
            {
                return;
            }
            // Every row's point-in-time link is first reset to the default blue, so only one row's
            // link stays white.
            foreach (DataGridViewRow row in dgvDatabases.Rows)
            {
                ((DataGridViewLinkCell)row.Cells[(int)enumDGServerDBsIndex.PointInTime]).LinkColor = Color.FromArgb(0, 114, 198);
                ((DataGridViewLinkCell)row.Cells[(int)enumDGServerDBsIndex.PointInTime]).VisitedLinkColor = Color.FromArgb(0, 114, 198);
            }
            // Only a click in the Checked column flips the box, using the current row's value;
            // clicks elsewhere just move the white highlight.
            if (e.ColumnIndex == (int)enumDGServerDBsIndex.Checked)
                ((DataGridViewCheckBoxCell)dgvDatabases.CurrentRow.Cells[(int)enumDGServerDBsIndex.Checked]).Value = !Convert.ToBoolean(dgvDatabases.CurrentRow.Cells[(int)enumDGServerDBsIndex.Checked].Value);
            ((DataGridViewLinkCell)dgvDatabases.CurrentRow.Cells[(int)enumDGServerDBsIndex.PointInTime]).LinkColor = Color.FromArgb(255, 255, 255);
            ((DataGridViewLinkCell)dgvDatabases.CurrentRow.Cells[(int)enumDGServerDBsIndex.PointInTime]).VisitedLinkColor = Color.FromArgb(255, 255, 255);
        }

        /// <summary>
        /// Byte counts last seen for download, copy and database restore progress, all starting at
        /// zero.
        /// </summary>
        private class ProgressBytes
        {
            public ulong LastDownloadProgress;
            public ulong LastCopyProgress;
            public ulong LastDBRestoreProgress;

            public ProgressBytes()
            {
                LastCopyProgress = 0;
                LastDownloadProgress = 0;
                LastDBRestoreProgress = 0;
            }
        }
    }
}
