using System.Windows.Forms;

namespace DalvoniaListViewLib
{
    /// <summary>
    /// A browse-list entry: its server path, whether it is a folder or a special top-level
    /// entry (cold storage), and a three-state check box drawn from the list's CheckStates
    /// images (index = CheckState: unchecked, checked, indeterminate).
    /// </summary>
    public class MyListViewItem : ListViewItem
    {
        public bool IsSpecial;
        public bool IsFolder;
        public string ItemPath;
        private CheckState _checkState;

        public MyListViewItem()
        {
            CheckState = CheckState.Unchecked;
        }

        public CheckState CheckState
        {
            get { return _checkState; }
            set
            {
                _checkState = value;
                ImageIndex = (int)value;
            }
        }
    }
}
