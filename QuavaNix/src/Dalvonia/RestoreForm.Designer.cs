using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Dalvonia
{
    public partial class RestoreForm
    {
        /// <summary>
        /// The pages in the order of the Pages enum.
        /// </summary>
        Panel[] _pages;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        T Add<T>(Control parent, int x, int y, int w, int h) where T : Control, new()
        {
            T c = new T();
            c.SetBounds(x, y, w, h);
            parent.Controls.Add(c);
            return c;
        }

        Button Btn(Control parent, int x, int y, int w, int h)
        {
            Button b = Add<Button>(parent, x, y, w, h);
            b.FlatStyle = FlatStyle.Flat;
            b.FlatAppearance.BorderSize = 0;
            b.Cursor = Cursors.Hand;
            b.TextImageRelation = TextImageRelation.ImageBeforeText;
            return b;
        }

        /// <summary>
        /// A page fills the form: a header with its title, the accent band under it and a footer.
        /// </summary>
        Panel Page(out Panel header, out Label title, out Panel band, out Panel footer)
        {
            Panel page = new Panel { Bounds = ClientRectangle, Dock = DockStyle.Fill, Visible = false };
            Controls.Add(page);
            header = Add<Panel>(page, 0, 0, 760, 60);
            title = Add<Label>(header, 20, 15, 700, 32);
            title.Font = new Font(Font.FontFamily, 14F);
            band = Add<Panel>(page, 0, 60, 760, 4);
            footer = Add<Panel>(page, 0, 570, 760, 50);
            return page;
        }

        Panel Loader(Control parent, out Panel box, out PictureBox image)
        {
            Panel loader = Add<Panel>(parent, 0, 64, 760, 506);
            loader.Visible = false;
            box = Add<Panel>(loader, 330, 200, 100, 100);
            image = Add<PictureBox>(box, 0, 0, 100, 100);
            image.SizeMode = PictureBoxSizeMode.CenterImage;
            return loader;
        }

        private void InitializeComponent()
        {
            components = new Container();
            RestoreTip = new ToolTip(components);
            CheckStates = new ImageList(components);
            folderBrowserDialog1 = new FolderBrowserDialog();
            SuspendLayout();
            Font = new Font("Segoe UI", 9F);
            ClientSize = new Size(760, 620);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            KeyPreview = true;
            KeyDown += Method_KeyDown;
            FormClosing += RestoreForm_FormClosing;

            // Sign in
            panelAuth = Page(out pnlAuthHeader, out lblRestoreTitleAuth, out ColorBandAuth, out pnlAuthFooter);
            lblSignIn = Add<Label>(panelAuth, 280, 90, 200, 25);
            lblSignIn.AutoSize = true;
            lblSignIn.Font = new Font(Font.FontFamily, 12F);
            panelAuthControls = Add<Panel>(panelAuth, 180, 130, 400, 160);
            lblUserName = Add<Label>(panelAuthControls, 0, 0, 400, 20);
            txtUserName = Add<TextBox>(panelAuthControls, 0, 22, 400, 24);
            lblPassword = Add<Label>(panelAuthControls, 0, 56, 400, 20);
            txtPassword = Add<TextBox>(panelAuthControls, 0, 78, 400, 24);
            txtPassword.UseSystemPasswordChar = true;
            btnLogin = Btn(panelAuthControls, 0, 116, 150, 34);
            btnLogin.Click += btnLogin_Click;
            ImgSignInLoaderRestore = Add<PictureBox>(panelAuthControls, 156, 116, 34, 34);
            ImgSignInLoaderRestore.SizeMode = PictureBoxSizeMode.CenterImage;
            ImgSignInLoaderRestore.Visible = false;
            lnkForgetPasswordRestore = Add<LinkLabel>(panelAuthControls, 220, 124, 180, 20);
            lnkForgetPasswordRestore.LinkClicked += lnkForgetPasswordRestore_LinkClicked;
            pnlSocialMediaRestore = Add<Panel>(panelAuth, 180, 290, 400, 100);
            lblOR = Add<Label>(pnlSocialMediaRestore, 0, 4, 400, 20);
            lblOR.Text = "OR";
            lblOR.TextAlign = ContentAlignment.MiddleCenter;
            lblSocialMediaRestore = Add<Label>(pnlSocialMediaRestore, 0, 28, 400, 20);
            btnFacebook = Btn(pnlSocialMediaRestore, 0, 54, 195, 36);
            btnFacebook.Click += btnFacebook_Click;
            btnGoogleSignin = Btn(pnlSocialMediaRestore, 205, 54, 195, 36);
            btnGoogleSignin.Click += btnGoogleSignin_Click;
            btnFacebook.FlatAppearance.BorderSize = btnGoogleSignin.FlatAppearance.BorderSize = 1;
            btnAuthBack = Btn(pnlAuthFooter, 10, 8, 120, 34);
            btnAuthBack.Click += btnAuthBack_Click;

            // Restore type
            pnlRestoreType = Page(out pnlRestoreTypeHeader, out lblRestoreTypeTitle, out ColorBandRestoreType, out pnlRestoreTypeFooter);
            lblRestoreType = Add<Label>(pnlRestoreType, 40, 100, 680, 30);
            btnRestoreTypeFiles = Btn(pnlRestoreType, 180, 160, 180, 80);
            btnRestoreTypeSQL = Btn(pnlRestoreType, 400, 160, 180, 80);
            btnRestoreTypeClose = Btn(pnlRestoreTypeFooter, 10, 8, 120, 34);
            btnRestoreTypeFiles.Click += btnRestoreTypeFiles_Click;
            btnRestoreTypeSQL.Click += btnRestoreTypeSQL_Click;
            btnRestoreTypeClose.Click += (s, e) => Close();

            // Browse
            panelBrowse = Page(out pnlBrowseHeader, out lblRestoreTitleBrowse, out pnlBrowseAccent, out pnlBrowseFooter);
            pnlSettingsLoader = Loader(panelBrowse, out panel13, out ImgLoader);
            panelNavServer = Add<Panel>(panelBrowse, 0, 64, 760, 40);
            lblComputerName = Add<Label>(panelNavServer, 20, 10, 120, 20);
            MachinesCBox = Add<ComboBox>(panelNavServer, 140, 7, 300, 24);
            MachinesCBox.DropDownStyle = ComboBoxStyle.DropDownList;
            MachinesCBox.SelectedIndexChanged += MachinesCBox_SelectedIndexChanged;
            btnRefresh = Btn(panelNavServer, 450, 6, 90, 26);
            btnRefresh.Click += (s, e) => ListFolder(_sCurrentParentPath);
            ImgRunningLoader = Add<PictureBox>(panelNavServer, 550, 6, 26, 26);
            ImgRunningLoader.Visible = false;
            pnlNavContainer = Add<Panel>(panelBrowse, 20, 108, 720, 28);
            pnlLeft = Add<Panel>(pnlNavContainer, 0, 0, 30, 28);
            imgLeftCrumb = Add<PictureBox>(pnlLeft, 0, 0, 30, 28);
            imgLeftCrumb.Click += imgLeftCrumb_Click;
            pnlRight = Add<Panel>(pnlNavContainer, 30, 0, 690, 28);
            ImgRightBar = Add<PictureBox>(pnlRight, 0, 0, 28, 28);
            myListView1 = Add<DalvoniaListViewLib.MyListView>(panelBrowse, 20, 140, 720, 230);
            myListView1.View = View.Details;
            myListView1.FullRowSelect = true;
            // The check boxes are the items' images (Mono draws no state images without CheckBoxes).
            myListView1.SmallImageList = CheckStates;
            myListView1.DoubleClick += myListView1_DoubleClick;
            myListView1.ColumnClick += myListView1_ColumnClick;
            myListView1.MouseClick += myListView1_MouseClick;
            myListView1.Columns.AddRange(new ColumnHeader[] { _Name = new ColumnHeader { Text = "Name", Width = 330 }, Date = new ColumnHeader { Text = "Date", Width = 150 },
                _Size = new ColumnHeader { Text = "Size", Width = 100 }, _versions = new ColumnHeader { Text = "Versions", Width = 110 } });
            lblNoItems = Add<Label>(panelBrowse, 21, 190, 718, 60);
            lblNoItems.TextAlign = ContentAlignment.MiddleCenter;
            lblNoItems.Visible = false;
            ckbShowDeleted = Add<CheckBox>(panelBrowse, 20, 374, 250, 22);
            ckbShowDeleted.CheckedChanged += ckbShowDeleted_CheckedChanged;
            lnkSelectAll = Add<LinkLabel>(panelBrowse, 480, 376, 120, 20);
            lnkSelectAll.LinkClicked += (s, e) => SetAllChecked(CheckState.Checked);
            lnkClearAll = Add<LinkLabel>(panelBrowse, 620, 376, 120, 20);
            lnkClearAll.LinkClicked += (s, e) => SetAllChecked(CheckState.Unchecked);
            btnAddItemSelected = Btn(panelBrowse, 20, 400, 120, 28);
            btnAddItemSelected.Click += btnAddItemSelected_Click;
            btnRemoveItemSelected = Btn(panelBrowse, 150, 400, 120, 28);
            btnRemoveItemSelected.Click += btnRemoveItemSelected_Click;
            myListView2 = Add<DalvoniaListViewLib.MyListView>(panelBrowse, 20, 432, 720, 130);
            myListView2.View = View.Details;
            myListView2.FullRowSelect = true;
            myListView2.Columns.Add(Path = new ColumnHeader { Text = "Path", Width = 700 });
            lblSelectedNoItems = Add<Label>(panelBrowse, 21, 470, 718, 40);
            lblSelectedNoItems.TextAlign = ContentAlignment.MiddleCenter;
            lblSelectedNoItems.Visible = false;
            btnBrowserClose = Btn(pnlBrowseFooter, 10, 8, 120, 34);
            btnSignInDiff = Btn(pnlBrowseFooter, 280, 8, 200, 34);
            btnRestoreViewNext = Btn(pnlBrowseFooter, 630, 8, 120, 34);
            btnBrowserClose.Click += (s, e) => Close();
            btnSignInDiff.Click += btnSignInDiff_Click;
            btnRestoreViewNext.Click += btnRestoreViewNext_Click;

            // Options
            panelOptions = Page(out pnlOptionsHeader, out lblRestoreOptionsTitle, out pnlOptionsAccent, out pnlOptionsFooter);
            LblRestoreOptions = Add<Label>(panelOptions, 20, 74, 700, 22);
            panelRestoreOptionsLocation = Add<Panel>(panelOptions, 20, 100, 720, 100);
            lblRestoreLocation = Add<Label>(panelRestoreOptionsLocation, 0, 0, 700, 20);
            rbRestoreOriginal = Add<RadioButton>(panelRestoreOptionsLocation, 10, 24, 500, 22);
            rbRestoreAlternateLocation = Add<RadioButton>(panelRestoreOptionsLocation, 10, 48, 500, 22);
            txtBoxAlteranteLoc = Add<TextBox>(panelRestoreOptionsLocation, 30, 72, 560, 24);
            btnBrowse = Btn(panelRestoreOptionsLocation, 600, 72, 110, 26);
            lblReplaceOptions = Add<Label>(panelOptions, 20, 206, 600, 22);
            btnRestoreOptionExpand = Btn(panelOptions, 690, 204, 30, 26);
            // The replace options, date range, multi-thread and hybrid rows stack, so expanding the first moves the others down.
            FlowLayoutPanel optionRows = Add<FlowLayoutPanel>(panelOptions, 17, 227, 743, 340);
            optionRows.FlowDirection = FlowDirection.TopDown;
            optionRows.WrapContents = false;
            optionRows.AutoScroll = true;
            panel19 = Add<Panel>(optionRows, 20, 236, 720, 110);
            lblDateRangeTitle = Add<Label>(panel19, 0, 0, 700, 20);
            ckbEnableDateRange = Add<CheckBox>(panel19, 10, 24, 400, 22);
            ckbRangeFrom = Add<CheckBox>(panel19, 10, 50, 70, 22);
            dateTimePickFrom = Add<DateTimePicker>(panel19, 82, 50, 270, 24);
            ckbRangeTo = Add<CheckBox>(panel19, 362, 50, 60, 22);
            dateTimePickTo = Add<DateTimePicker>(panel19, 424, 50, 270, 24);
            rdbUseLastBackupDate = Add<RadioButton>(panel19, 10, 80, 300, 22);
            rdbUseLastModDate = Add<RadioButton>(panel19, 320, 80, 300, 22);
            panel3 = Add<Panel>(optionRows, 20, 350, 720, 30);
            ckbMultiThread = Add<CheckBox>(panel3, 10, 4, 500, 22);
            Panel hybridRow = Add<Panel>(optionRows, 0, 0, 720, 30);
            ckbResOptHybrid = Add<CheckBox>(hybridRow, 0, 4, 200, 22);
            txtResOptHybridPath = Add<TextBox>(hybridRow, 202, 4, 400, 24);
            btnHybridChange = Btn(hybridRow, 610, 2, 110, 26);
            panelResOptReplaceExpandable = Add<Panel>(optionRows, 20, 230, 720, 110);
            lblReplaceFileInfo = Add<Label>(panelResOptReplaceExpandable, 0, 0, 700, 34);
            rbNewOnly = Add<RadioButton>(panelResOptReplaceExpandable, 10, 36, 600, 22);
            rbDontReplace = Add<RadioButton>(panelResOptReplaceExpandable, 10, 60, 600, 22);
            rbAlwaysReplace = Add<RadioButton>(panelResOptReplaceExpandable, 10, 84, 600, 22);
            panelResOptReplaceExpandable.BringToFront();
            btnRestoreOptionsBack = Btn(pnlOptionsFooter, 10, 8, 120, 34);
            btnRestoreOptionsNext = Btn(pnlOptionsFooter, 630, 8, 120, 34);
            rbRestoreOriginal.CheckedChanged += rbRestoreOriginalCheckChanged;
            btnBrowse.Click += btnBrowse_Click;
            btnRestoreOptionExpand.Click += btnRestoreOptionExpand_Click;
            ckbEnableDateRange.CheckedChanged += DateRangeOptionChanged;
            ckbRangeFrom.CheckedChanged += DateRangeOptionChanged;
            ckbRangeTo.CheckedChanged += DateRangeOptionChanged;
            rdbUseLastBackupDate.Checked = true;
            ckbResOptHybrid.CheckedChanged += ckbResOptHybrid_CheckedChanged;
            btnHybridChange.Click += btnHybridChange_Click;
            btnRestoreOptionsBack.Click += (s, e) => IsVersionRestore = false;
            btnRestoreOptionsBack.Click += btnRestoreOptionsBack_Click;
            btnRestoreOptionsNext.Click += btnRestoreOptionsNext_Click;

            // SQL databases
            pnlSQLRestore = Page(out pnlSQLRestoreHeader, out lblSQLRestoreTitle, out ColorBandSQLRestore, out pnlSQLRestoreFooter);
            pnlSQLLoader = Loader(pnlSQLRestore, out panel1, out imgSQLLoader);
            lblPCName = Add<Label>(pnlSQLRestore, 20, 76, 120, 20);
            cmbMachines = Add<ComboBox>(pnlSQLRestore, 140, 73, 300, 24);
            cmbMachines.DropDownStyle = ComboBoxStyle.DropDownList;
            btnRefresh2 = Btn(pnlSQLRestore, 450, 72, 90, 26);
            lblSQLDBTitle = Add<TextBox>(pnlSQLRestore, 20, 110, 720, 24);
            lblSQLDBTitle.ReadOnly = true;
            lblSQLDBTitle.BorderStyle = BorderStyle.None;
            dgvDatabases = Add<DataGridView>(pnlSQLRestore, 20, 140, 720, 420);
            dgvDatabases.AllowUserToAddRows = false;
            dgvDatabases.RowHeadersVisible = false;
            dgvDatabases.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvDatabases.MultiSelect = false;
            dgvDatabases.Columns.AddRange(new DataGridViewColumn[] { Select = new DataGridViewCheckBoxColumn { Name = "Select", Width = 40 },
                DatabaseName = new DataGridViewTextBoxColumn { Name = "DatabaseName", Width = 280, ReadOnly = true },
                LastBackup = new DataGridViewTextBoxColumn { Name = "LastBackup", Width = 140, ReadOnly = true },
                SelectedTime = new DataGridViewTextBoxColumn { Name = "SelectedTime", Width = 140, ReadOnly = true },
                Timeline = new DataGridViewLinkColumn { Name = "Timeline", Width = 110 },
                JobID = new DataGridViewTextBoxColumn { Name = "JobID", Visible = false }, Index = new DataGridViewTextBoxColumn { Name = "Index", Visible = false } });
            dgvDatabases.CellClick += dgvDatabases_CellClick;
            btnSQLRestoreBack = Btn(pnlSQLRestoreFooter, 10, 8, 120, 34);
            btnSQLRestoreNext = Btn(pnlSQLRestoreFooter, 630, 8, 120, 34);
            btnSQLRestoreNext.MouseClick += btnSQLRestoreOptionsNext_Click;

            // SQL options
            pnlSQLRestoreOptions = Page(out pnlSQLRestoreOptionsHeader, out lblSQLRestoreOptionsTitle, out ColorBandSQLRestoreOptions, out pnlSQLRestoreOptionsFooter);
            pnlSQLOptionsLoader = Loader(pnlSQLRestoreOptions, out panel2, out pictureBox1);
            lblSQLRestoreOptions = Add<Label>(pnlSQLRestoreOptions, 20, 76, 700, 20);
            ckbSQLOverwrite = Add<CheckBox>(pnlSQLRestoreOptions, 40, 100, 600, 22);
            ckbSQLPreserve = Add<CheckBox>(pnlSQLRestoreOptions, 40, 124, 600, 22);
            ckbSQLRestrict = Add<CheckBox>(pnlSQLRestoreOptions, 40, 148, 600, 22);
            lblRecoveryState = Add<Label>(pnlSQLRestoreOptions, 20, 180, 200, 20);
            cmbRecoveryState = Add<ComboBox>(pnlSQLRestoreOptions, 220, 178, 400, 24);
            cmbRecoveryState.DropDownStyle = ComboBoxStyle.DropDownList;
            lblStandby = Add<Label>(pnlSQLRestoreOptions, 20, 210, 200, 20);
            txtBoxStandbyFile = Add<TextBox>(pnlSQLRestoreOptions, 220, 208, 400, 24);
            btnBrowseStandbyFile = Btn(pnlSQLRestoreOptions, 630, 207, 110, 26);
            lblTaillogBackup = Add<Label>(pnlSQLRestoreOptions, 20, 246, 700, 20);
            ckbTaillogRestore = Add<CheckBox>(pnlSQLRestoreOptions, 40, 270, 600, 22);
            ckbTaillogNoRecovery = Add<CheckBox>(pnlSQLRestoreOptions, 40, 294, 600, 22);
            lblBackupFile = Add<Label>(pnlSQLRestoreOptions, 20, 326, 200, 20);
            txtBoxBackupFile = Add<TextBox>(pnlSQLRestoreOptions, 220, 324, 400, 24);
            btnBrowseBackupFile = Btn(pnlSQLRestoreOptions, 630, 323, 110, 26);
            ckbDeleteAfterRestore = Add<CheckBox>(pnlSQLRestoreOptions, 40, 410, 600, 22);
            label1 = Add<Label>(pnlSQLRestoreOptions, 20, 440, 700, 20);
            lblSeparator = Add<Label>(pnlSQLRestoreOptions, 20, 465, 720, 2);
            lblSeparator.BorderStyle = BorderStyle.Fixed3D;
            rbLocalPathRestore = Add<RadioButton>(pnlSQLRestoreOptions, 40, 489, 20, 20);
            lblDLocation = Add<Label>(pnlSQLRestoreOptions, 62, 487, 150, 20);
            cmbLocalDrivesRestore = Add<ComboBox>(pnlSQLRestoreOptions, 220, 485, 300, 24);
            cmbLocalDrivesRestore.DropDownStyle = ComboBoxStyle.DropDownList;
            rbManualPathRestore = Add<RadioButton>(pnlSQLRestoreOptions, 40, 542, 20, 20);
            lblManualPathRestore = Add<Label>(pnlSQLRestoreOptions, 62, 540, 150, 20);
            txtManualPathRestore = Add<TextBox>(pnlSQLRestoreOptions, 220, 540, 400, 24);
            btnSQLRestoreOptionsBack = Btn(pnlSQLRestoreOptionsFooter, 10, 8, 120, 34);
            btnSQLRestoreOptionsDone = Btn(pnlSQLRestoreOptionsFooter, 630, 8, 120, 34);

            // Progress
            panelRestoreProgress = Page(out pnlProgressHeader, out lblPanelProgressRestoreTitle, out pnlProgressAccent, out pnlProgressFooter);
            panelProgressContainer = Add<Panel>(panelRestoreProgress, 40, 110, 680, 40);
            lblRestoreProgress = Add<TransparentLabel>(panelProgressContainer, 0, 0, 680, 40);
            lblRestoreProgress.TextAlign = ContentAlignment.MiddleCenter;
            panelProgressBar = Add<Panel>(panelProgressContainer, 10, 0, 10, 40);
            panelProgressBarInner = Add<Panel>(panelProgressContainer, 20, 0, 640, 40);
            panel9 = Add<Panel>(panelRestoreProgress, 40, 170, 680, 160);
            lblRestoreStatusTitle = Add<Label>(panel9, 0, 0, 180, 22);
            lblFileNameStatus = Add<Label>(panel9, 180, 0, 500, 22);
            lblRestoredCountTitle = Add<Label>(panel9, 0, 30, 180, 22);
            lblRestoredFilesCount = Add<Label>(panel9, 180, 30, 500, 22);
            lblRestoreSizeTitle = Add<Label>(panel9, 0, 60, 180, 22);
            lblRestoreSize = Add<Label>(panel9, 180, 60, 500, 22);
            lblRestoreSpeedTitle = Add<Label>(panel9, 0, 90, 180, 22);
            lblRestoreSpeed = Add<Label>(panel9, 180, 90, 500, 22);
            lblFailedCountTitle = Add<Label>(panel9, 0, 120, 180, 22);
            lblFailedCount = Add<Label>(panel9, 180, 120, 500, 22);
            btnAbortRestore = Btn(pnlProgressFooter, 630, 8, 120, 34);
            btnAbortRestore.Click += BtnAbortRestoreClick;

            // Finish
            panelRestoreFinished = Page(out pnlFinishHeader, out lblRestoreFinishedPanelTitle, out pnlFinishAccent, out pnlFinishFooter);
            panel18 = Add<Panel>(panelRestoreFinished, 40, 110, 680, 40);
            panalFinishProgBarContainer = Add<Panel>(panel18, 0, 0, 680, 40);
            panelFinishProgBar = Add<Panel>(panalFinishProgBarContainer, 0, 0, 680, 40);
            lblFinishProgressPercent = Add<TransparentLabel>(panelFinishProgBar, 0, 0, 680, 40);
            lblFinishProgressPercent.TextAlign = ContentAlignment.MiddleCenter;
            panel14 = Add<Panel>(panelRestoreFinished, 40, 170, 680, 160);
            lblRestoreFinishedStatusTitle = Add<Label>(panel14, 0, 0, 180, 22);
            lblRestoreFinishedState = Add<Label>(panel14, 180, 0, 500, 22);
            lblRestoreFinishedRestoredTitle = Add<Label>(panel14, 0, 30, 180, 22);
            lblRestoreFinishedRestored = Add<Label>(panel14, 180, 30, 500, 22);
            lblRestoreFinishedSizeTitle = Add<Label>(panel14, 0, 60, 180, 22);
            lblRestoreFinishedSize = Add<Label>(panel14, 180, 60, 500, 22);
            lblRestoreFinishedSpeedTitle = Add<Label>(panel14, 0, 90, 180, 22);
            lblRestoreFinishedSpeed = Add<Label>(panel14, 180, 90, 500, 22);
            lblRestoreFinishedFailedTitle = Add<Label>(panel14, 0, 120, 180, 22);
            lblRestoreFinishedFailed = Add<Label>(panel14, 180, 120, 500, 22);
            btnShowLog = Btn(panelRestoreFinished, 40, 350, 150, 34);
            btnFinish = Btn(pnlFinishFooter, 630, 8, 120, 34);
            btnShowLog.Click += (s, e) => LinkBuilder.GetInstance().GoURL(RestoreLogPath);
            btnFinish.Click += (s, e) => Close();

            _pages = new Panel[] { panelAuth, pnlRestoreType, panelBrowse, panelOptions, pnlSQLRestore, pnlSQLRestoreOptions, panelRestoreProgress, panelRestoreFinished };
            foreach (FieldInfo field in typeof(RestoreForm).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                if (field.GetValue(this) is Control control && control != this)
                    control.Name = field.Name;
            ResumeLayout(false);
        }
    }
}
