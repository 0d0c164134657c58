using System;
using System.Windows.Forms;
using Dalvonia;

namespace QuavaNix
{
    public static class QuavaNixMain
    {
        static RestoreForm _form;
        static NotifyIcon _tray;

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Settings settings = Settings.GetInstance();
            settings.LoadFeaturesXML();
            settings.UpdatePaths();
            _form = new RestoreForm();
            Application.Run(_form);
        }

        /// <summary>
        /// Shows the restore in the notification area; called again on every progress update.
        /// </summary>
        public static void ShowTray()
        {
            if (_form.InvokeRequired)
            {
                _form.BeginInvoke(new MethodInvoker(ShowTray));
                return;
            }
            if (_tray == null)
                _tray = new NotifyIcon { Icon = _form.Icon, Text = _form.Text };
            _tray.Visible = true;
        }

        public static void CloseApp()
        {
            if (_tray != null)
                _tray.Visible = false;
            Application.Exit();
        }

        /// <summary>
        /// Mono reports no interactive session; there a display means a user sees the window.
        /// </summary>
        public static bool IsInteractive()
        {
            return Environment.UserInteractive || Environment.GetEnvironmentVariable("DISPLAY") != null;
        }
    }
}
