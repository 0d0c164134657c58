// Stand-in for TriStateCheckBoxesListView of the customised GongSolutions.Shell library: the list of the folder
// selected in the ShellTreeView, its folders then its files, with date modified, size and three-state checks that
// it reads from and writes to the tree. Only the members SylaNex calls.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using JalteTra;

namespace GongSolutions.Shell
{
    public class TriStateCheckBoxesListView : ListView
    {
        /// <summary>How dates are shown; only the dark-mode flag is set by the control.</summary>
        public class TimeFormat
        {
            public bool IsDarkMode { get; set; }
        }

        public class ListViewItemData
        {
            /// <summary>The tree node of a folder; null for a file.</summary>
            public TreeNode m_CorrespondingTreeNode;
            internal ShellItem m_item;
        }

        public TimeFormat _timeFormat;
        public Color _headerBackColor;
        public Color _headerForeColor;
        /// <summary>A check clicked on a selected item applies to every selected item.</summary>
        public bool AutoCheckSelected { get; set; }
        public string LoadingNodeCaption { get; set; }
        public bool UseTriStateCheckBoxes { get; set; }
        public string EmptyFolderCaption { get; set; }

        ShellTreeView m_tree;
        Logger m_logger;
        ShellItem m_parent;
        TreeNode m_parentNode;
        bool m_listFiles;
        TreeNode m_shownNode;
        bool m_force;
        readonly ImageList m_checkImages;

        public TriStateCheckBoxesListView(int dpi, TimeFormat tf, Color headerBack, Color fore)
        {
            _timeFormat = tf;
            _headerBackColor = headerBack;
            _headerForeColor = fore;
            FullRowSelect = true;
            m_checkImages = CheckStateImages.Create(dpi);
            MouseClick += (s, e) =>
            {
                ListViewItem item = GetItemAt(e.X, e.Y);
                if (e.Button == MouseButtons.Left && item != null && e.X < item.Bounds.Left + m_checkImages.ImageSize.Width + 4)
                    ToggleCheck(item);
            };
            KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Space && FocusedItem != null)
                    ToggleCheck(FocusedItem);
            };
            // Opening a folder of the list selects it in the tree, which lists it here.
            MouseDoubleClick += (s, e) =>
            {
                TreeNode node = (GetItemAt(e.X, e.Y)?.Tag as ListViewItemData)?.m_CorrespondingTreeNode;
                if (node != null)
                    m_tree.m_TreeView.SelectedNode = node;
            };
        }

        public void setLogger(Logger logger) { m_logger = logger; }
        public void SetShellTreeView(ShellTreeView tree) { m_tree = tree; }

        /// <summary>There is no system image list here: the list's pictures are its check boxes.</summary>
        public void UseSysImageList()
        {
            SmallImageList = m_checkImages;
        }

        /// <summary>The folder to list next; bListFiles adds its files after its folders.</summary>
        public void SetCurrentParent(ShellItem item, TreeNode node, bool bListFiles, bool forceRefresh)
        {
            m_parent = item;
            m_parentNode = node;
            m_listFiles = bListFiles;
            m_force = forceRefresh;
        }

        /// <summary>
        /// Lists the current folder once the caller has returned; a folder already shown is only rebuilt, and its
        /// folders read again, when forced.
        /// </summary>
        public void PopulateAsync()
        {
            if (IsHandleCreated)
                BeginInvoke((Action)Populate);
            else
                Populate();
        }

        void Populate()
        {
            if (m_parentNode == m_shownNode && !m_force)
            {
                Refill();
                return;
            }
            m_shownNode = m_parentNode;
            BeginUpdate();
            Items.Clear();
            if (m_parentNode != null)
            {
                m_tree.Populate(m_parentNode, m_force);
                var items = m_parentNode.Nodes.Cast<TreeNode>().Where(n => ShellTreeView.Data(n) != null)
                    .Select(n => NewItem(ShellTreeView.Data(n).m_item, n)).ToList();
                try
                {
                    if (m_listFiles)
                        items.AddRange(m_parent.GetChildren(false, true, m_tree.ShowsHidden, false, null).Select(f => NewItem(f, null)));
                }
                catch (Exception ex)
                {
                    m_logger?.LogException("Cannot list the files of " + m_parentNode.Name, ex);
                }
                if (items.Count == 0 && EmptyFolderCaption != null)
                    items.Add(new ListViewItem(EmptyFolderCaption) { ImageIndex = -1 });
                Items.AddRange(items.ToArray());
            }
            Refill();
            if (ListViewItemSorter != null)
                Sort();
            EndUpdate();
        }

        ListViewItem NewItem(ShellItem item, TreeNode node)
        {
            var lvi = new ListViewItem(item.DisplayName) { Tag = new ListViewItemData { m_CorrespondingTreeNode = node, m_item = item } };
            // The sub-items' tags hold the date and size themselves, for sorting.
            lvi.SubItems.Add(item.Modified == DateTime.MinValue ? "" : item.Modified.ToString("g")).Tag = item.Modified;
            lvi.SubItems.Add(item.Size < 0 ? "" : FormatSize(item.Size)).Tag = item.Size;
            return lvi;
        }

        static string FormatSize(long bytes)
        {
            if (bytes >= 1L << 30)
                return (bytes / (double)(1L << 30)).ToString("N1") + " GB";
            return Math.Ceiling(bytes / 1024.0).ToString("N0") + " KB";
        }

        /// <summary>Shows each item's check as the tree holds it.</summary>
        public void Refill()
        {
            foreach (ListViewItem lvi in Items)
            {
                var data = lvi.Tag as ListViewItemData;
                if (data == null)
                    continue;
                CheckState state = data.m_CorrespondingTreeNode != null
                    ? ShellTreeView.Data(data.m_CorrespondingTreeNode).State
                    : m_tree.GetFileState(m_parentNode, data.m_item.FileSystemPath);
                lvi.ImageIndex = (int)state;
            }
        }

        public void UpdateAllItemStatesFromTreeNode(TreeNode node)
        {
            if (node == m_shownNode)
                Refill();
        }

        void ToggleCheck(ListViewItem clicked)
        {
            if (!(clicked.Tag is ListViewItemData))
                return;
            bool check = clicked.ImageIndex != (int)CheckState.Checked;
            var targets = AutoCheckSelected && clicked.Selected ? SelectedItems.Cast<ListViewItem>().ToList() : new[] { clicked }.ToList();
            foreach (ListViewItem lvi in targets)
            {
                var data = lvi.Tag as ListViewItemData;
                if (data?.m_CorrespondingTreeNode != null)
                    m_tree.CheckByUser(data.m_CorrespondingTreeNode, check);
                else if (data != null)
                    m_tree.SetFileCheckState(m_parentNode, data.m_item, check);
            }
            Refill();
        }
    }
}
