using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dalvonia;

namespace QuavaNix
{
    public static class QuavaNixMain
    {
        static RestoreForm _form;
        static NotifyIcon _tray;

        /// <summary>
        /// -ShutdownSrv (the service's stop) opens no window: it asks the running wizard to close by a stop file
        /// in the data folder, and exits.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Settings settings = Settings.GetInstance();
            settings.LoadFeaturesXML();
            settings.UpdatePaths();
            string sStopFile = Path.Combine(Settings.DataFolder, "QuavaNix.stop");
            if (args.Contains("-ShutdownSrv"))
            {
                File.WriteAllText(sStopFile, "");
                return;
            }
            _form = new RestoreForm();
            // A stop file written since this wizard started closes it, as its own Close does.
            DateTime started = Process.GetCurrentProcess().StartTime.ToUniversalTime();
            Timer stopCheck = new Timer { Interval = 500, Enabled = true };
            stopCheck.Tick += (sender, e) =>
            {
                if (File.Exists(sStopFile) && File.GetLastWriteTimeUtc(sStopFile) >= started)
                {
                    File.Delete(sStopFile);
                    _form.Close();
                }
            };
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
