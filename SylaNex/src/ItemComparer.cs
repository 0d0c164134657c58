using System;
using System.Windows.Forms;
using GongSolutions.Shell;

namespace SylaNex
{
    /// <summary>
    /// Sorts the list of a folder by Column (0 Name, 1 Date Modified, 2 Size) in Order, folders above files either
    /// way; Order None keeps the order the items came in. Dates and sizes compare by the values the list keeps in
    /// the sub-items' Tag, ties by name.
    /// </summary>
    public class ItemComparer : ColumnSorter
    {
        public ItemComparer(int column) : base(column)
        {
        }

        public override int Compare(object a, object b)
        {
            if (Order == SortOrder.None)
                return 0;
            ListViewItem x = (ListViewItem)a, y = (ListViewItem)b;
            int result = IsFolder(y).CompareTo(IsFolder(x));
            if (result != 0)
                return result;
            result = CompareColumn(x, y, Column);
            if (result == 0 && Column != 0)
                result = CompareColumn(x, y, 0);
            return Order == SortOrder.Descending ? -result : result;
        }

        static bool IsFolder(ListViewItem item)
        {
            return (item.Tag as TriStateCheckBoxesListView.ListViewItemData)?.m_CorrespondingTreeNode != null;
        }

        static int CompareColumn(ListViewItem x, ListViewItem y, int column)
        {
            object tx = column < x.SubItems.Count ? x.SubItems[column].Tag : null;
            object ty = column < y.SubItems.Count ? y.SubItems[column].Tag : null;
            if (tx is IComparable && tx.GetType() == ty?.GetType())
                return ((IComparable)tx).CompareTo(ty);
            string sx = column < x.SubItems.Count ? x.SubItems[column].Text : "";
            string sy = column < y.SubItems.Count ? y.SubItems[column].Text : "";
            return string.Compare(sx, sy, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
