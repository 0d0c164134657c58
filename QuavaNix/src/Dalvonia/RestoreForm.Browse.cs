using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Dalvonia.CommonTypes;
using Dalvonia.Theme;
using DalvoniaListViewLib;

namespace Dalvonia
{
    /// <summary>
    /// The browse page (a machine's backed-up files, listed folder by folder through
    /// ListFilesForView, and the list of items chosen for restore) and the restore-type page.
    /// </summary>
    public partial class RestoreForm
    {
        string _sCurrentParentPath = string.Empty;
        /// <summary>
        /// The listed folder with all its items, deleted ones included.
        /// </summary>
        CacheItems _currentFolder;
        ListFilesForView _listFiles;
        int _sortColumn;

        void InitializeBrowsePanel()
        {
            foreach (CheckState state in new[] { CheckState.Unchecked, CheckState.Checked, CheckState.Indeterminate })
            {
                Bitmap image = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(image))
                {
                    ControlPaint.DrawCheckBox(g, 1, 1, 14, 14, (state == CheckState.Checked ? ButtonState.Checked : ButtonState.Normal) | ButtonState.Flat);
                    if (state == CheckState.Indeterminate)
                        g.FillRectangle(Brushes.Black, 5, 5, 6, 6);
                }
                CheckStates.Images.Add(image);
            }
            lblRestoreTitleBrowse.Text = lblRestoreTypeTitle.Text = GHelper.GetResourceString("RESTORE_TITLE", true);
            lblComputerName.Text = GHelper.GetResourceString("IDS_BROWSE_COMPUTER", true);
            btnRefresh.Text = GHelper.GetResourceString("IDS_REFRESH", true);
            lnkSelectAll.Text = GHelper.GetResourceString("IDS_SELECT_ALL", true);
            lnkClearAll.Text = GHelper.GetResourceString("IDS_CLEAR_ALL", true);
            btnAddItemSelected.Text = GHelper.GetResourceString("IDS_ADD_SELECTED", true);
            btnRemoveItemSelected.Text = GHelper.GetResourceString("IDS_REMOVE_SELECTED", true);
            ckbShowDeleted.Text = GHelper.GetResourceString("IDS_SHOW_DELETED", true);
            lblNoItems.Text = GHelper.GetResourceString("IDS_NO_ITEMS", true);
            lblSelectedNoItems.Text = GHelper.GetResourceString("IDS_NO_SELECTED_ITEMS", true);
            btnSignInDiff.Text = GHelper.GetResourceString("IDS_SIGNIN_DIFFERENT", true);
            btnBrowserClose.Text = btnRestoreTypeClose.Text = GHelper.GetResourceString("IDS_CLOSE", true);
            btnRestoreViewNext.Text = GHelper.GetResourceString("BTN_NEXT", true);
            btnRestoreViewNext.Image = (Image)GHelper.GetResourceImage("IMG_NEXT", this);
            btnRestoreViewNext.TextImageRelation = TextImageRelation.TextBeforeImage;
            imgLeftCrumb.Image = (Image)GHelper.GetResourceImage("IMG_BACK_SMALL", this);
            ImgLoader.Image = (Image)GHelper.GetResourceImage("RESTORE_LOADER", this);
            lblNoItems.BringToFront();
            lblSelectedNoItems.BringToFront();
            pnlSettingsLoader.BringToFront();
            lblSelectedNoItems.Visible = true;

            lblRestoreType.Text = GHelper.GetResourceString("IDS_RESTORE_TYPE", true);
            btnRestoreTypeFiles.Text = GHelper.GetResourceString("IDS_RESTORE_TYPE_FILES", true);
            btnRestoreTypeSQL.Text = GHelper.GetResourceString("IDS_RESTORE_TYPE_SQL", true);
            pnlRestoreTypeHeader.BackColor = ThemeLoader.GetColor(ColorIds.AuthHeaderColor);
            lblRestoreTypeTitle.ForeColor = ThemeLoader.GetColor(ColorIds.CaptionFontColor);
            ColorBandRestoreType.BackColor = ThemeLoader.GetColor(ColorIds.RestoreBackupBar);
            pnlRestoreType.BackColor = ThemeLoader.GetColor(ColorIds.GroupPaneBackgroundColor);
            pnlRestoreType.ForeColor = ThemeLoader.GetColor(ColorIds.PaneFontColor);
            foreach (Button button in new[] { btnRestoreTypeFiles, btnRestoreTypeSQL })
            {
                button.BackColor = ThemeLoader.GetColor(ColorIds.ButtonNormalColor);
                button.ForeColor = ThemeLoader.GetColor(ColorIds.ButtonForeColor);
                button.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.RestoreBtnMouseOver);
                button.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.RestoreBtnMouseDown);
            }
            pnlRestoreTypeFooter.BackColor = ThemeLoader.GetColor(ColorIds.RestoreFooterPane);
            btnRestoreTypeClose.ForeColor = ThemeLoader.GetColor(ColorIds.CFontColorPathDate);
            btnRestoreTypeClose.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.BackupBtnOver);
            btnRestoreTypeClose.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.RestoreFooterPane);
        }

        void MachinesCBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            _CurrentMachine = (Restore.BrowserManage.MachineItem)MachinesCBox.SelectedItem;
            _UserInfo.GUID = _CurrentMachine.GUID;
            _UserInfo.MachineFlags = _CurrentMachine.MachineFlags;
            myListView2.Items.Clear();
            lblSelectedNoItems.Visible = true;
            ListFolder(string.Empty);
        }

        /// <summary>
        /// Lists a folder of the current machine on a worker thread; "" is the machine's root.
        /// </summary>
        void ListFolder(string sPath)
        {
            pnlSettingsLoader.Visible = true;
            ListFilesForView listFiles = _listFiles = new ListFilesForView();
            listFiles.ServerURL = _UserInfo.Server;
            listFiles.SetSettings(Settings.GetInstance());
            // Only the latest request's answer is shown.
            listFiles.eventViewFilesComplete += (code, path, items) => BeginInvoke(new UpdateFilesListDel(UpdateFilesList), new object[] { new object[] { listFiles, path, items } });
            listFiles.OnlineHandlerErrorEvent += (code, message) => BeginInvoke(new ListFilesErrorDelegate(ListFilesErrorHandler), code);
            MachineInfo info = new MachineInfo(_CurrentMachine.MachineFlags) { AccountEmail = _UserInfo.UserName, AccountPassWord = _UserInfo.Password, MachineGUID = _CurrentMachine.GUID };
            bool isGCloud = _CurrentMachine.MachineSubType == MachineInfo.MachineSubType.RestorementViaGoogle;
            _FetchFilesthread = new Thread(() => listFiles.GetFilesList(info, sPath, false, false, _CurrentMachine.isMobile(), isGCloud)) { Name = "FetchFiles", IsBackground = true };
            _FetchFilesthread.Start();
        }

        void UpdateFilesList(object[] args)
        {
            if (args[0] != _listFiles)
                return;
            _sCurrentParentPath = (string)args[1];
            _bIsColdStorageCurrentPath = _sCurrentParentPath.StartsWith("Cold Storage") || _sCurrentParentPath.StartsWith("Storage");
            _currentFolder = new CacheItems { FolderPath = _sCurrentParentPath, files = new ArrayList((List<ListFilesForView.FileInfoItem>)args[2]) };
            ShowFolderItems();
            BuildBreadCrumb();
            pnlSettingsLoader.Visible = false;
        }

        void ListFilesErrorHandler(DalvoniaSharedLib.DalvoniaErrorCodes code)
        {
            pnlSettingsLoader.Visible = false;
            GHelper.GMessageBox(GetSignInErrorString(code), GHelper.GetResourceString("APP_TITLE", true), MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        /// <summary>
        /// Fills the browse list from the listed folder; deleted items only with Show deleted.
        /// </summary>
        void ShowFolderItems()
        {
            List<MyListViewItem> items = new List<MyListViewItem>();
            foreach (ListFilesForView.FileInfoItem file in _currentFolder.files)
            {
                bool deleted = (file.fileFlags & FileFlags.FlagsNumbers.Deleted) != 0, folder = (file.fileFlags & FileFlags.FlagsNumbers.Folder) != 0;
                if (deleted && !_bShowDeleted)
                    continue;
                MyListViewItem item = new MyListViewItem { Text = file.FilePath.Substring(file.FilePath.LastIndexOfAny(new[] { '/', '\\' }) + 1), ItemPath = file.FilePath, IsFolder = folder };
                item.IsSpecial = _currentFolder.FolderPath == "" && (file.fileFlags & FileFlags.FlagsNumbers.ColdStorage) != 0;
                item.SubItems.Add(folder ? "" : file.modDate.ToString("g")).Tag = file.modDate.Ticks.ToString();
                item.SubItems.Add(folder ? "" : GHelper.SizeFormat((ulong)file.FileSize)).Tag = file.FileSize.ToString();
                item.SubItems.Add(folder ? "" : file.Versions.ToString());
                item.ForeColor = deleted ? Color.Gray : myListView1.ForeColor;
                item.CheckState = SelectedState(file.FilePath);
                items.Add(item);
            }
            myListView1.BeginUpdate();
            myListView1.ListViewItemSorter = null;
            myListView1.Items.Clear();
            myListView1.Items.AddRange(items.ToArray());
            myListView1.ListViewItemSorter = new ListViewItemComparer(_sortColumn, sorting == SortOrder.Descending ? sorting : SortOrder.Ascending);
            myListView1.EndUpdate();
            lblNoItems.Visible = items.Count == 0;
        }

        /// <summary>
        /// Checked when the path or a folder above it is in the selected list, indeterminate when
        /// something below it is.
        /// </summary>
        CheckState SelectedState(string sPath)
        {
            CheckState state = CheckState.Unchecked;
            sPath = sPath.Replace('\\', '/');
            foreach (MyListViewItem selected in myListView2.Items)
            {
                string selectedPath = selected.ItemPath.Replace('\\', '/');
                if (selectedPath == sPath || sPath.StartsWith(selectedPath + "/"))
                    return CheckState.Checked;
                if (selectedPath.StartsWith(sPath + "/"))
                    state = CheckState.Indeterminate;
            }
            return state;
        }

        /// <summary>
        /// The breadcrumb: the machine (its root), then one link per folder of the current path.
        /// </summary>
        void BuildBreadCrumb()
        {
            foreach (LinkLabel old in pnlRight.Controls.OfType<LinkLabel>().ToArray())
                old.Dispose();
            string[] parts = _sCurrentParentPath.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            int left = ImgRightBar.Right;
            for (int i = -1; i < parts.Length; i++)
            {
                string target = string.Join("/", parts, 0, i + 1), part = i < 0 ? _CurrentMachine.Name : parts[i];
                LinkLabel link = new LinkLabel { Text = part + " ›", LinkArea = new LinkArea(0, part.Length), AutoSize = true, Left = left, Top = 6 };
                link.LinkClicked += (s, e) => ListFolder(target);
                pnlRight.Controls.Add(link);
                left = link.Right + 4;
            }
        }

        void imgLeftCrumb_Click(object sender, EventArgs e)
        {
            int cut = _sCurrentParentPath.LastIndexOfAny(new[] { '/', '\\' });
            if (_sCurrentParentPath != "")
                ListFolder(cut < 0 ? "" : _sCurrentParentPath.Substring(0, cut));
        }

        void myListView1_DoubleClick(object sender, EventArgs e)
        {
            if (myListView1.SelectedItems.Count == 1 && ((MyListViewItem)myListView1.SelectedItems[0]).IsFolder)
                ListFolder(((MyListViewItem)myListView1.SelectedItems[0]).ItemPath);
        }

        void myListView1_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            sorting = e.Column == _sortColumn && sorting != SortOrder.Descending ? SortOrder.Descending : SortOrder.Ascending;
            _sortColumn = e.Column;
            myListView1.ListViewItemSorter = new ListViewItemComparer(_sortColumn, sorting);
        }

        void SetAllChecked(CheckState state)
        {
            foreach (MyListViewItem item in myListView1.Items)
                item.CheckState = state;
        }

        void ckbShowDeleted_CheckedChanged(object sender, EventArgs e)
        {
            _bShowDeleted = ckbShowDeleted.Checked;
            if (_currentFolder != null)
                ShowFolderItems();
        }

        void btnAddItemSelected_Click(object sender, EventArgs e)
        {
            myListView2.Items.AddRange(myListView1.Items.Cast<MyListViewItem>().Where(i => i.CheckState == CheckState.Checked && SelectedState(i.ItemPath) != CheckState.Checked)
                .Select(i => new MyListViewItem { Text = i.ItemPath, ItemPath = i.ItemPath, IsFolder = i.IsFolder, CheckState = CheckState.Checked }).ToArray());
            lblSelectedNoItems.Visible = myListView2.Items.Count == 0;
        }

        void btnRemoveItemSelected_Click(object sender, EventArgs e)
        {
            MyListViewItem[] removed = myListView2.SelectedItems.Cast<MyListViewItem>().ToArray();
            myListView2.BeginUpdate();
            foreach (MyListViewItem selected in removed)
                myListView2.Items.Remove(selected);
            myListView2.EndUpdate();
            HashSet<string> paths = new HashSet<string>(removed.Select(i => i.ItemPath));
            foreach (MyListViewItem item in myListView1.Items.Cast<MyListViewItem>().Where(i => paths.Contains(i.ItemPath)))
                item.CheckState = SelectedState(item.ItemPath);
            lblSelectedNoItems.Visible = myListView2.Items.Count == 0;
        }

        /// <summary>
        /// Whether anything is chosen for restore (the selected list holds the checked items added to it).
        /// </summary>
        bool IsAnyItemCheckedInView()
        {
            return myListView2.Items.Count > 0;
        }

        void btnSignInDiff_Click(object sender, EventArgs e)
        {
            btnAuthBack.Tag = 0;
            GotoPage(Pages.PageAuth);
        }

        void btnRestoreViewNext_Click(object sender, EventArgs e)
        {
            if (IsAnyItemCheckedInView())
                GotoPage(Pages.PageOption);
            else
                GHelper.GMessageBox(GHelper.GetResourceString("RESTORE_ERROR_NO_FILES_SELECTED", true), GHelper.GetResourceString("APP_TITLE", true),
                    MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
        }

        void btnRestoreTypeFiles_Click(object sender, EventArgs e)
        {
            FilesRestore = true;
            GotoPage(Pages.PageBrowse);
        }

        void btnRestoreTypeSQL_Click(object sender, EventArgs e)
        {
            FilesRestore = false;
            GotoPage(Pages.PageResSQL);
            _SQLServerURLThread = new Thread(() => sqlbrowserManager.GetServerURL(_UserInfo)) { Name = "SQLServerURL", IsBackground = true };
            _SQLServerURLThread.Start();
        }
    }
}
