using System.Drawing;
using System.Windows.Forms;

namespace Dalvonia
{
    public class TransparentLabel : Label
    {
        public TransparentLabel()
        {
            BackColor = Color.Transparent;
        }
    }
}
