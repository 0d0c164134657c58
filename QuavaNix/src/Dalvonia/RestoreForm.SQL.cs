using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Dalvonia.CommonTypes;
using Dalvonia.Restore;
using Dalvonia.Theme;
using DalvoniaSharedLib;
using Microsoft.Win32;

namespace Dalvonia
{
    /// <summary>
    /// The SQL Server restore pages: a machine's backed-up databases with their backup points, the
    /// SQL options, and the RESTORE statements sent to the instance named for the restore.
    /// </summary>
    public partial class RestoreForm
    {
        /// <summary>
        /// The SQL Server error that ended the last database restore, shown on the finish page.
        /// </summary>
        string _sSQLRestoreError;

        void InitializeSQLPanels()
        {
            Func<string, string> text = key => GHelper.GetResourceString(key, true);
            lblSQLRestoreTitle.Text = lblSQLRestoreOptionsTitle.Text = text("RESTORE_TITLE");
            lblPCName.Text = text("IDS_BROWSE_COMPUTER");
            btnRefresh2.Text = text("IDS_REFRESH");
            lblSQLDBTitle.Text = text("IDS_SQL_CHOOSE_DATABASES");
            Select.HeaderText = "";
            DatabaseName.HeaderText = text("IDS_SQL_DATABASE");
            LastBackup.HeaderText = text("IDS_SQL_LAST_BACKUP");
            SelectedTime.HeaderText = text("IDS_SQL_SELECTED_TIME");
            Timeline.HeaderText = text("IDS_SQL_POINT_IN_TIME");
            LastBackup.DefaultCellStyle.Format = SelectedTime.DefaultCellStyle.Format = "g";
            // The check boxes change only through dgvDatabases_CellClick.
            Select.ReadOnly = true;
            lblSQLRestoreOptions.Text = text("RESTORE_OPTIONS_TITLE");
            ckbSQLOverwrite.Text = text("IDS_SQL_OVERWRITE");
            ckbSQLPreserve.Text = text("IDS_SQL_PRESERVE");
            ckbSQLRestrict.Text = text("IDS_SQL_RESTRICT");
            lblRecoveryState.Text = text("IDS_SQL_RECOVERY_STATE");
            cmbRecoveryState.Items.AddRange(new object[] { text("IDS_SQL_RECOVERY"), text("IDS_SQL_NORECOVERY"), text("IDS_SQL_STANDBY") });
            cmbRecoveryState.SelectedIndex = 0;
            lblStandby.Text = text("IDS_SQL_STANDBY_FILE");
            lblTaillogBackup.Text = text("IDS_SQL_TAILLOG_TITLE");
            ckbTaillogRestore.Text = text("IDS_SQL_TAILLOG");
            ckbTaillogNoRecovery.Text = text("IDS_SQL_TAILLOG_NORECOVERY");
            lblBackupFile.Text = text("IDS_SQL_BACKUP_FILE");
            ckbDeleteAfterRestore.Text = text("IDS_SQL_DELETE_AFTER_RESTORE");
            label1.Text = text("IDS_SQL_DOWNLOAD_LOCATION");
            lblDLocation.Text = text("IDS_SQL_LOCAL_DRIVE");
            lblManualPathRestore.Text = text("IDS_SQL_FOLDER");
            btnBrowseStandbyFile.Text = btnBrowseBackupFile.Text = text("RESTORE_BTN_BROWSE");
            btnSQLRestoreBack.Text = btnSQLRestoreOptionsBack.Text = text("BTN_BACK");
            btnSQLRestoreNext.Text = text("BTN_NEXT");
            btnSQLRestoreOptionsDone.Text = text("IDS_SQL_DONE");
            btnSQLRestoreBack.Image = btnSQLRestoreOptionsBack.Image = (Image)GHelper.GetResourceImage("IMG_BACK", this);
            btnSQLRestoreNext.Image = btnSQLRestoreOptionsDone.Image = (Image)GHelper.GetResourceImage("IMG_NEXT", this);
            btnSQLRestoreNext.TextImageRelation = btnSQLRestoreOptionsDone.TextImageRelation = TextImageRelation.TextBeforeImage;
            imgSQLLoader.Image = pictureBox1.Image = (Image)GHelper.GetResourceImage("RESTORE_LOADER", this);
            pnlSQLLoader.BringToFront();
            pnlSQLOptionsLoader.BringToFront();
            cmbLocalDrivesRestore.Items.AddRange(DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed).Select(d => (object)d.Name).ToArray());
            if (cmbLocalDrivesRestore.Items.Count > 0)
                cmbLocalDrivesRestore.SelectedIndex = 0;
            rbLocalPathRestore.Checked = true;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SQL Server"))
                sqlServerNames = ((key == null ? null : key.GetValue("InstalledInstances")) as string[] ?? new string[0])
                    .Select(name => name == "MSSQLSERVER" ? Environment.MachineName : Environment.MachineName + "\\" + name).ToArray();

            foreach (Panel page in new[] { pnlSQLRestore, pnlSQLRestoreOptions })
            {
                page.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
                page.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);
            }
            foreach (Panel header in new[] { pnlSQLRestoreHeader, pnlSQLRestoreOptionsHeader })
                header.BackColor = ThemeLoader.GetColor(ColorIds.PanelHeaderBackColor);
            lblSQLRestoreTitle.ForeColor = lblSQLRestoreOptionsTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PanelHeaderFontColor);
            ColorBandSQLRestore.BackColor = ColorBandSQLRestoreOptions.BackColor = ThemeLoader.GetColor(ColorIds.PanelHeaderLineColor);
            lblSQLDBTitle.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblSQLDBTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);
            dgvDatabases.BackgroundColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            foreach (Button button in new[] { btnRefresh2, btnBrowseStandbyFile, btnBrowseBackupFile })
            {
                button.BackColor = ThemeLoader.GetColor(ColorIds.ControlButtonMainColor);
                button.ForeColor = ThemeLoader.GetColor(ColorIds.ControlButtonFontColor);
                button.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.ControlButtonMouseOverColor);
                button.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.ControlButtonMouseDownColor);
            }
            // A failed database restore shows SQL Server's error there (the whole text is in the log).
            lblRestoreFinishedState.AutoEllipsis = true;
            pnlSQLRestoreFooter.BackColor = pnlSQLRestoreOptionsFooter.BackColor = ThemeLoader.GetColor(ColorIds.FooterBackColor);
            foreach (Button button in new[] { btnSQLRestoreBack, btnSQLRestoreNext, btnSQLRestoreOptionsBack, btnSQLRestoreOptionsDone })
            {
                button.ForeColor = ThemeLoader.GetColor(ColorIds.FooterFontColor);
                button.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.FooterMouseOverColor);
                button.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.FooterBackColor);
            }

            cmbMachines.SelectedIndexChanged += (s, e) => GetDatabases();
            btnRefresh2.Click += (s, e) => GetDatabases();
            dgvDatabases.CellContentClick += dgvDatabases_CellContentClick;
            // The current row's link is drawn white, also when Next makes each checked row current.
            dgvDatabases.SelectionChanged += (s, e) =>
            {
                if (dgvDatabases.CurrentRow != null)
                    dgvDatabases_CellClick(s, new DataGridViewCellEventArgs((int)enumDGServerDBsIndex.DatabaseName, dgvDatabases.CurrentRow.Index));
            };
            // The SQL calls go to _UserInfo.GUID, the SQL machine; back on the restore-type page it is the browse page's machine again.
            btnSQLRestoreBack.Click += (s, e) => { _UserInfo.GUID = _CurrentMachine.GUID; GotoPage(Pages.PageResType); };
            btnSQLRestoreOptionsBack.Click += (s, e) => GotoPage(Pages.PageResSQL);
            btnSQLRestoreOptionsDone.Click += btnSQLRestoreOptionsDone_Click;
            btnBrowseStandbyFile.Click += (s, e) => BrowseSQLFile(txtBoxStandbyFile);
            btnBrowseBackupFile.Click += (s, e) => BrowseSQLFile(txtBoxBackupFile);
            sqlbrowserManager.eventListDatabasesComplete += databases => BeginInvoke(new UpdateDatabasesListDel(UpdateDatabasesList), new object[] { new object[] { databases } });
            sqlbrowserManager.eventListDatabasesError += code => BeginInvoke(new ListDatabasesErrorDelegate(ListDatabasesErrorHandler), code);
            sqlbrowserManager.eventListBackuptTypesComplete += new SQLBrowserManager.BackupTypesListCompleteDelegate(RetrieveDefaultBackups);
            sqlbrowserManager.eventListBackupTypesError += new SQLBrowserManager.BackupTypesListErrorDelegeate(BackupTypesError);
        }

        /// <summary>
        /// The standby and tail-log backup files are written by SQL Server: a save dialog names them.
        /// </summary>
        void BrowseSQLFile(TextBox box)
        {
            using (SaveFileDialog dialog = new SaveFileDialog { FileName = box.Text, OverwritePrompt = false })
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    box.Text = dialog.FileName;
        }

        /// <summary>
        /// Lists the backed-up databases of the machine chosen in cmbMachines on a worker thread.
        /// </summary>
        void GetDatabases()
        {
            _SQLCurrentMachine = (SQLBrowserManager.MachineItem)cmbMachines.SelectedItem;
            if (_SQLCurrentMachine == null)
                return;
            _UserInfo.GUID = _SQLCurrentMachine.GUID;
            pnlSQLLoader.Visible = true;
            _FetchDatabasesThread = new Thread(() => sqlbrowserManager.GetDatabases(_UserInfo)) { Name = "FetchDatabases", IsBackground = true };
            _FetchDatabasesThread.Start();
        }

        /// <summary>
        /// One grid row per database, and ListOfDatabasesAndTheirBackups under the row's index.
        /// </summary>
        void UpdateDatabasesList(object[] args)
        {
            List<Databases> databases = (List<Databases>)args[0];
            dgvDatabases.Rows.Clear();
            ListOfDatabasesAndTheirBackups.Clear();
            DicRestoreCriteria.Clear();
            for (int i = 0; i < databases.Count; i++)
            {
                dgvDatabases.Rows.Add(false, databases[i].Name, databases[i].LastBackup, databases[i].LastBackup, GHelper.GetResourceString("IDS_SQL_TIMELINE", true), databases[i].JobID, i);
                ListOfDatabasesAndTheirBackups[i] = databases[i];
            }
            pnlSQLLoader.Visible = false;
        }

        void ListDatabasesErrorHandler(DalvoniaErrorCodes code)
        {
            pnlSQLLoader.Visible = false;
            GHelper.GMessageBox(GetRestoreErrorString(code), GHelper.GetResourceString("APP_TITLE", true), MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// The point-in-time link lists the database's backup points, newest first; the one chosen
        /// becomes the row's selected time, and the backups that restore the database to it its
        /// ListTimelineSelection.
        /// </summary>
        void dgvDatabases_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex != (int)enumDGServerDBsIndex.PointInTime)
                return;
            ContextMenuStrip menu = new ContextMenuStrip();
            foreach (Databases.TimelineSelection point in ListOfDatabasesAndTheirBackups[e.RowIndex].Backups.OrderByDescending(b => b.Time))
            {
                menu.Items.Add(point.Time.ToString("g") + "  " + point.Type, null, (s, a) => ChooseBackupPoint(e.RowIndex, point));
            }
            menu.Show(dgvDatabases, dgvDatabases.PointToClient(Cursor.Position));
        }

        void ChooseBackupPoint(int nRow, Databases.TimelineSelection point)
        {
            Databases database = ListOfDatabasesAndTheirBackups[nRow];
            dgvDatabases.Rows[nRow].Cells[(int)enumDGServerDBsIndex.SelectedTime].Value = point.Time;
            database.ListTimelineSelection = null;
            SQLBrowserManager timeline = new SQLBrowserManager();
            timeline.eventListBackuptTypesComplete += (backups, bIsColdStorage) => database.ListTimelineSelection = backups.Cast<Databases.TimelineSelection>().ToList();
            timeline.eventListBackupTypesError += BackupTypesError;
            new Thread(() => timeline.GetBackupTypesToView(_UserInfo, false, point.Time, database.JobID, database.Name)) { Name = "Timeline", IsBackground = true }.Start();
        }

        /// <summary>
        /// Downloads the chosen backups into the folder given on the options page and restores them
        /// on the SQL Server instance named in the authentication dialog.
        /// </summary>
        void btnSQLRestoreOptionsDone_Click(object sender, EventArgs e)
        {
            string sFolder = IsLocal && rbLocalPathRestore.Checked ? cmbLocalDrivesRestore.Text : txtManualPathRestore.Text;
            if (string.IsNullOrEmpty(sFolder))
            {
                GHelper.GMessageBox(GHelper.GetResourceString("RESTORE_SPICIFY_DESTINATION_ERR", true), GHelper.GetResourceString("APP_TITLE", true), MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                return;
            }
            if (dlgAuthentication == null)
                dlgAuthentication = new Forms.SQLRunNow.ServerAuthentication(sqlServerNames);
            authDialogResult = dlgAuthentication.ShowDialog(this);
            if (authDialogResult != DialogResult.OK)
                return;

            RestoreOptions options = new RestoreOptions { RL = RestoreOptions.RestoreLocation.NewLocation, RO = RestoreOptions.ReplaceOptions.ReplaceAlways, sAlternativeLocation = sFolder };
            options.sDownloadCacheFolder = System.IO.Path.Combine(_settingsObj._DalvoniaPaths.BackupCacheDirectory, "DownloadCache") + System.IO.Path.DirectorySeparatorChar;
            Directory.CreateDirectory(options.sDownloadCacheFolder);
            PathHelper.EmptyDirectory(options.sDownloadCacheFolder);
            _restoreWorker = new RestoreWorkers { Options = options, TempServer = _UserInfo.Server };
            _restoreWorker.SetMachineInfo(new MachineInfo { AccountEmail = _UserInfo.UserName, AccountPassWord = _UserInfo.Password, MachineGUID = _UserInfo.GUID, Flags = _UserInfo.MachineFlags });
            _restoreWorker.SQLOptions.ServerName = dlgAuthentication.ServerName;
            _restoreWorker.SQLOptions.ConnectionString = dlgAuthentication.ConnectionString;
            _restoreWorker.eventWorkerCopyComplete += CopyComplete;
            _restoreWorker.eventWorkerCopyProgress += CopyProgress;
            _restoreWorker.eventWorkerXDeltaComplete += XDeltaComplete;
            _restoreWorker.eventWorkerCopyChunkComplete += CopyChunkComplete;
            _sSQLRestoreError = null;

            Dictionary<string, RestoreWorkers.RestoreMachineSQLItemInfo> SQLfilesToPopulate = new Dictionary<string, RestoreWorkers.RestoreMachineSQLItemInfo>();
            SQLfilesToPopulate[_UserInfo.GUID] = new RestoreWorkers.RestoreMachineSQLItemInfo { MachineFlags = _UserInfo.MachineFlags,
                Items = DicRestoreCriteria.Values.SelectMany(backups => backups).Select(backup => new RestoreWorkers.RestoreSQLItemInfo { Path = backup.Path }).ToList() };
            GotoPage(Pages.PageProgress);
            _startPopulationThread = new Thread(() => StartPopulation(null, SQLfilesToPopulate)) { Name = "Population", IsBackground = true };
            _startPopulationThread.Start();
        }

        /// <summary>
        /// Restores every chosen database from its downloaded backups: a tail-log backup first when
        /// asked, the full backup, the differential and the logs WITH NORECOVERY, the last one with
        /// the options page's choices. All statements are logged, then sent in order; the first
        /// SQL Server error ends the restore as failed.
        /// </summary>
        void RestoreSQLDB()
        {
            List<SqlCommand> commands = new List<SqlCommand>();
            foreach (KeyValuePair<string, List<Databases.TimelineSelection>> database in DicRestoreCriteria)
            {
                dbName = database.Key;
                if (ckbTaillogRestore.Checked)
                    commands.Add(SQLCommand("BACKUP LOG @db TO DISK = @file WITH " + (ckbTaillogNoRecovery.Checked ? "NORECOVERY" : "NO_TRUNCATE"), txtBoxBackupFile.Text));
                for (int i = 0; i < database.Value.Count; i++)
                {
                    List<string> with = new List<string>();
                    if (i == 0 && ckbSQLOverwrite.Checked)
                        with.Add("REPLACE");
                    if (i < database.Value.Count - 1)
                        with.Add("NORECOVERY");
                    else
                    {
                        if (ckbSQLPreserve.Checked)
                            with.Add("KEEP_REPLICATION");
                        if (ckbSQLRestrict.Checked)
                            with.Add("RESTRICTED_USER");
                        with.Add(cmbRecoveryState.SelectedIndex == 1 ? "NORECOVERY" : cmbRecoveryState.SelectedIndex == 2 ? "STANDBY = @standby" : "RECOVERY");
                    }
                    RestoreFileInfoItem item = new RestoreFileInfoItem { FilePath = database.Value[i].Path };
                    VerifyRestoreRequirements.BuildRestoreDestiantion(ref item, _restoreWorker.Options);
                    SqlCommand command = SQLCommand("RESTORE " + (database.Value[i].Type == "Log" ? "LOG" : "DATABASE") + " @db FROM DISK = @file WITH " + string.Join(", ", with), item.RestoreLocation);
                    if (with.Contains("STANDBY = @standby"))
                        command.Parameters.AddWithValue("@standby", txtBoxStandbyFile.Text);
                    commands.Add(command);
                }
            }
            foreach (SqlCommand command in commands)
                _RestoreLogger.LogToFile("SQL restore on " + _restoreWorker.SQLOptions.ServerName + ": " + command.CommandText + "; "
                    + string.Join(", ", command.Parameters.Cast<SqlParameter>().Select(p => p.ParameterName + " = " + p.Value)));
            try
            {
                using (SqlConnection connection = new SqlConnection(_restoreWorker.SQLOptions.ConnectionString))
                {
                    connection.Open();
                    foreach (SqlCommand command in commands)
                    {
                        command.Connection = connection;
                        command.CommandTimeout = 0;
                        command.ExecuteNonQuery();
                    }
                }
                ProgressInfo restored = new ProgressInfo { type = ProgressInfo.ProgressType.DBRESTORE, ProgressSizeBytes = _restoreWorker.nTotalDBRestoreSize,
                    TotalFileSizeBytes = _restoreWorker.nTotalDBRestoreSize, bComplete = true, bSuccess = true };
                Invoke(new ComputeProgressDelegate(ComputeProgress), new object[] { new object[] { restored } });
                if (ckbDeleteAfterRestore.Checked)
                    foreach (SqlCommand command in commands.Where(c => c.CommandText.StartsWith("RESTORE")))
                        File.Delete((string)command.Parameters["@file"].Value);
            }
            catch (Exception ex)
            {
                _sSQLRestoreError = GHelper.GetResourceString("SQL_ERROR_TITLE", true) + " " + ex.Message;
                _RestoreLogger.LogToFile(_sSQLRestoreError, JalteTra.LogActionStatus.Failed, JalteTra.LogActionType.FILE);
                CoreStaticMembers.ologger.LogException(ex.Message, ex);
                _totalFailedCount++;
            }
            _restoreFinishEvent.Signal();
        }

        /// <summary>
        /// A statement on database dbName with the file it reads or writes, as parameters.
        /// </summary>
        static SqlCommand SQLCommand(string sStatement, string sFile)
        {
            SqlCommand command = new SqlCommand(sStatement);
            command.Parameters.AddWithValue("@db", dbName);
            command.Parameters.AddWithValue("@file", sFile);
            return command;
        }
    }
}
