using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Dalvonia.CommonTypes;
using DalvoniaListViewLib;
using Dalvonia.Theme;
using DalvoniaSharedLib;
using Xunit;

namespace Dalvonia.Tests
{
    /// <summary>The browse page after signing in as ann (ANN-PC: C/Docs, C/Docs/Big, C/Empty).</summary>
    public class BrowseTests
    {
        public BrowseTests()
        {
            TestEnv.Start();
        }

        internal static FormHost<RestoreForm> SignedIn(string email = "ann@test.local", string password = "annpass1")
        {
            var host = TestEnv.Wizard();
            host.Do(f =>
            {
                TestEnv.Field<TextBox>(f, "txtUserName").Text = email;
                TestEnv.Field<TextBox>(f, "txtPassword").Text = password;
                TestEnv.Field<Button>(f, "btnLogin").PerformClick();
            });
            Assert.True(host.WaitFor(f => TestEnv.Field<RestoreForm.Pages>(f, "_CurrentPage") != RestoreForm.Pages.PageAuth));
            if (host.Get(f => TestEnv.Field<RestoreForm.Pages>(f, "_CurrentPage")) == RestoreForm.Pages.PageBrowse)
                Listed(host);
            return host;
        }

        static MyListView View(RestoreForm f, string name = "myListView1")
        {
            return TestEnv.Field<MyListView>(f, name);
        }

        internal static string[] Listed(FormHost<RestoreForm> host)
        {
            Assert.True(host.WaitFor(f => !TestEnv.Field<Panel>(f, "pnlSettingsLoader").Visible));
            return host.Get(f => View(f).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
        }

        internal static string[] Open(FormHost<RestoreForm> host, string path)
        {
            host.Do(f => TestEnv.Call(f, "ListFolder", path));
            return Listed(host);
        }

        static void Check(RestoreForm f, params string[] names)
        {
            foreach (MyListViewItem item in View(f).Items)
                if (names.Contains(item.Text))
                    item.CheckState = CheckState.Checked;
        }

        [Fact]
        public void TheRootListsFoldersOpenAndTheBreadcrumbGoesBackUp()
        {
            using (var host = SignedIn())
            {
                Assert.Equal(new[] { "C" }, Listed(host));
                host.Do(f => { View(f).Items[0].Selected = true; TestEnv.Call(f, "myListView1_DoubleClick", null, EventArgs.Empty); });
                Assert.Equal(new[] { "Docs", "Empty" }, Listed(host).Take(2));
                Assert.Equal(new[] { "a.txt", "b.txt", "Big" }, Open(host, "C/Docs").OrderBy(n => n).ToArray());
                Assert.Contains("Docs ›", host.Get(f => string.Join("|", TestEnv.Field<Panel>(f, "pnlRight").Controls.OfType<LinkLabel>().Select(l => l.Text))));
                host.Do(f => TestEnv.Call(f, "imgLeftCrumb_Click", null, EventArgs.Empty));
                Assert.Equal(new[] { "Docs", "Empty" }, Listed(host).Take(2));
                Assert.Equal("C", host.Get(f => TestEnv.Field<string>(f, "_sCurrentParentPath")));
            }
        }

        [Fact]
        public void ALargeFolderShowsEveryFileAndAnEmptyOneShowsTheNoItemsLabel()
        {
            using (var host = SignedIn())
            {
                Assert.Equal(1100, Open(host, "C/Docs/Big").Length);
                Assert.Empty(Open(host, "C/Empty"));
                Assert.True(host.Get(f => TestEnv.Field<Label>(f, "lblNoItems").Visible));
            }
        }

        [Fact]
        public void ColumnClicksSortByNameDateAndSizeBothWays()
        {
            using (var host = SignedIn())
            {
                Open(host, "C/Docs");
                Func<int, string> sortBy = column => host.Get(f =>
                {
                    TestEnv.Call(f, "myListView1_ColumnClick", null, new ColumnClickEventArgs(column));
                    return string.Join(",", View(f).Items.Cast<ListViewItem>().Select(i => i.Text).Where(t => t.EndsWith(".txt")));
                });
                Assert.Equal("b.txt,a.txt", sortBy(0));
                Assert.Equal("a.txt,b.txt", sortBy(0));
                Assert.Equal("b.txt,a.txt", sortBy(1));
                Assert.Equal("a.txt,b.txt", sortBy(1));
                Assert.Equal("a.txt,b.txt", sortBy(2));
                Assert.Equal("b.txt,a.txt", sortBy(2));
            }
        }

        [Fact]
        public void ShowDeletedAddsAndRemovesTheDeletedFile()
        {
            using (var host = SignedIn())
            {
                Assert.DoesNotContain("old.txt", Open(host, "C/Docs"));
                Func<bool, string[]> show = on => host.Get(f =>
                {
                    TestEnv.Field<CheckBox>(f, "ckbShowDeleted").Checked = on;
                    return View(f).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();
                });
                Assert.Contains("old.txt", show(true));
                Assert.DoesNotContain("old.txt", show(false));
            }
        }

        [Fact]
        public void CheckedItemsAreAddedToTheSelectedListAndOneIsRemovedAgain()
        {
            using (var host = SignedIn())
            {
                Open(host, "C/Docs");
                string[] chosen = host.Get(f =>
                {
                    Check(f, "a.txt", "b.txt", "Big");
                    TestEnv.Call(f, "btnAddItemSelected_Click", null, EventArgs.Empty);
                    MyListView selected = View(f, "myListView2");
                    selected.Items[0].Selected = true;
                    TestEnv.Call(f, "btnRemoveItemSelected_Click", null, EventArgs.Empty);
                    return selected.Items.Cast<MyListViewItem>().Select(i => i.ItemPath).ToArray();
                });
                Assert.Equal(2, chosen.Length);
                Assert.Subset(new HashSet<string> { "C/Docs/a.txt", "C/Docs/b.txt", "C/Docs/Big" }, new HashSet<string>(chosen));
            }
        }

        [Fact]
        public void NextWithNothingChosenShowsTheMessageAndWithItemsGoesToTheOptionsPage()
        {
            using (var host = SignedIn())
            {
                host.Do(f => TestEnv.Call(f, "btnRestoreViewNext_Click", null, EventArgs.Empty));
                Assert.True(host.WaitForMessage(1));
                Assert.Contains(TestEnv.Text("RESTORE_ERROR_NO_FILES_SELECTED"), host.Shown[0]);
                Open(host, "C/Docs");
                host.Do(f => { Check(f, "a.txt"); TestEnv.Call(f, "btnAddItemSelected_Click", null, EventArgs.Empty); TestEnv.Call(f, "btnRestoreViewNext_Click", null, EventArgs.Empty); });
                Assert.True(host.WaitFor(f => TestEnv.Field<RestoreForm.Pages>(f, "_CurrentPage") == RestoreForm.Pages.PageOption));
            }
        }

        [Fact]
        public void SwitchingMachinesListsTheOtherMachineAndSignInDifferentGoesBack()
        {
            using (var host = SignedIn())
            {
                host.Do(f => TestEnv.Field<ComboBox>(f, "MachinesCBox").SelectedIndex = 1);
                Assert.Equal(new[] { "D" }, Listed(host));
                Assert.Equal(new[] { "Other.txt" }, Open(host, "D"));
                host.Do(f => TestEnv.Field<Button>(f, "btnSignInDiff").PerformClick());
                Assert.True(host.WaitFor(f => TestEnv.Field<RestoreForm.Pages>(f, "_CurrentPage") == RestoreForm.Pages.PageAuth));
            }
        }

        [Fact]
        public void TheRestoreTypePageLeadsToFilesOrSqlAndCloses()
        {
            using (var host = SignedIn("sql@test.local", "sqlpass1"))
            {
                host.Do(f => TestEnv.Field<Button>(f, "btnRestoreTypeFiles").PerformClick());
                Assert.True(host.WaitFor(f => TestEnv.Field<RestoreForm.Pages>(f, "_CurrentPage") == RestoreForm.Pages.PageBrowse));
                host.Do(f => TestEnv.Call(f, "GotoPage", RestoreForm.Pages.PageResType));
                host.Do(f => TestEnv.Field<Button>(f, "btnRestoreTypeSQL").PerformClick());
                Assert.True(host.WaitFor(f => TestEnv.Field<RestoreForm.Pages>(f, "_CurrentPage") == RestoreForm.Pages.PageResSQL));
                host.Do(f => TestEnv.Call(f, "GotoPage", RestoreForm.Pages.PageResType));
                host.Do(f => TestEnv.Field<Button>(f, "btnRestoreTypeClose").PerformClick());
                Assert.True(host.WaitClosed());
            }
        }

        static (string path, int count) List(ListFilesForView handler, string path)
        {
            var done = new ManualResetEvent(false);
            (string path, int count) result = (null, -1);
            handler.eventViewFilesComplete += (code, p, items) => { result = (p, items.Count); done.Set(); };
            handler.OnlineHandlerErrorEvent += (code, m) => done.Set();
            handler.SetSettings(Settings.GetInstance());
            handler.GetFilesList(new MachineInfo { AccountEmail = "ann@test.local", AccountPassWord = "annpass1", MachineGUID = "m-ann-1" }, path, false, false, false, false);
            Assert.True(done.WaitOne(30000));
            return result;
        }

        [Fact]
        public void AWindowsPathIsNormalisedAndPagesAreFetchedUntilThereAreNoMore()
        {
            Assert.Equal(("C/Docs/Big", 1100), List(new ListFilesForView { ServerURL = TestEnv.Url }, @"C:\Docs\Big"));
        }

        [Fact]
        public void AFailedPageIsRetriedUntilTheServerAnswers()
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((System.Net.IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var late = new OnlineApiServer.OnlineApiServer(TestEnv.ServerData, url);
            var starter = new System.Threading.Timer(_ => late.Start(), null, 300, Timeout.Infinite);
            try
            {
                Assert.Equal(("C/Docs", 4), List(new ListFilesForView { ServerURL = url }, @"C:\Docs"));
            }
            finally
            {
                late.Stop();
            }
        }

        [Fact]
        public void TheHybridDialogShowsItsMessageOnItsOwnThreadAndTheCheckAloneClosesIt()
        {
            string folder = Directory.CreateDirectory(Path.Combine(TestEnv.Root, "hybrid")).FullName;
            using (var host = new FormHost<QuavaNix.HybridLocationSelector>(() => new QuavaNix.HybridLocationSelector(Path.Combine(folder, "missing"), false, "", "")))
            {
                bool onDialogThread = false;
                host.Answer = f => { onDialogThread = !f.InvokeRequired; FormHost<Form>.PressButton(f, 0); };
                host.Do(f => TestEnv.Field<Button>(f, "btnDone").PerformClick());
                Assert.True(host.WaitForMessage(1));
                Assert.Contains(TestEnv.Text("RESTORE_CANT_ACCESS_DIRECTORY"), host.Shown[0]);
                Assert.True(host.WaitFor(f => TestEnv.Field<Button>(f, "btnDone").Enabled));
                Assert.True(onDialogThread);
                // The title bar close while the check runs is refused; the check then closes the dialog.
                Assert.True(host.Get(f =>
                {
                    TestEnv.Field<TextBox>(f, "txtHybridLocationPath").Text = folder;
                    TestEnv.Field<Button>(f, "btnDone").PerformClick();
                    f.Close();
                    return f.Visible;
                }));
                Assert.True(host.WaitClosed());
                Assert.Equal(folder, host.Form.HybridLocationPath);
            }
        }

        [Fact]
        public void ClosedDialogsLeaveTheThemeEvent()
        {
            Func<int> handlers = () => ((Delegate)typeof(ThemeLoader).GetField("ThemeChanged", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))?.GetInvocationList().Length ?? 0;
            int before = handlers();
            foreach (Func<Form> create in new Func<Form>[] { () => new QuavaNix.HybridLocationSelector("", false, "", ""), () => new Forms.PIN(),
                () => new Forms.SimpleErrorMessage(Forms.SimpleErrorMessage.SimpleError.ConnectionError, ""), () => new QuavaNix.MigrationInfo("OLD-PC"), () => new QuavaNix.MigrationRestoreFail(),
                () => new QuavaNix.Restore.AccountExpiredMessage() })
                new FormHost<Form>(create).Dispose();
            Assert.Equal(before, handlers());
        }
    }
}
