// Part of the GongSolutions.Shell stand-in: the three check-box pictures that the tree and the list show in front
// of each item, in CheckState order (Unchecked, Checked, Indeterminate).
using System.Drawing;
using System.Windows.Forms;

namespace GongSolutions.Shell
{
    internal static class CheckStateImages
    {
        internal static ImageList Create(int dpi)
        {
            int size = 16 * dpi / 96;
            var list = new ImageList { ImageSize = new Size(size, size), ColorDepth = ColorDepth.Depth32Bit };
            for (int state = 0; state < 3; state++)
            {
                var bmp = new Bitmap(size, size);
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    var box = new Rectangle(1, 1, size - 3, size - 3);
                    if (state == (int)CheckState.Indeterminate)
                        ControlPaint.DrawMixedCheckBox(g, box, ButtonState.Checked);
                    else
                        ControlPaint.DrawCheckBox(g, box, state == (int)CheckState.Checked ? ButtonState.Checked : ButtonState.Normal);
                }
                list.Images.Add(bmp);
            }
            return list;
        }
    }
}
