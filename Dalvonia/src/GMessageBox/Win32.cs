using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace GMessageBox
{
    public static class Win32
    {
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool NativeSetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Where user32 is missing (Mono on Linux) the window's form is activated instead.
        /// </summary>
        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            try
            {
                return NativeSetForegroundWindow(hWnd);
            }
            catch (Exception)
            {
                Form form = Control.FromHandle(hWnd)?.FindForm();
                form?.Activate();
                return form != null;
            }
        }
    }
}
