using System.Windows.Forms;

namespace DalvoniaListViewLib
{
    public class MyListView : ListView
    {
    }
}
