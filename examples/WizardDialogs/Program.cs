// Example: the dialogs that no program here opens (PIN, MigrationInfo, MigrationRestoreFail, AccountExpiredMessage)
// and a context menu drawn by CustomContextMenuRenderer, each opened in turn as a caller would, printing what
// comes back. Given an account (e-mail, password, machine GUID), its online settings are loaded first, as a signed-in
// caller has them (AccountExpiredMessage reads IsAdmin from them).
using System;
using System.Drawing;
using System.Windows.Forms;
using Dalvonia;
using Dalvonia.Forms;
using Dalvonia.Theme;
using QuavaNix;
using QuavaNix.Restore;

namespace WizardDialogs
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Settings settings = Settings.GetInstance();
            settings.LoadFeaturesXML();
            settings.UpdatePaths();
            if (args.Length >= 4)
                Console.WriteLine("Online settings of " + args[1] + ": " + settings.LoadOnlineSettings(args[1], args[2], args[3], "", "", "", "") + ", admin " + settings._OnlineSettings.IsAdmin);

            // Preferences: a new passcode, entered twice; the caller keeps its hash as the client passcode.
            using (PIN pin = new PIN(true))
            {
                DialogResult result = pin.ShowDialog();
                Console.WriteLine("PIN (new passcode): " + result + ", PassCode " + pin.PassCode);
                if (result == DialogResult.OK)
                {
                    settings._Configurations.PassCode = pin.PassCode;
                    settings._Configurations.EnablePassCode = true;
                }
            }
            using (PIN pin = new PIN())
                Console.WriteLine("PIN (check): " + pin.ShowDialog());

            using (MigrationInfo migration = new MigrationInfo(args.Length > 0 ? args[0] : "OLD-PC"))
                Console.WriteLine("MigrationInfo: " + migration.ShowDialog());

            using (MigrationRestoreFail failed = new MigrationRestoreFail())
            {
                failed.eventShowLog += () => Console.WriteLine("MigrationRestoreFail: eventShowLog");
                failed.ShowDialog();
                Console.WriteLine("MigrationRestoreFail: " + failed.Code);
            }

            using (AccountExpiredMessage expired = new AccountExpiredMessage())
            {
                expired.ShowDialog();
                Console.WriteLine("AccountExpiredMessage: closed");
            }

            // A context menu drawn by the renderer, on a form in the wizard's colours; it opens at start and on a right click.
            Form form = new Form { Text = GHelper.GetResourceString("APP_TITLE", true), Width = 500, Height = 300, StartPosition = FormStartPosition.CenterScreen };
            form.BackColor = ThemeLoader.GetColor(ColorIds.Common_background);
            form.ForeColor = ThemeLoader.GetColor(ColorIds.Common_forecolor);
            ContextMenuStrip menu = new ContextMenuStrip { Renderer = new CustomContextMenuRenderer() };
            menu.Items.Add(GHelper.GetResourceString("RESTORE_TITLE", true));
            menu.Items.Add(GHelper.GetResourceString("VIEW_LOG", true));
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(GHelper.GetResourceString("CANCEL", true)).Enabled = false;
            menu.ItemClicked += (s, e) => Console.WriteLine("Context menu: " + e.ClickedItem.Text);
            form.ContextMenuStrip = menu;
            form.Shown += (s, e) => menu.Show(form, new Point(40, 40));
            form.FormClosed += (s, e) => Console.WriteLine("Context menu form: closed");
            Application.Run(form);
        }
    }
}
