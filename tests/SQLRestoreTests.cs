using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Dalvonia.Restore;
using Xunit;

namespace Dalvonia.Tests
{
    /// <summary>The SQL Server restore: the machine's databases, their backup points, the options and the RESTORE.</summary>
    public class SQLRestoreTests
    {
        const string Backups = "m-sql-1/sql/7/SQLEXPRESS/";

        public SQLRestoreTests()
        {
            TestEnv.Start();
            foreach (string backup in new[] { "Sales/20201201020000_Full", "Sales/20201202020000_Log", "Sales/20201203020000_Differential", "Sales/20201203140000_Log",
                "Sales/20201204020000_Log", "HR/20201201030000_Full", "HR/20201205030000_Differential", "HR/20201206030000_Log" })
                TestEnv.WriteFile(Backups + backup + ".bak", "backup " + backup, DateTime.UtcNow);
        }

        static DataGridView Grid(RestoreForm f)
        {
            return TestEnv.Field<DataGridView>(f, "dgvDatabases");
        }

        static RestoreForm.Pages Page(FormHost<RestoreForm> host)
        {
            return host.Get(f => TestEnv.Field<RestoreForm.Pages>(f, "_CurrentPage"));
        }

        static FormHost<RestoreForm> SQLPage()
        {
            FormHost<RestoreForm> host = BrowseTests.SignedIn("sql@test.local", "sqlpass1");
            host.Do(f => TestEnv.Field<Button>(f, "btnRestoreTypeSQL").PerformClick());
            Assert.True(host.WaitFor(f => Grid(f).Rows.Count == 2));
            return host;
        }

        static void Check(RestoreForm f, int row)
        {
            Grid(f).CurrentCell = Grid(f).Rows[row].Cells[1];
            TestEnv.Call(f, "dgvDatabases_CellClick", null, new DataGridViewCellEventArgs(0, row));
        }

        [Fact]
        public void TheMachinesDatabasesAreListedWithTheirLastBackup()
        {
            using (var host = SQLPage())
            {
                string[] rows = host.Get(f => Grid(f).Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value + " " + ((DateTime)r.Cells[2].Value).ToUniversalTime().ToString("yyyyMMddHHmm")).ToArray());
                Assert.Equal(new[] { "SQL-PC/SQLEXPRESS/Sales 202012040200", "SQL-PC/SQLEXPRESS/HR 202012060300" }, rows);
                Assert.Equal(5, host.Get(f => RestoreForm.ListOfDatabasesAndTheirBackups[0].Backups.Count));
            }
        }

        [Fact]
        public void BackAndNextOnTheSQLPages()
        {
            using (var host = SQLPage())
            {
                host.Do(f => TestEnv.Call(f, "btnSQLRestoreOptionsNext_Click", null, null));
                Assert.True(host.WaitForMessage(1));
                Assert.Contains(TestEnv.Text("BACKUP_DATABASE_ERROR"), host.Shown[0]);
                Assert.Equal(RestoreForm.Pages.PageResSQL, Page(host));
                host.Do(f => { Check(f, 1); TestEnv.Call(f, "btnSQLRestoreOptionsNext_Click", null, null); });
                Assert.Equal(RestoreForm.Pages.PageResSQLOptions, Page(host));
                host.Do(f => TestEnv.Field<Button>(f, "btnSQLRestoreOptionsBack").PerformClick());
                Assert.Equal(RestoreForm.Pages.PageResSQL, Page(host));
                host.Do(f => TestEnv.Field<Button>(f, "btnSQLRestoreBack").PerformClick());
                Assert.Equal(RestoreForm.Pages.PageResType, Page(host));
            }
        }

        [Fact]
        public void TheBackupsOfTheChosenPointAreDownloadedAndRestoredOnTheNamedInstance()
        {
            string folder = Path.Combine(TestEnv.Root, Guid.NewGuid().ToString("N"));
            using (var host = SQLPage())
            {
                Action<Form> answer = host.Answer;
                host.Answer = f => { if (!(f is PopulateFiles)) answer(f); };
                host.Do(f =>
                {
                    Databases.TimelineSelection point = RestoreForm.ListOfDatabasesAndTheirBackups[0].Backups.Single(b => b.Path.EndsWith("20201203140000_Log.bak"));
                    TestEnv.Call(f, "ChooseBackupPoint", 0, point);
                });
                Assert.True(host.WaitFor(f => RestoreForm.ListOfDatabasesAndTheirBackups[0].ListTimelineSelection != null));
                host.Do(f =>
                {
                    Check(f, 0);
                    Check(f, 1);
                    TestEnv.Call(f, "btnSQLRestoreOptionsNext_Click", null, null);
                    TestEnv.Field<TextBox>(f, "txtManualPathRestore").Text = folder;
                    TestEnv.Call(f, "btnSQLRestoreOptionsDone_Click", null, EventArgs.Empty);
                });
                RestoreTests.WaitFinished(host);
                string[] chosen = { "Sales/20201201020000_Full", "Sales/20201203020000_Differential", "Sales/20201203140000_Log", "HR/20201201030000_Full",
                    "HR/20201205030000_Differential", "HR/20201206030000_Log" };
                string restored = Path.Combine(folder, "7", "SQLEXPRESS");
                Assert.Equal(chosen.Select(b => Path.Combine(restored, b + ".bak")).OrderBy(p => p), Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(p => p));
                foreach (string backup in chosen)
                    Assert.Equal(File.ReadAllBytes(Path.Combine(TestEnv.ServerData, "machines", Backups + backup + ".bak")), File.ReadAllBytes(Path.Combine(restored, backup + ".bak")));
                string log = File.ReadAllText((string)typeof(RestoreForm).GetProperty("RestoreLogPath", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
                Assert.Contains("RESTORE DATABASE @db FROM DISK = @file WITH NORECOVERY; @db = Sales, @file = " + Path.Combine(restored, "Sales/20201203020000_Differential.bak"), log);
                Assert.Contains("RESTORE LOG @db FROM DISK = @file WITH RECOVERY; @db = Sales, @file = " + Path.Combine(restored, "Sales/20201203140000_Log.bak"), log);
                Assert.Contains("RESTORE LOG @db FROM DISK = @file WITH RECOVERY; @db = HR, @file = " + Path.Combine(restored, "HR/20201206030000_Log.bak"), log);
                Assert.StartsWith(TestEnv.Text("SQL_ERROR_TITLE"), host.Get(f => TestEnv.Field<Label>(f, "lblRestoreFinishedState").Text));
                Assert.Contains(TestEnv.Text("SQL_ERROR_TITLE"), log);
            }
        }

        [Fact]
        public void ADatabaseNameOfFewerThanThreePartsKeepsThePageWithItsMessage()
        {
            using (var host = SQLPage())
            {
                host.Do(f =>
                {
                    TestEnv.Call(f, "UpdateDatabasesList", new object[] { new object[] { new List<Databases> { new Databases { Name = "SQL-PC/Sales", JobID = "7",
                        ListTimelineSelection = new List<Databases.TimelineSelection>() } } } });
                    Check(f, 0);
                    TestEnv.Call(f, "btnSQLRestoreOptionsNext_Click", null, null);
                });
                Assert.Equal(RestoreForm.Pages.PageResSQL, Page(host));
                Assert.Contains("There were no files to restore", Assert.Single(host.Shown));
            }
        }

        [Fact]
        public void ADatabaseRestoreWithADateRangeIsListed()
        {
            using (var host = SQLPage())
            {
                host.Answer = f => { };
                GetFilesAndFolders.UserInfo user = host.Get(f => TestEnv.Field<GetFilesAndFolders.UserInfo>(f, "_UserInfo"));
                RestoreWorkers worker = new RestoreWorkers { EnableDateRange = true };
                PopulateFiles populate = host.Get(f => { PopulateFiles p = new PopulateFiles(worker); p.Show(); p.Hide(); return p; });
                RestoreWorkers.RestoreMachineSQLItemInfo backups = new RestoreWorkers.RestoreMachineSQLItemInfo();
                backups.Items.Add(new RestoreWorkers.RestoreSQLItemInfo { Path = "7/SQLEXPRESS/Sales/20201201020000_Full.bak" });
                populate.SetSQLFilesToPopulate(new Dictionary<string, RestoreWorkers.RestoreMachineSQLItemInfo> { { user.GUID, backups } });
                populate.SetUserInfo(user);
                populate.StartPopulating();
                for (int i = 0; i < 200 && populate.IsRunning(); i++)
                    System.Threading.Thread.Sleep(100);
                Assert.False(populate.IsRunning(), "the listing did not complete");
                Assert.Equal(PopulateFiles.PopulationError.ErrSuccess, populate.GetExitCode().ExitError);
                Assert.Equal(1, worker.GetRestoreFilesCount());
            }
        }
    }
}
