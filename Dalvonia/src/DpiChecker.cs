using System.Drawing;
using System.Windows.Forms;

namespace Dalvonia
{
    /// <summary>
    /// The screen resolution a form is drawn at.
    /// </summary>
    public class DpiChecker
    {
        public float dpiHorizontalResolution;

        private DpiChecker(Form form)
        {
            using (Graphics g = form.CreateGraphics())
            {
                dpiHorizontalResolution = g.DpiX;
            }
        }

        public static DpiChecker Instance(Form form)
        {
            return new DpiChecker(form);
        }
    }
}
