/*
 * Hosts a shell folder tree and a tri-state checkbox list side by side, and relays the tree's
 * events to this control's own subscribers. When the tree selection changes, the handler picks a
 * sorter, points the list at the selected folder and repopulates it asynchronously; column clicks
 * flip that sorter and re-sort. Check changes in the tree are forwarded outward and, after a short
 * one-shot timer, copied onto the list items. Save and load calls pass through to the tree, and a
 * full load disables the control until the tree reports it has finished. The constructor must set
 * colors, DPI and time format before InitializeComponent, which hands them to the child views.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using GongSolutions.Shell;
using GongSolutions.Shell.Interop;

using JalteTra;



namespace SylaNex
{
    public partial class Genie_ShellTreeList : UserControl
    {

        /// <summary>
        /// This always holds either lvwColumnSorter or myComputerSorter, whichever the selection
        /// handler last installed on the list. Column clicks flip this one, so each sorter keeps
        /// its own column and direction.
        /// </summary>
        private ColumnSorter m_currentColSorter = null;
        ItemComparer lvwColumnSorter = null;
        ComputerViewSorter myComputerSorter = null;

        private string m_sLogDir;
        /// <summary>
        /// The logger is static, so the first instance to be built creates it with its own log
        /// folder, and every later instance reuses it.
        /// </summary>
        public static Logger ologger;


        public delegate void ItemCheckChangedEventHandler(object sender, ItemCheckChangedEventArgs args);
        /// <summary>
        /// Copy of the tree's check-change arguments, handed to this control's subscribers with
        /// this control as sender.
        /// </summary>
        public class ItemCheckChangedEventArgs
        {
            ShellItem item;
            StateAction action;

            public ItemCheckChangedEventArgs(ShellItem item, StateAction action)
            {
                this.Item = item;
                this.Action = action;
            }


            public ShellItem Item { get => item; set => item = value; }
            public StateAction Action { get => action; set => action = value; }
        }

        /// <summary>
        /// OnItemCheckChanged casts the tree's action to this enum by numeric value, so these
        /// values have to line up with the tree's own action values.
        /// </summary>
        public enum StateAction { Checked = 0, Unchecked }
        public event ItemCheckChangedEventHandler ItemCheckChanged;

        private bool m_bForceShowHidden;
        /// <summary>
        /// Setting this reapplies the tree's hidden-item filter (files or none). It then refills
        /// the list for the currently selected folder with a forced refresh, so the change shows
        /// without a new selection.
        /// </summary>
        public bool ForceShowHidden
        {
            get { return m_bForceShowHidden; }
            set
            {
                m_bForceShowHidden = value;
                shellTreeView1.ShowHidden = (m_bForceShowHidden) ? ShowHidden.files : ShowHidden.none;
                TreeNode selTreeNode = shellTreeView1.m_TreeView.SelectedNode;
                ShellItem selItem = shellTreeView1.SelectedFolder;
                TreeNode rootNode = shellTreeView1.m_TreeView.Nodes[0];

                triStateCheckBoxesListView1.SetCurrentParent(selItem, selTreeNode, true, true);
                triStateCheckBoxesListView1.PopulateAsync();
            }
        }


        /// <summary>
        /// Event raised when a item check changed in the tree
        /// </summary>
        private void OnItemCheckChanged(object sender, ShellTreeView.ItemCheckChangedEventArgs args)
        {
            // Without subscribers nothing is built. Otherwise the tree's item and action are
            // rewrapped with this control as sender.
            if (ItemCheckChanged != null)
            {
                ShellItem shItem = args.Item;
                StateAction action = (StateAction)args.Action;

                ItemCheckChanged(this, new ItemCheckChangedEventArgs(shItem, action));
            }
        }

        /// <summary>
        /// Event raised by the list click, sorts the ascending-descending list based on the given column index
        /// </summary>
        private void OnListColumnClicked(object sender, ColumnClickEventArgs e)
        {
            // The sorter flipped here is the one installed for the folder on display, so a click
            // in the Computer view changes only that view's sort state.
            m_currentColSorter.flipDirection(e.Column);
            triStateCheckBoxesListView1.Sort();

        }

        public delegate void SelectionEnumFinishedEventHandler(object sender, SelectionEnumFinishedArgs args);
        public class SelectionEnumFinishedArgs
        {
            private List<string> m_selection;

            public SelectionEnumFinishedArgs(List<string> sel)
            {
                this.Selection = sel;
            }

            public List<string> Selection { get => m_selection; set => m_selection = value; }
        }

        public event SelectionEnumFinishedEventHandler SelectionEnumFinished;

        private void OnSelectionEnumerationFinished(object sender, ShellTreeView.SelectionEnumFinishedEventArgs args)
        {
            // The tree's selection list is passed on by reference inside the new arguments, with
            // this control as sender.
            if (SelectionEnumFinished != null)
            {
                SelectionEnumFinished(this, new SelectionEnumFinishedArgs(args.Selection));
            }
        }



        public delegate void LoadSaveSelectionFinishedEventHandler(object sender, SaveLoadSelectionFinishedEventArgs args);
        public class SaveLoadSelectionFinishedEventArgs
        {
            /// <summary>
            /// The second constructor converts the tree's action by casting, so these numbers have
            /// to match the tree's ActionType values one for one.
            /// </summary>
            public enum ActionType
            {
                SAVE = 0,
                LOAD_SELECTIONS = 1,
                LOAD_QUEUE_GUI = 2,
                LOAD_ALL = 3
            }

            int selectionCount;
            string m_fileName;
            bool m_bSave;
            ActionType m_Action;


            /// <summary>
            /// Constructor used in Load/Save operations of selections, so m_Action cannot be LOAD_ALL
            /// </summary>
            /// <param name="fileName"></param>
            /// <param name="selCnt"></param>
            /// <param name="action"></param>
            public SaveLoadSelectionFinishedEventArgs(string fileName, int selCnt, ActionType action)
            {
                // Only SAVE counts as a save, so IsLoad is true for every load kind, including
                // LOAD_ALL.
                m_bSave = action == ActionType.SAVE;
                m_fileName = fileName;
                selectionCount = selCnt;
                m_Action = action;
            }

            public SaveLoadSelectionFinishedEventArgs(ShellTreeView.SaveLoadSelectionFinishedEventArgs args)
            {
                m_bSave = args.Action == ShellTreeView.SaveLoadSelectionFinishedEventArgs.ActionType.SAVE;
                m_fileName = args.FileName;
                selectionCount = args.SelectionCount;
                m_Action = (ActionType)args.Action;
            }

            public int SelectionCount { get => selectionCount; set => selectionCount = value; }
            public string FileName { get => m_fileName; set => m_fileName = value; }
            public ActionType Action { get => m_Action; }

            public bool IsSave() { return m_bSave; }
            public bool IsLoad() { return !m_bSave; }
        }

        public event LoadSaveSelectionFinishedEventHandler LoadSaveSelectionFinished;
        public event EventHandler UIInitFinished;

        private void OnSelectionLoadSaveFinished(object sender, ShellTreeView.SaveLoadSelectionFinishedEventArgs args)
        {
            // This re-enables the control that LoadAllSelections disabled. It runs for every load
            // or save completion the tree reports.
            this.Enabled = true;
            if (LoadSaveSelectionFinished != null)
            {
                LoadSaveSelectionFinished(this, new SaveLoadSelectionFinishedEventArgs(args));
            }
        }

        /// <summary>
        /// Unlike the other relays, this passes the tree's sender through unchanged rather than
        /// substituting this control.
        /// </summary>
        private void OnUIInitFinished(object sender, EventArgs ea)
        {
            if (UIInitFinished != null)
            {
                UIInitFinished(sender, ea);
            }
        }

        /// <summary>
        /// With bAsync false the save completes before returning; the one-argument overload below
        /// always saves this way.
        /// </summary>
        public void SaveSelection(string sFile, bool bAsync)
        {
            shellTreeView1.SaveSelection(sFile, bAsync);
        }

        public void SaveSelection(string sFile)
        {
            shellTreeView1.SaveSelection(sFile, false /*synchronous save*/);
        }

        public bool LoadAllSelections(string sDataSelectionPath, string sQueueGUIXMLPath, bool bColdStorageTree)
        {
            bool bRes;
            // On true, the control stays disabled until the tree raises LoadingSelectionFinished,
            // which OnSelectionLoadSaveFinished handles by enabling it again. On false the control
            // stays usable.
            bRes = shellTreeView1.LoadAllSelectionsAsync(sDataSelectionPath, sQueueGUIXMLPath, bColdStorageTree);

            // if the Load operation has initialized successfully, disable the control untill the operation has finished
            if (bRes)
                this.Enabled = false;

            return bRes;
        }

        /// <summary>
        /// Rebuilds the children of the tree's selected node. Any exception is swallowed without
        /// logging.
        /// </summary>
        public void RefreshSelection()
        {
            try
            {
                if (shellTreeView1 != null)
                {
                    shellTreeView1.ReCreateNodeChildren(shellTreeView1.m_TreeView.SelectedNode);
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// The load runs asynchronously, so the selection may not be applied yet when this returns.
        /// </summary>
        public void LoadSelection(string sFile)
        {
            shellTreeView1.LoadSelection(sFile, true /*asynchronous Load*/);
        }

        public void LoadQueueGUI(string sFile)
        {
            shellTreeView1.LoadQueueGUI(sFile, true /*asynchronous Load*/);
        }

        /// <summary>
        /// Asks the tree to enumerate its selection. Nothing is returned here; the tree's
        /// SelectionEnumFinished event is relayed to this control's subscribers.
        /// </summary>
        public void QuerySelectedPaths()
        {
            shellTreeView1.QuerySelection();
        }

        /// <summary>
        /// Maps each special root to the display name the shell gives it in the current language.
        /// It is filled only on Windows major version 6 or later, and is used to spot the Computer
        /// node and to accept PreventRootFolder requests.
        /// </summary>
        private Dictionary<SpecialRootNodes, string> m_mapSpecialRootToDispName = new Dictionary<SpecialRootNodes, string>(10);
        private Dictionary<string, string> m_mapPrevintionCol = new Dictionary<string, string>(10);

        /// <summary>
        /// Starts at 96 and is replaced by the constructor argument before InitializeComponent
        /// passes it to both child views.
        /// </summary>
        private int _dpi = 96;
        private int DPI
        {
            get { return _dpi; }
            set
            {
                _dpi = value;
            }
        }
        
        public Color BACKCOLOR { get; set; }
        public Color FORECOLOR { get; set; }
        public Color headerBackColor { get; set; }
        private TriStateCheckBoxesListView.TimeFormat TimeFormat { get; set; }

        /// <summary>
        /// Construction runs in two guarded stages: the first creates the logger and the child
        /// views, the second wires sorters, events, captions and desktop items. An exception in
        /// either stage is logged and the rest of that stage is abandoned, while the other stage
        /// still runs.
        /// </summary>
        public Genie_ShellTreeList(Color backColor, Color foreColor, Color headerColor,
            bool bForceShowHidden, System.Resources.ResourceManager resManager,
            string sLogDir, List<string> ignoredDriveLetters, int dpi, TriStateCheckBoxesListView.TimeFormat timeFormat,
            ShellTreeView.HiddenNodeTypes hiddentype = ShellTreeView.HiddenNodeTypes.faulty)
        {
            try
            {
                // The file name is appended directly to sLogDir, so the folder string needs its
                // own trailing separator.
                if (ologger == null)
                {
                    // m_sLogDir is therefore recorded only by the instance that created the
                    // logger.
                    m_sLogDir = sLogDir;
                    LogSettings logSettings = new LogSettings(true, LogActionType.ENABLED, sLogDir + "ShellTreeListControl.txt", true, true, true);
                    ologger = new Logger("ShellBrowser", logSettings);
                }
                
                // These five values must be set before InitializeComponent, which passes DPI,
                // colors, header color and TimeFormat into the child view constructors.
                TimeFormat = timeFormat;
                DPI = dpi;
                BACKCOLOR = backColor;
                FORECOLOR = foreColor;
                headerBackColor = headerColor;
                InitializeComponent();

                if ((this.shellTreeView1 == null) && (this.shellTreeView1.m_TreeView == null))
                {
                    if (ologger != null)
                        ologger.LogToFile("this.shellTreeView1 or its treeview is null", LogActionStatus.OPERATION_FAILED);
                    else
                        System.Console.WriteLine("Failed to InitializComponents ");
                }

                this.BackColor = backColor;
                this.ForeColor = foreColor;

            }
            catch (Exception e)
            {
                if (ologger != null)
                {
                    ologger.LogToFile(String.Format("EXCEPTION in Genie_ShellTreeList ==> {0}", e.Message),
                        LogActionStatus.OPERATION_FAILED);
                    try
                    {
                        if (e.InnerException != null)
                        {
                            ologger.LogToFile(String.Format("INNER EXCEPTION  ==> {0}", e.InnerException.Message),
                                LogActionStatus.OPERATION_FAILED);
                        }

                    }
                    catch (Exception)
                    {
                        //eat up if any exception occurs for handling of ologger is null or failure
                    }
                }
            }

            try
            {
                // InitializeComponent leaves components unset, so the container is created here.
                // Adding the tree to it at the end of this block lets Dispose release the tree.
                components = new System.ComponentModel.Container();

                // When the version test fails the map stays empty. That affects the Computer check
                // in the selection handler and makes PreventRootFolder return false.
                if (System.Environment.OSVersion.Version.Major >= 6 /*OS is Vista or newer*/)
                    MapSpecialFoldersToNames();

                // initialize the column sorter
                lvwColumnSorter = new ItemComparer(0/*col 0 by default*/);
                // Default sorter for ordinary folders, starting at column 0; the selection handler
                // may later swap in the Computer sorter.
                this.triStateCheckBoxesListView1.ListViewItemSorter = lvwColumnSorter;
                // The list receives the same shared logger as the tree.
                triStateCheckBoxesListView1.setLogger(ologger);
               
                // the logger to set at the beginning as before showing the control the tree view does creation
                shellTreeView1.setLogger(ologger);

                this.shellTreeView1.BackColor = backColor;
                this.shellTreeView1.ForeColor = foreColor;

                shellTreeView1.SetHiddenNodeType(hiddentype);

                shellTreeView1.SetIgnoredDriveLetters(ignoredDriveLetters);

                // A separate sorter for the Computer view, so its column and direction survive
                // switching to other folders and back.
                myComputerSorter = new ComputerViewSorter(0);
                m_currentColSorter = lvwColumnSorter;

                this.triStateCheckBoxesListView1.SetShellTreeView(this.shellTreeView1);

                triStateCheckBoxesListView1.UseSysImageList();

                // Update the associated list whenever there is a selection change
                this.shellTreeView1.SelectionChanged += (m_treeView_SelectionChanged);

                // Both handlers run on each check change in subscription order: first the event is
                // relayed outward, then the list is scheduled to resync with the tree.
                this.shellTreeView1.ItemCheckChanged += new ShellTreeView.ItemCheckChangedEventHandler(OnItemCheckChanged);
                this.shellTreeView1.ItemCheckChanged += new ShellTreeView.ItemCheckChangedEventHandler(OnTreeViewCheckChanged);

                this.shellTreeView1.SelectionEnumFinished += new ShellTreeView.SelectionEnumFinishedEventHandler(OnSelectionEnumerationFinished);
                this.shellTreeView1.LoadingSelectionFinished += new ShellTreeView.LoadingSelectionFinishedEventHandler(OnSelectionLoadSaveFinished);

                triStateCheckBoxesListView1.ColumnClick += new ColumnClickEventHandler(OnListColumnClicked);
                
                this.triStateCheckBoxesListView1.BackColor = backColor;
                this.triStateCheckBoxesListView1.ForeColor = foreColor;

                shellTreeView1.UIInitFinished += new EventHandler(OnUIInitFinished);

                // When the tree finishes a programmatic node refresh, the list is reloaded through
                // RefreshList.
                shellTreeView1.RefreshNodeFinished += new ShellTreeView.RefreshNodeFinishedEventHandler(OnRefreshTreeNodeFinished);

                // Without a resource manager the columns keep the designer's English headers, and
                // the three captions below become null through the null-conditional calls.
                if (resManager != null)
                {
                    this.triStateCheckBoxesListView1.Columns[0].Text = resManager.GetString("SHELL_CONTROL_COL_NAME");
                    this.triStateCheckBoxesListView1.Columns[1].Text = resManager.GetString("SHELL_CONTROL_COL_DATE");
                    this.triStateCheckBoxesListView1.Columns[2].Text = resManager.GetString("SHELL_CONTROL_COL_SIZE");
                }

                triStateCheckBoxesListView1.LoadingNodeCaption = resManager?.GetString("SHELL_CONTROL_TREE_LOADING");
                triStateCheckBoxesListView1.EmptyFolderCaption = resManager?.GetString("SHELL_CONTROL_EMPTY_FOLDER_CONTENTS");
                shellTreeView1.LoadingNodeCaption = resManager?.GetString("SHELL_CONTROL_TREE_LOADING");

                // From here and down used only for set selections/ get selections
                shellTreeView1.SetAssociatedListView(triStateCheckBoxesListView1);
                shellTreeView1.PopulateDesktopItems();

                // The field is set directly rather than through ForceShowHidden, whose setter
                // would also repopulate the list before anything is selected.
                m_bForceShowHidden = bForceShowHidden;

                shellTreeView1.ShowHidden = (m_bForceShowHidden) ? ShowHidden.files : ShowHidden.none;

                this.components.Add(shellTreeView1);
            }
            catch (Exception e)
            {
                if (ologger != null)
                {
                    ologger.LogToFile(String.Format("EXCEPTION in Genie_ShellTreeList ==> {0}", e.Message),
                        LogActionStatus.OPERATION_FAILED);
                    try
                    {
                        if (e.InnerException != null)
                        {
                            ologger.LogToFile(String.Format("INNER EXCEPTION  ==> {0}", e.InnerException.Message),
                                LogActionStatus.OPERATION_FAILED);
                        }

                    }
                    catch (Exception)
                    {
                        //eat up if any exception occurs for handling of ologger is null or failure
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the list or its time format object is missing.
        /// </summary>
        public void UpdateTimeFormatDarkMode(bool isDarkMode)
        {
            if (triStateCheckBoxesListView1 != null && triStateCheckBoxesListView1._timeFormat != null)
            {
                triStateCheckBoxesListView1._timeFormat.IsDarkMode = isDarkMode;
            }
        }

        /// <summary>
        /// Applies colors to all controls in the Genie_ShellTreeList container
        /// </summary>
        public void ApplyThemeColors(System.Drawing.Color backgroundColor, System.Drawing.Color foregroundColor,
            System.Drawing.Color headerColor, bool isDarkMode)
        {
            // Apply to this control
            this.BackColor = backgroundColor;
            this.ForeColor = foregroundColor;

            // Apply to shell tree view
            shellTreeView1.BackColor = backgroundColor;
            shellTreeView1.ForeColor = foregroundColor;

            // The inner TreeView is colored as well as its wrapper control.
            shellTreeView1.m_TreeView.BackColor = backgroundColor;
            shellTreeView1.m_TreeView.ForeColor = foregroundColor;

            // Apply to triStateCheckBoxesListView1
            triStateCheckBoxesListView1.BackColor = backgroundColor;
            triStateCheckBoxesListView1.ForeColor = foregroundColor;

            UpdateTimeFormatDarkMode(isDarkMode);

            // Set the header background color for owner-drawn headers
            triStateCheckBoxesListView1._headerBackColor = headerColor;
            triStateCheckBoxesListView1._headerForeColor = foregroundColor;

            // Force invalidate to redraw everything
            shellTreeView1.Invalidate();

            // Disable OwnerDraw to force full invalidation, then set it back as it was, so that
            // owner-drawn headers draw the colors set above.
            bool bOwnerDraw = triStateCheckBoxesListView1.OwnerDraw;
            triStateCheckBoxesListView1.OwnerDraw = false;
            triStateCheckBoxesListView1.Invalidate();
            triStateCheckBoxesListView1.OwnerDraw = bOwnerDraw;
        }

        private void OnRefreshTreeNodeFinished(object sender, EventArgs e)
        {
            // RefreshList() is called here after the programmatic refresh of the treeview
            RefreshList();
        }

        /// <summary>
        /// Get rid of shell tree and listview resources
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the tree was added to components in the constructor. The child controls are
            // still released by base.Dispose, since they are children of this control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Can be called from external initiators to refresh the list, calls internally the handle event
        /// </summary>
        public void RefreshList()
        {
            // Takes the same path as a user selection, passing SelectionChangedArgs built from
            // true, whose ForceRefresh value reaches SetCurrentParent.
            m_treeView_SelectionChanged(this, new ShellTreeView.SelectionChangedArgs(true));
        }

        /// <summary>
        /// Handle for the tree selection change
        /// </summary>
        private void m_treeView_SelectionChanged(object sender, ShellTreeView.SelectionChangedArgs e)
        {
            try
            {
                TreeNode selTreeNode = shellTreeView1.m_TreeView.SelectedNode;
                ShellItem selItem = shellTreeView1.SelectedFolder;

                ologger.LogToFile(String.Format("Selection has been changed to {0}, Populate LIST ASYNC.", selTreeNode.Name),
                        LogActionStatus.OPERATION_FAILED, LogActionType.DISPLAY_ONLY);
                TreeNode rootNode = shellTreeView1.m_TreeView.Nodes[0];

                // The Computer node is recognized only by its localized text from the map. If the
                // map has no Computer entry, the indexer throws and the handler logs the exception
                // instead of repopulating.
                if (selTreeNode.Text == m_mapSpecialRootToDispName[SpecialRootNodes.Computer])
                {
                    m_currentColSorter = myComputerSorter;
                }
                else
                {
                    m_currentColSorter = lvwColumnSorter;
                }

                // Reinstalling on every selection keeps the list's sorter and m_currentColSorter
                // the same object, which OnListColumnClicked relies on.
                triStateCheckBoxesListView1.ListViewItemSorter = m_currentColSorter;

                // Population is asynchronous, so the list may still show the old items when this
                // handler returns.
                triStateCheckBoxesListView1.SetCurrentParent(selItem, selTreeNode, true, e.ForceRefresh);
                triStateCheckBoxesListView1.PopulateAsync();
            }
            catch (Exception ex)
            {
                ologger.LogToFile("TreeView Selection Changed Handler Exception : " + ex.Message, LogActionStatus.OPERATION_FAILED);
            }
        }
        private void OnTreeViewCheckChanged(object sender, ShellTreeView.ItemCheckChangedEventArgs args)
        {
            RefreshListViewForTreeChange(args);
        }

        /// <summary>
        /// The timer fires once (the period is Infinite) on a thread-pool thread. The update is
        /// therefore marshalled to the UI thread, and the timer disposes itself when its callback
        /// ends.
        /// </summary>
        private void RefreshListViewForTreeChange(ShellTreeView.ItemCheckChangedEventArgs args)
        {
            try
            {
                // Add a small delay to ensure TreeView has finished updating its state
                System.Threading.Timer refreshTimer = null;
                // refreshTimer is declared first so the callback can capture it; the
                // null-conditional Dispose tolerates a callback that runs before the assignment is
                // seen.
                refreshTimer = new System.Threading.Timer(_ =>
                {
                    try
                    {
                        // Timer callbacks run off the UI thread, so this branch is the usual one.
                        // Invoke blocks the timer thread until the list update finishes.
                        if (InvokeRequired)
                        {
                            Invoke(new MethodInvoker(() =>
                            {
                                // Get the currently selected TreeNode
                                var selectedTreeNode = shellTreeView1.m_TreeView.SelectedNode;
                                // With no selected node there is nothing to copy, so the list is
                                // left as it is.
                                if (selectedTreeNode != null)
                                {
                                    // Update all items in the ListView to match current TreeView state
                                    triStateCheckBoxesListView1.UpdateAllItemStatesFromTreeNode(selectedTreeNode);
                                }
                            }));
                        }
                        else
                        {
                            // Get the currently selected TreeNode
                            var selectedTreeNode = shellTreeView1.m_TreeView.SelectedNode;
                            if (selectedTreeNode != null)
                            {
                                // Update all items in the ListView to match current TreeView state
                                triStateCheckBoxesListView1.UpdateAllItemStatesFromTreeNode(selectedTreeNode);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ologger != null)
                        {
                            ologger.LogException("Error in delayed ListView refresh: ", ex);
                        }
                    }
                    finally
                    {
                        // Disposing here releases the one-shot timer after its single run, whether
                        // or not the update threw.
                        refreshTimer?.Dispose();
                    }
                }, null, 50, Timeout.Infinite); // 50ms delay
            }
            catch (Exception ex)
            {
                if (ologger != null)
                {
                    ologger.LogException("Error refreshing ListView for tree change: ", ex);
                }
            }
        }

        /// <summary>
        /// Returns null for a null item, for an item that is not a file-system item, or when
        /// reading the path throws; only the last case is logged.
        /// </summary>
        private string GetSafeFileSystemPath(ShellItem item)
        {
            if (item == null)
                return null;

            try
            {
                // First check if it's a file system item
                if (!item.IsFileSystem)
                    return null;

                // Try to get the file system path
                return item.FileSystemPath;
            }
            catch (Exception ex)
            {
                // Log the failure but don't crash
                if (ologger != null)
                {
                    // Only DisplayName is read for the message, since reading the path is what
                    // failed.
                    ologger.LogException($"Failed to get FileSystemPath for item '{item.DisplayName}': ", ex);
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the display name of the shell item given by its parsing name (GUID) under the given folder
        /// </summary>
        private string GetDispNameOfGUID(IShellFolder parentFolder, string sGUID)
        {
            // Parses the string relative to parentFolder into a PIDL and asks the folder for its
            // NORMAL display name as a STRRET. That is converted into a 512-character buffer and
            // the PIDL is freed, so the result is the text the shell shows for that item.
            IntPtr pidl = IntPtr.Zero;
            uint pchEaten = 0;
            uint attributes = 0;
            parentFolder.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, sGUID, out pchEaten, out pidl, ref attributes);

            StringBuilder sbName = new StringBuilder(512);
            STRRET strRet = new STRRET();
            parentFolder.GetDisplayNameOf(pidl, SHGNO.NORMAL, out strRet);
            ShlWapi.StrRetToBuf(ref strRet, pidl, sbName, (uint)sbName.Capacity);
            Shell32.ILFree(pidl);

            return sbName.ToString();
        }

        /// <summary>
        /// Maps specific folders to their display names as seen in the treeview
        /// Trick to get the correct display names independently of language 
        /// </summary>
        private void MapSpecialFoldersToNames()
        {
            // Each name is resolved against the desktop folder. Only the Libraries lookup is
            // guarded, so a failure in an earlier lookup leaves the later entries unset and
            // propagates to the constructor's second stage, which logs it.
            var desktopFolder = ShellItem.Desktop.GetIShellFolder();
            string sDispName;

            // COMPUTER
            sDispName = GetDispNameOfGUID(desktopFolder, "::{20d04fe0-3aea-1069-a2d8-08002b30309d}");
            m_mapSpecialRootToDispName[SpecialRootNodes.Computer] = sDispName;

            // CONTROL PANEL
            sDispName = GetDispNameOfGUID(desktopFolder, "::{21EC2020-3AEA-1069-A2DD-08002B30309D}");
            m_mapSpecialRootToDispName[SpecialRootNodes.ControlPanel] = sDispName;

            // NETWORK
            sDispName = GetDispNameOfGUID(desktopFolder, "::{F02C1A0D-BE21-4350-88B0-7367FC96EF3C}");
            m_mapSpecialRootToDispName[SpecialRootNodes.Network] = sDispName;

            // RECYCLE BIN
            sDispName = GetDispNameOfGUID(desktopFolder, "::{645FF040-5081-101B-9F08-00AA002F954E}");
            m_mapSpecialRootToDispName[SpecialRootNodes.RecycleBin] = sDispName;

            //?  User Profile
            sDispName = GetDispNameOfGUID(desktopFolder, "::{59031a47-3f72-44a7-89c5-5595fe6b30ee}");
            m_mapSpecialRootToDispName[SpecialRootNodes.UserProfile] = sDispName;

            // LIBRARIES
            try
            {
                sDispName = GetDispNameOfGUID(desktopFolder, "::{031E4825-7B94-4dc3-B131-E946B44C8DD5}");
                m_mapSpecialRootToDispName[SpecialRootNodes.Libraries] = sDispName;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// These values are the keys of m_mapSpecialRootToDispName and are passed unchanged to the
        /// tree's PreventRootFolder.
        /// </summary>
        public enum SpecialRootNodes
        {
            Computer = 1,
            ControlPanel = 16,
            Network = 4096,
            RecycleBin = 65536,
            UserProfile = 1048576,
            Libraries = 16777216
        }

        /// <summary>
        /// Only folders whose display name was mapped are forwarded. Below major version 6, or when
        /// the Libraries lookup failed, the request is refused with false.
        /// </summary>
        public bool PreventRootFolder(SpecialRootNodes folder)
        {
            if (m_mapSpecialRootToDispName.ContainsKey(folder))
            {
                shellTreeView1.PreventRootFolder(folder);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the tree node whose path equals requestedPath, ignoring case. The tree's node in
        /// action is tried first, then the tree node behind the list's first selected item.
        /// bChecked is applied to that node and to the selected list item, and then the list is
        /// refilled.
        /// </summary>
        public void SetNodeInActionState(bool bChecked, string requestedPath)
        {

            string sNodeInActionPath = "", sListItemPath = "";
            TreeNode selectedNode = null;

            try
            {
                sNodeInActionPath = "";
                // Each path read sits in its own try block, so a missing tag, item or selection
                // leaves that path unresolved instead of aborting the method.
                try
                {
                    if (((ShellTreeView.TreeNodeData)shellTreeView1.m_NodeInAction.Tag).m_item != null)
                    {
                        try
                        {
                            sNodeInActionPath = ((ShellTreeView.TreeNodeData)shellTreeView1.m_NodeInAction.Tag).m_item.FileSystemPath;
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                catch (Exception)
                { }


                sListItemPath = "";
                try
                {
                    if (((TriStateCheckBoxesListView.ListViewItemData)this.triStateCheckBoxesListView1.SelectedItems[0].Tag).m_CorrespondingTreeNode != null)
                    {
                        try
                        {
                            sListItemPath = ((ShellTreeView.TreeNodeData)
                                ((TriStateCheckBoxesListView.ListViewItemData)this.triStateCheckBoxesListView1.SelectedItems[0].Tag).m_CorrespondingTreeNode.Tag).m_item.FileSystemPath;
                        }
                        catch (Exception)
                        {

                        }

                    }
                }
                catch (Exception)
                { }

                // When both paths match, the node in action wins.
                if (String.Compare(requestedPath, sNodeInActionPath, true) == 0)
                {
                    selectedNode = shellTreeView1.m_NodeInAction;
                }
                else
                    if (String.Compare(requestedPath, sListItemPath, true) == 0)
                {
                    try
                    {
                        selectedNode = ((TriStateCheckBoxesListView.ListViewItemData)this.triStateCheckBoxesListView1.SelectedItems[0].Tag).m_CorrespondingTreeNode;
                    }
                    catch (Exception)
                    {

                    }

                }

                // selectedNode is still null here when requestedPath matches neither path, and it
                // is passed on as it is.
                shellTreeView1.SetNodeCheckState(selectedNode, bChecked);

                try
                {
                    // With no selected item, SelectedItems[0] throws and the catch skips the list
                    // update; Refill still runs.
                    if (this.triStateCheckBoxesListView1.SelectedItems[0] != null)
                    {
                        this.triStateCheckBoxesListView1.SelectedItems[0].Checked = bChecked;
                    }
                }
                catch (Exception)
                {

                }

                this.triStateCheckBoxesListView1.Refill();
            }
            catch (Exception ex)
            {
                ologger.LogException("While unchecking unwanted node : ", ex);
            }

            return;
        }

        public void DisablePreventionList()
        {
            this.shellTreeView1.DisablePreventionList();
        }

        public void DistributeListViewColumns()
        {
            // Integer division: a 500-pixel list gives 166 pixels per column, leaving 2 pixels
            // unassigned.
            int widthPerCol = triStateCheckBoxesListView1.Width / 3;
            this.COL_DateModified.Width = widthPerCol;
            this.COL_Name.Width = widthPerCol;
            this.COL_Size.Width = widthPerCol;
        }

    }
}
