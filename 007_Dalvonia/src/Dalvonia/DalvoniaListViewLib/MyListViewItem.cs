using System.Windows.Forms;

namespace DalvoniaListViewLib
{
    public class MyListViewItem : ListViewItem
    {
        public bool IsSpecial;
        public bool IsFolder;
    }
}
