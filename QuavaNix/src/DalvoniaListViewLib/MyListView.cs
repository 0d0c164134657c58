using System.Windows.Forms;

namespace DalvoniaListViewLib
{
    /// <summary>
    /// A list whose items carry their check box as their image: a click on it checks or unchecks
    /// the item (an indeterminate item becomes checked).
    /// </summary>
    public class MyListView : ListView
    {
        protected override void OnMouseDown(MouseEventArgs e)
        {
            ListViewHitTestInfo hit = HitTest(e.Location);
            if (e.Button == MouseButtons.Left && e.Clicks == 1 && hit.Location == ListViewHitTestLocations.Image && hit.Item is MyListViewItem item)
                item.CheckState = item.CheckState == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked;
            base.OnMouseDown(e);
        }
    }
}
