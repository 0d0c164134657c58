/*
 * Applies window theming to a WinForms form through DWM attributes set on its handle by P/Invoke.
 * ApplyTheme sets dark mode, then border and caption colors, and if the border color attribute is
 * refused it paints a 1-pixel border in the client area instead. It then fixes the border style
 * and centers the form.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Dalvonia
{
    public static class FormBorderHelper
    {
        /// <summary>
        /// Attribute ids passed to DwmSetWindowAttribute; 19 is only tried when setting 20 does not
        /// succeed.
        /// </summary>
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE_OLD = 19;
        private const int DWMWA_BORDER_COLOR = 34;
        private const int DWMWA_CAPTION_COLOR = 35;

        /// <summary>
        /// Sequential layout keeps the field order that the native struct expects when marshaled.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MARGINS
        {
            public int leftWidth;
            public int rightWidth;
            public int topHeight;
            public int bottomHeight;
        }

        [DllImport("dwmapi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd,ref MARGINS pMarInset);

        /// <summary>
        /// Returns an HRESULT, where 0 means success; the value is passed by reference with its
        /// size in bytes.
        /// </summary>
        [DllImport("dwmapi.dll")]
        public static extern int DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);

        /// <summary>
        /// DWM takes a COLORREF, 0x00BBGGRR. For example, Color.Red gives 0x000000FF.
        /// </summary>
        private static int ColorToInt(Color color) => ColorTranslator.ToWin32(color);

        /// <summary>
        /// darkMode is sent as the attribute value, so a nonzero value asks for the dark title bar.
        /// </summary>
        public static void ApplyDarkMode(Form form, int darkMode)
        {
            if (Environment.OSVersion.Version.Major >= 10)
            {
                try
                {
                    // The catch only sees exceptions such as a missing entry point. A failing
                    // HRESULT comes back as a return value and tries the older attribute id.
                    if (DwmSetWindowAttribute(form.Handle, DWMWA_USE_IMMERSIVE_DARK_MODE, ref darkMode, sizeof(int)) != 0)
                        DwmSetWindowAttribute(form.Handle, DWMWA_USE_IMMERSIVE_DARK_MODE_OLD, ref darkMode, sizeof(int));
                }
                catch
                {
                    // Reached only when the first call throws, so the older id gets one attempt.
                    try
                    {
                        DwmSetWindowAttribute(form.Handle, DWMWA_USE_IMMERSIVE_DARK_MODE_OLD, ref darkMode, sizeof(int));
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// True only when DWM returns 0; any exception is turned into false.
        /// </summary>
        public static bool SetBorderColor(Form form, Color color)
        {
            try
            {
                int colorValue = ColorToInt(color);
                return DwmSetWindowAttribute(form.Handle, DWMWA_BORDER_COLOR, ref colorValue, sizeof(int)) == 0;
            }
            catch
            {
                return false;
            }
        }

        public static bool SetTitleBarColor(Form form, Color color)
        {
            try
            {
                int colorValue = ColorToInt(color);
                return DwmSetWindowAttribute(form.Handle, DWMWA_CAPTION_COLOR, ref colorValue, sizeof(int)) == 0;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Each call that falls back adds another Paint handler to the form.
        /// </summary>
        public static void CreateColoredBorder(Form form, Color borderColor)
        {
            if (!SetBorderColor(form, borderColor))
            {
                form.FormBorderStyle = FormBorderStyle.Sizable;
                form.Paint += (sender, e) =>
                {
                    using (var brush = new SolidBrush(borderColor))
                    {
                        // On a 300x200 client area this fills (0,0,300,1), (0,0,1,200),
                        // (299,0,1,200) and (0,199,300,1).
                        int borderWidth = 1;

                        e.Graphics.FillRectangle(brush, 0, 0,
                            form.ClientSize.Width, borderWidth);
                        e.Graphics.FillRectangle(brush, 0, 0,
                            borderWidth, form.ClientSize.Height);
                        e.Graphics.FillRectangle(brush, form.ClientSize.Width - borderWidth, 0,
                            borderWidth, form.ClientSize.Height);
                        e.Graphics.FillRectangle(brush, 0, form.ClientSize.Height - borderWidth,
                            form.ClientSize.Width, borderWidth);
                    }
                };

                // A padding of 1 keeps docked child controls from covering the painted edge.
                form.Padding = new Padding(1);
            }
        }

        public static void ApplyTheme(Form form, Color borderColor, Color titleBarColor, int darkMode)
        {
            ApplyDarkMode(form, darkMode);
            SetBorderColor(form, borderColor);
            SetTitleBarColor(form, titleBarColor);

            // The result of this second border call decides whether the painted fallback is added.
            if (!SetBorderColor(form, borderColor))
            {
                CreateColoredBorder(form, borderColor);
            }

            // Set after the fallback, so it replaces the Sizable style that CreateColoredBorder
            // set.
            form.FormBorderStyle = FormBorderStyle.FixedSingle;
            form.StartPosition = FormStartPosition.CenterScreen;
        }
    }
}
