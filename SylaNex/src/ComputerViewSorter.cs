namespace SylaNex
{
    /// <summary>
    /// Sorts the list while Computer is selected: its drives, by Column (0 Name, 1 Date Modified, 2 Size, the
    /// drive's total size) in Order, compared as ItemComparer compares a folder's items.
    /// </summary>
    public class ComputerViewSorter : ItemComparer
    {
        public ComputerViewSorter(int column) : base(column)
        {
        }
    }
}
