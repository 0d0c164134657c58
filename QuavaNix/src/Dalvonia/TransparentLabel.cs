using System;
using System.Drawing;
using System.Windows.Forms;

namespace Dalvonia
{
    /// <summary>
    /// A label drawn over the progress bar: its background shows the solid panels behind it, and
    /// it repaints when one of them changes size.
    /// </summary>
    public class TransparentLabel : Label
    {
        public TransparentLabel()
        {
            BackColor = Color.Transparent;
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null)
                Parent.ControlAdded += (s, a) => a.Control.SizeChanged += (s2, a2) => Invalidate();
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            for (int i = Parent.Controls.Count - 1; i > Parent.Controls.GetChildIndex(this); i--)
            {
                Control sibling = Parent.Controls[i];
                Rectangle area = Rectangle.Intersect(sibling.Bounds, Bounds);
                if (sibling.Visible && !area.IsEmpty)
                {
                    using (SolidBrush brush = new SolidBrush(sibling.BackColor))
                        e.Graphics.FillRectangle(brush, area.X - Left, area.Y - Top, area.Width, area.Height);
                }
            }
        }
    }
}
