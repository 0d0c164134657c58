// Example: the shell tree list control (SylaNex.Genie_ShellTreeList) in a form, with the theme's colours, the
// string resources and the programs' log folder. A button shows the checked paths; a box shows hidden files.
// Given a file, it loads the selection from it at start (when it exists) and saves the selection to it on close.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Dalvonia;
using Dalvonia.Theme;
using GongSolutions.Shell;
using SylaNex;

namespace ShellTreeListExample
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Settings settings = Settings.GetInstance();
            settings.LoadFeaturesXML();
            settings.UpdatePaths();
            System.Resources.ResourceManager strings = null;
            DalvoniaResource.GetResInstance(ref strings);

            var form = new Form { Text = "Shell tree list", Width = 900, Height = 600 };
            var tree = new Genie_ShellTreeList(ThemeLoader.GetColor(ColorIds.Common_background), ThemeLoader.GetColor(ColorIds.Common_forecolor),
                ThemeLoader.GetColor(ColorIds.Common_list_view_header_backcolor), false, strings,
                settings._DalvoniaPaths.LogsFolder + Path.DirectorySeparatorChar, new List<string>(),
                (int)DpiChecker.Instance(form).dpiHorizontalResolution, new TriStateCheckBoxesListView.TimeFormat()) { Dock = DockStyle.Fill };
            var paths = new TextBox { Name = "paths", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Height = 90, Dock = DockStyle.Bottom };
            var show = new Button { Name = "show", Text = "Show selected paths", Height = 30, Dock = DockStyle.Bottom };
            show.Click += (s, e) => tree.QuerySelectedPaths();
            var hidden = new CheckBox { Text = "Show hidden files", Dock = DockStyle.Bottom };
            hidden.CheckedChanged += (s, e) => tree.ForceShowHidden = hidden.Checked;
            tree.SelectionEnumFinished += (s, e) => paths.Text = string.Join(Environment.NewLine, e.Selection);
            form.Controls.Add(tree);
            form.Controls.Add(show);
            form.Controls.Add(paths);
            form.Controls.Add(hidden);
            if (args.Length > 0)
            {
                form.Shown += (s, e) => { if (File.Exists(args[0])) tree.LoadSelection(args[0]); };
                form.FormClosing += (s, e) => tree.SaveSelection(args[0]);
            }
            Application.Run(form);
        }
    }
}
