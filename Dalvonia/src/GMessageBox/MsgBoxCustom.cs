using System;
using System.Drawing;
using System.Windows.Forms;

namespace GMessageBox
{
    /// <summary>
    /// A modal message box drawn in the theme's colours.
    /// </summary>
    public static class MsgBoxCustom
    {
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon,
            Color foreColor, Color backColor, MessageBoxDefaultButton defaultButton)
        {
            DialogResult[] results = GetResults(buttons);
            using (Form form = new Form())
            {
                form.Text = caption;
                form.BackColor = backColor;
                form.ForeColor = foreColor;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterScreen;
                form.MinimizeBox = false;
                form.MaximizeBox = false;
                form.ShowInTaskbar = false;
                form.TopMost = true;

                Icon image = GetIcon(icon);
                int left = 12;
                if (image != null)
                {
                    form.Controls.Add(new PictureBox { Image = image.ToBitmap(), Location = new Point(12, 12), Size = new Size(32, 32) });
                    left = 56;
                }
                Size textSize = TextRenderer.MeasureText(text ?? "", form.Font, new Size(400, 0), TextFormatFlags.WordBreak);
                Label label = new Label { Text = text, Location = new Point(left, 12), Size = new Size(textSize.Width + 4, textSize.Height + 4) };
                form.Controls.Add(label);

                int buttonsTop = Math.Max(label.Bottom, 44) + 16;
                int width = Math.Max(label.Right + 12, results.Length * 86 + 12);
                form.ClientSize = new Size(width, buttonsTop + 35);
                for (int i = 0; i < results.Length; i++)
                {
                    Button button = new Button
                    {
                        Text = results[i].ToString(),
                        DialogResult = results[i],
                        Size = new Size(80, 26),
                        Location = new Point(width - (results.Length - i) * 86, buttonsTop),
                        FlatStyle = FlatStyle.Flat,
                        ForeColor = foreColor,
                        BackColor = backColor
                    };
                    form.Controls.Add(button);
                    if (results[i] == DialogResult.Cancel || (results.Length == 1))
                    {
                        form.CancelButton = button;
                    }
                    if (i == Math.Min((int)defaultButton >> 8, results.Length - 1))
                    {
                        form.AcceptButton = button;
                        form.ActiveControl = button;
                    }
                }
                return form.ShowDialog();
            }
        }

        private static DialogResult[] GetResults(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo: return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Retry, DialogResult.Cancel };
                default: return new[] { DialogResult.OK };
            }
        }

        private static Icon GetIcon(MessageBoxIcon icon)
        {
            switch (icon)
            {
                case MessageBoxIcon.Error: return SystemIcons.Error;
                case MessageBoxIcon.Question: return SystemIcons.Question;
                case MessageBoxIcon.Warning: return SystemIcons.Warning;
                case MessageBoxIcon.Information: return SystemIcons.Information;
                default: return null;
            }
        }
    }
}
