// Stand-in for ShellTreeView of the customised GongSolutions.Shell library: the folder tree of the shell namespace,
// here over the file system (see ShellItem), with three-state checks. Only the members SylaNex calls.
// Folders are read when their node first expands. Checking a folder checks everything below it; a folder whose
// content is partly checked shows half-checked. A folder's checked files are kept on its node when the folder
// itself is only partly checked.
// Selection file (SaveSelection, LoadSelection, LoadQueueGUI, LoadAllSelectionsAsync): UTF-8 text, one absolute
// path a line, each a checked folder (with all it holds) or a checked file whose folder is not wholly checked.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using JalteTra;

namespace GongSolutions.Shell
{
    public class ShellTreeView : UserControl
    {
        public enum HiddenNodeTypes
        {
            /// <summary>Folders that cannot be read are left out of the tree.</summary>
            faulty,
            none
        }

        public enum StateAction { Checked = 0, Unchecked }

        public class TreeNodeData
        {
            public ShellItem m_item;
            internal CheckState State;
            /// <summary>Checked files of a half-checked folder (a checked folder holds all its files).</summary>
            internal HashSet<string> CheckedFiles = new HashSet<string>();
            internal bool Populated;
        }

        public class ItemCheckChangedEventArgs : EventArgs
        {
            public ShellItem Item;
            public StateAction Action;
        }

        public class SelectionEnumFinishedEventArgs : EventArgs
        {
            public List<string> Selection;
        }

        public class SaveLoadSelectionFinishedEventArgs : EventArgs
        {
            public enum ActionType { SAVE = 0, LOAD_SELECTIONS = 1, LOAD_QUEUE_GUI = 2, LOAD_ALL = 3 }
            public ActionType Action;
            public string FileName;
            public int SelectionCount;
        }

        public class SelectionChangedArgs : EventArgs
        {
            public SelectionChangedArgs(bool forceRefresh)
            {
                ForceRefresh = forceRefresh;
            }

            public bool ForceRefresh { get; private set; }
        }

        public delegate void ItemCheckChangedEventHandler(object sender, ItemCheckChangedEventArgs args);
        public delegate void SelectionEnumFinishedEventHandler(object sender, SelectionEnumFinishedEventArgs args);
        public delegate void LoadingSelectionFinishedEventHandler(object sender, SaveLoadSelectionFinishedEventArgs args);
        public delegate void SelectionChangedEventHandler(object sender, SelectionChangedArgs args);
        public delegate void RefreshNodeFinishedEventHandler(object sender, EventArgs args);

        public event SelectionChangedEventHandler SelectionChanged;
        public event ItemCheckChangedEventHandler ItemCheckChanged;
        public event SelectionEnumFinishedEventHandler SelectionEnumFinished;
        public event LoadingSelectionFinishedEventHandler LoadingSelectionFinished;
        public event EventHandler UIInitFinished;
        public event RefreshNodeFinishedEventHandler RefreshNodeFinished;

        public TreeView m_TreeView = new TreeView();
        /// <summary>The node whose check the user changed last.</summary>
        public TreeNode m_NodeInAction;
        public string LoadingNodeCaption { get; set; }
        public ShowHidden ShowHidden { get; set; }

        public ShellItem SelectedFolder
        {
            get { return Data(m_TreeView.SelectedNode)?.m_item; }
        }

        Logger m_logger;
        HiddenNodeTypes m_hiddenType = HiddenNodeTypes.faulty;
        List<string> m_ignoredDrives;
        TriStateCheckBoxesListView m_listView;
        readonly HashSet<string> m_prevented = new HashSet<string>();

        public ShellTreeView(int dpi, Color backColor, Color foreColor)
        {
            BackColor = m_TreeView.BackColor = backColor;
            ForeColor = m_TreeView.ForeColor = foreColor;
            m_TreeView.Dock = DockStyle.Fill;
            m_TreeView.HideSelection = false;
            m_TreeView.ImageList = CheckStateImages.Create(dpi);
            m_TreeView.BeforeExpand += (s, e) => Populate(e.Node, false);
            m_TreeView.AfterSelect += (s, e) => SelectionChanged?.Invoke(this, new SelectionChangedArgs(false));
            m_TreeView.NodeMouseClick += (s, e) =>
            {
                // A click on the check box in front of the name changes the check.
                if (e.Button == MouseButtons.Left && e.X < e.Node.Bounds.Left && e.X >= e.Node.Bounds.Left - m_TreeView.ImageList.ImageSize.Width - 4)
                    CheckByUser(e.Node, Data(e.Node)?.State != CheckState.Checked);
            };
            m_TreeView.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Space && m_TreeView.SelectedNode != null)
                    CheckByUser(m_TreeView.SelectedNode, Data(m_TreeView.SelectedNode)?.State != CheckState.Checked);
            };
            Controls.Add(m_TreeView);
        }

        public void setLogger(Logger logger) { m_logger = logger; }
        public void SetHiddenNodeType(HiddenNodeTypes type) { m_hiddenType = type; }
        public void SetIgnoredDriveLetters(List<string> drives) { m_ignoredDrives = drives; }
        public void SetAssociatedListView(TriStateCheckBoxesListView listView) { m_listView = listView; }

        internal bool ShowsHidden { get { return ShowHidden == ShowHidden.files; } }

        internal static TreeNodeData Data(TreeNode node)
        {
            return node?.Tag as TreeNodeData;
        }

        /// <summary>Fills the tree with the desktop and its items, selects the desktop and reports UIInitFinished.</summary>
        public void PopulateDesktopItems()
        {
            m_TreeView.Nodes.Clear();
            TreeNode desktop = NewNode(ShellItem.Desktop, CheckState.Unchecked);
            m_TreeView.Nodes.Add(desktop);
            desktop.Expand();
            m_TreeView.SelectedNode = desktop;
            UIInitFinished?.Invoke(this, EventArgs.Empty);
        }

        TreeNode NewNode(ShellItem item, CheckState state)
        {
            var node = new TreeNode(item.DisplayName) { Name = item.FileSystemPath ?? item.DisplayName, Tag = new TreeNodeData { m_item = item, State = state } };
            node.ImageIndex = node.SelectedImageIndex = (int)state;
            if (item.SpecialName != null || ShellItem.HasSubfolders(item.FileSystemPath))
                node.Nodes.Add(new TreeNode(LoadingNodeCaption ?? ""));
            return node;
        }

        /// <summary>
        /// Reads the node's child folders once, or again when forced; nodes of folders that are still there keep
        /// their checks and children. A new child takes the check of a wholly checked or unchecked parent.
        /// </summary>
        internal void Populate(TreeNode node, bool force)
        {
            TreeNodeData data = Data(node);
            if (data == null || (data.Populated && !force))
                return;
            var existing = new Dictionary<string, TreeNode>();
            foreach (TreeNode child in node.Nodes)
                if (Data(child) != null)
                    existing[child.Name] = child;
            List<ShellItem> children;
            try
            {
                children = data.m_item.GetChildren(true, false, ShowsHidden, m_hiddenType == HiddenNodeTypes.faulty, m_ignoredDrives);
            }
            catch (Exception ex)
            {
                m_logger?.LogException("Cannot read folder " + node.Name, ex);
                children = new List<ShellItem>();
            }
            m_TreeView.BeginUpdate();
            node.Nodes.Clear();
            foreach (ShellItem item in children)
            {
                TreeNode child;
                if (!existing.TryGetValue(item.FileSystemPath ?? item.DisplayName, out child))
                    child = NewNode(item, data.State == CheckState.Checked && !m_prevented.Contains(item.SpecialName ?? "") ? CheckState.Checked : CheckState.Unchecked);
                node.Nodes.Add(child);
            }
            data.Populated = true;
            m_TreeView.EndUpdate();
        }

        public void ReCreateNodeChildren(TreeNode node)
        {
            Populate(node, true);
            RefreshNodeFinished?.Invoke(this, EventArgs.Empty);
        }

        bool IsPrevented(TreeNode node)
        {
            string special = Data(node)?.m_item.SpecialName;
            return special != null && m_prevented.Contains(special);
        }

        /// <summary>A check by the user: a prevented root folder cannot be checked.</summary>
        internal void CheckByUser(TreeNode node, bool bChecked)
        {
            if (Data(node) == null || (bChecked && IsPrevented(node)))
                return;
            m_NodeInAction = node;
            SetNodeCheckState(node, bChecked);
        }

        /// <summary>Checks or unchecks the node with all below it, updates the folders above it, reports ItemCheckChanged.</summary>
        public void SetNodeCheckState(TreeNode node, bool bChecked)
        {
            if (Data(node) == null)
                return;
            SetStateDown(node, bChecked ? CheckState.Checked : CheckState.Unchecked);
            UpdateParents(node.Parent);
            ItemCheckChanged?.Invoke(this, new ItemCheckChangedEventArgs { Item = Data(node).m_item, Action = bChecked ? StateAction.Checked : StateAction.Unchecked });
        }

        void SetStateDown(TreeNode node, CheckState state)
        {
            TreeNodeData data = Data(node);
            if (data == null || (state == CheckState.Checked && IsPrevented(node)))
                return;
            data.State = state;
            data.CheckedFiles.Clear();
            node.ImageIndex = node.SelectedImageIndex = (int)state;
            foreach (TreeNode child in node.Nodes)
                SetStateDown(child, state);
        }

        /// <summary>Works out each folder's check from its child folders and files, from node up to the desktop.</summary>
        void UpdateParents(TreeNode node)
        {
            for (; node != null; node = node.Parent)
            {
                TreeNodeData data = Data(node);
                List<string> files = Files(data);
                if (data.State == CheckState.Checked)
                    data.CheckedFiles.UnionWith(files);
                bool any = data.CheckedFiles.Count > 0, all = files.All(data.CheckedFiles.Contains);
                foreach (TreeNode child in node.Nodes)
                {
                    CheckState childState = Data(child)?.State ?? CheckState.Unchecked;
                    any |= childState != CheckState.Unchecked;
                    all &= childState == CheckState.Checked;
                }
                data.State = !any ? CheckState.Unchecked : (all && !IsPrevented(node)) ? CheckState.Checked : CheckState.Indeterminate;
                if (data.State != CheckState.Indeterminate)
                    data.CheckedFiles.Clear();
                node.ImageIndex = node.SelectedImageIndex = (int)data.State;
            }
        }

        List<string> Files(TreeNodeData data)
        {
            try
            {
                return data.m_item.GetChildren(false, true, ShowsHidden, false, null).Select(f => f.FileSystemPath).ToList();
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        internal CheckState GetFileState(TreeNode folder, string path)
        {
            TreeNodeData data = Data(folder);
            if (data == null || data.State == CheckState.Unchecked)
                return CheckState.Unchecked;
            return data.State == CheckState.Checked || data.CheckedFiles.Contains(path) ? CheckState.Checked : CheckState.Unchecked;
        }

        /// <summary>Checks or unchecks one file of the folder, then updates the folder and those above it.</summary>
        internal void SetFileCheckState(TreeNode folder, ShellItem file, bool bChecked)
        {
            TreeNodeData data = Data(folder);
            Populate(folder, false);
            if (data.State == CheckState.Checked)
                data.CheckedFiles.UnionWith(Files(data));
            data.State = CheckState.Indeterminate; // worked out again by UpdateParents
            if (bChecked)
                data.CheckedFiles.Add(file.FileSystemPath);
            else
                data.CheckedFiles.Remove(file.FileSystemPath);
            UpdateParents(folder);
            ItemCheckChanged?.Invoke(this, new ItemCheckChangedEventArgs { Item = file, Action = bChecked ? StateAction.Checked : StateAction.Unchecked });
        }

        /// <summary>The checked paths: each wholly checked folder, and the checked files of the others.</summary>
        List<string> Selection()
        {
            var paths = new List<string>();
            foreach (TreeNode node in m_TreeView.Nodes)
                Collect(node, paths);
            return paths;
        }

        void Collect(TreeNode node, List<string> paths)
        {
            TreeNodeData data = Data(node);
            if (data == null || data.State == CheckState.Unchecked)
                return;
            if (data.State == CheckState.Checked && data.m_item.IsFileSystem)
            {
                paths.Add(data.m_item.FileSystemPath);
                return;
            }
            Populate(node, false);
            paths.AddRange(data.CheckedFiles.OrderBy(p => p, StringComparer.Ordinal));
            foreach (TreeNode child in node.Nodes)
                Collect(child, paths);
        }

        public void QuerySelection()
        {
            SelectionEnumFinished?.Invoke(this, new SelectionEnumFinishedEventArgs { Selection = Selection() });
        }

        public void SaveSelection(string sFile, bool bAsync)
        {
            Run(bAsync, () =>
            {
                List<string> paths = Selection();
                File.WriteAllLines(sFile, paths);
                Finished(SaveLoadSelectionFinishedEventArgs.ActionType.SAVE, sFile, paths.Count);
            });
        }

        public void LoadSelection(string sFile, bool bAsync)
        {
            Run(bAsync, () => Finished(SaveLoadSelectionFinishedEventArgs.ActionType.LOAD_SELECTIONS, sFile, Load(sFile, true)));
        }

        public void LoadQueueGUI(string sFile, bool bAsync)
        {
            Run(bAsync, () => Finished(SaveLoadSelectionFinishedEventArgs.ActionType.LOAD_QUEUE_GUI, sFile, Load(sFile, true)));
        }

        /// <summary>
        /// Loads both files (either may be missing) in the plain form above; false, and nothing done, when neither
        /// exists. The cold-storage flag makes no difference to the file-system tree.
        /// </summary>
        public bool LoadAllSelectionsAsync(string dataSelPath, string queueGuiXmlPath, bool bColdStorageTree)
        {
            if (!File.Exists(dataSelPath) && !File.Exists(queueGuiXmlPath))
                return false;
            Run(true, () => Finished(SaveLoadSelectionFinishedEventArgs.ActionType.LOAD_ALL, dataSelPath, Load(dataSelPath, true) + Load(queueGuiXmlPath, false)));
            return true;
        }

        void Run(bool bAsync, Action action)
        {
            if (bAsync && IsHandleCreated)
                BeginInvoke(action);
            else
                action();
        }

        void Finished(SaveLoadSelectionFinishedEventArgs.ActionType action, string file, int count)
        {
            LoadingSelectionFinished?.Invoke(this, new SaveLoadSelectionFinishedEventArgs { Action = action, FileName = file, SelectionCount = count });
        }

        /// <summary>Checks the paths the file names (after clearing all checks when asked); returns how many it found.</summary>
        int Load(string sFile, bool clear)
        {
            if (!File.Exists(sFile))
                return 0;
            if (clear)
                foreach (TreeNode node in m_TreeView.Nodes)
                    SetStateDown(node, CheckState.Unchecked);
            int count = 0;
            foreach (string line in File.ReadAllLines(sFile))
            {
                string path = line.Trim();
                bool isFolder = Directory.Exists(path);
                TreeNode node = path.Length == 0 || (!isFolder && !File.Exists(path)) ? null : FindNode(isFolder ? path : Path.GetDirectoryName(path));
                if (node == null)
                {
                    m_logger?.LogToFile("Selected path not found: " + path, LogActionStatus.ERROR);
                    continue;
                }
                if (isFolder)
                {
                    SetStateDown(node, CheckState.Checked);
                    UpdateParents(node.Parent);
                }
                else
                {
                    TreeNodeData data = Data(node);
                    Populate(node, false);
                    if (data.State != CheckState.Checked)
                        data.CheckedFiles.Add(path);
                    if (data.State == CheckState.Unchecked)
                        data.State = CheckState.Indeterminate;
                    UpdateParents(node);
                }
                count++;
            }
            m_listView?.Refill();
            return count;
        }

        /// <summary>The node of a folder, reached from the desktop item or drive whose path holds it most closely.</summary>
        TreeNode FindNode(string folder)
        {
            folder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar);
            TreeNode best = null;
            var roots = new List<TreeNode>();
            foreach (TreeNode desktop in m_TreeView.Nodes)
            {
                Populate(desktop, false);
                foreach (TreeNode item in desktop.Nodes)
                {
                    Populate(item, false);
                    roots.Add(item);
                    if (Data(item)?.m_item.SpecialName == "Computer")
                        roots.AddRange(item.Nodes.Cast<TreeNode>());
                }
            }
            foreach (TreeNode root in roots)
            {
                string rootPath = Data(root)?.m_item.FileSystemPath?.TrimEnd(Path.DirectorySeparatorChar);
                if (rootPath != null && (folder == rootPath || folder.StartsWith(rootPath + Path.DirectorySeparatorChar)) && (best == null || rootPath.Length > best.Name.TrimEnd(Path.DirectorySeparatorChar).Length))
                    best = root;
            }
            TreeNode node = best;
            while (node != null && node.Name.TrimEnd(Path.DirectorySeparatorChar) != folder)
            {
                Populate(node, false);
                node = node.Nodes.Cast<TreeNode>().FirstOrDefault(n => Data(n) != null && (folder + Path.DirectorySeparatorChar).StartsWith(n.Name.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar));
            }
            return node;
        }

        /// <summary>Keeps the named root folder (Genie_ShellTreeList.SpecialRootNodes) from being checked.</summary>
        public void PreventRootFolder(Enum folder)
        {
            m_prevented.Add(folder.ToString());
            foreach (TreeNode desktop in m_TreeView.Nodes)
                foreach (TreeNode item in desktop.Nodes)
                    if (IsPrevented(item) && Data(item).State == CheckState.Checked)
                        SetNodeCheckState(item, false);
        }

        public void DisablePreventionList()
        {
            m_prevented.Clear();
        }
    }
}
