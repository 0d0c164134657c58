using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalvoniaListViewLib;
using Xunit;

namespace Dalvonia.Tests
{
    /// <summary>Restores chosen on the browse page, through the options, progress and finish pages.</summary>
    public class RestoreTests
    {
        public RestoreTests()
        {
            TestEnv.Start();
        }

        static string NewFolder()
        {
            string folder = Path.Combine(TestEnv.Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Signs in as ann, chooses the paths, sets the options and presses Next.</summary>
        internal static FormHost<RestoreForm> StartRestore(Action<RestoreForm> options, params string[] paths)
        {
            return StartRestore("ann@test.local", "annpass1", options, paths);
        }

        internal static FormHost<RestoreForm> StartRestore(string email, string password, Action<RestoreForm> options, params string[] paths)
        {
            FormHost<RestoreForm> host = BrowseTests.SignedIn(email, password);
            Action<Form> answer = host.Answer;
            host.Answer = f => { if (!(f is PopulateFiles || f is Forms.SimpleErrorMessage)) answer(f); };
            host.Do(f =>
            {
                MyListView chosen = TestEnv.Field<MyListView>(f, "myListView2");
                foreach (string path in paths)
                    chosen.Items.Add(new MyListViewItem { Text = path, ItemPath = path, IsFolder = !path.Contains("."), CheckState = CheckState.Checked });
                TestEnv.Call(f, "btnRestoreViewNext_Click", null, EventArgs.Empty);
                options(f);
                TestEnv.Call(f, "btnRestoreOptionsNext_Click", null, EventArgs.Empty);
            });
            return host;
        }

        internal static void WaitFinished(FormHost<RestoreForm> host)
        {
            Assert.True(host.WaitFor(f => TestEnv.Field<RestoreForm.Pages>(f, "_CurrentPage") == RestoreForm.Pages.PageFinish, 60000),
                "the restore did not finish: " + host.Get(f => TestEnv.Field<RestoreForm.Pages>(f, "_CurrentPage")) + " " + string.Join(" | ", host.Shown));
        }

        static string Label(FormHost<RestoreForm> host, string name)
        {
            return host.Get(f => TestEnv.Field<Label>(f, name).Text);
        }

        static Action<RestoreForm> ToFolder(string folder)
        {
            return f =>
            {
                TestEnv.Field<RadioButton>(f, "rbRestoreAlternateLocation").Checked = true;
                TestEnv.Field<TextBox>(f, "txtBoxAlteranteLoc").Text = folder;
            };
        }

        static byte[] Stored(string path)
        {
            return File.ReadAllBytes(Path.Combine(TestEnv.ServerData, "machines", "m-ann-1", path));
        }

        [Fact]
        public void AFolderIsRestoredToAnAlternateLocationByteForByte()
        {
            string target = NewFolder();
            using (var host = StartRestore(ToFolder(target), "C/Restore"))
            {
                WaitFinished(host);
                Assert.Contains("4/4", Label(host, "lblRestoreFinishedRestored"));
                Assert.Equal("100%", Label(host, "lblFinishProgressPercent"));
                // Download and copy are weighted alike in the total and in what was processed.
                Assert.InRange(host.Get(f => (double)TestEnv.Field<ulong>(f, "_totalSizeProcessed") / TestEnv.Field<ulong>(f, "_totalRestoreSize")), 0.99, 1.0);
            }
            foreach (string file in new[] { "C/Restore/one.txt", "C/Restore/Sub/two.txt", "C/Restore/big.bin" })
                Assert.Equal(Stored("files/" + file), File.ReadAllBytes(Path.Combine(target, file)));
            Assert.Equal(File.ReadAllBytes(Path.Combine(TestEnv.Root, "block.new")), File.ReadAllBytes(Path.Combine(target, "C/Restore/block.dat")));
        }

        [Theory]
        [InlineData("rbDontReplace", "local", "local")]
        [InlineData("rbNewOnly", "server", "local")]
        [InlineData("rbAlwaysReplace", "server", "server")]
        public void EachReplaceOptionDecidesWhetherExistingFilesAreOverwritten(string option, string olderLocal, string newerLocal)
        {
            string original = NewFolder();
            string server = "C" + original;
            TestEnv.WriteFile("m-ann-1/files/" + server + "/older.txt", "server", DateTime.UtcNow.AddDays(-1));
            TestEnv.WriteFile("m-ann-1/files/" + server + "/newer.txt", "server", DateTime.UtcNow.AddDays(-10));
            File.WriteAllText(Path.Combine(original, "older.txt"), "local");
            File.SetLastWriteTimeUtc(Path.Combine(original, "older.txt"), DateTime.UtcNow.AddDays(-10));
            File.WriteAllText(Path.Combine(original, "newer.txt"), "local");
            File.SetLastWriteTimeUtc(Path.Combine(original, "newer.txt"), DateTime.UtcNow.AddDays(-1));
            using (var host = StartRestore(f =>
            {
                TestEnv.Field<RadioButton>(f, "rbRestoreOriginal").Checked = true;
                TestEnv.Field<RadioButton>(f, option).Checked = true;
            }, server))
                WaitFinished(host);
            Assert.Equal(olderLocal, File.ReadAllText(Path.Combine(original, "older.txt")));
            Assert.Equal(newerLocal, File.ReadAllText(Path.Combine(original, "newer.txt")));
        }

        [Fact]
        public void ADateRangeRestoresTheVersionThatFallsInIt()
        {
            string target = NewFolder();
            using (var host = StartRestore(f =>
            {
                ToFolder(target)(f);
                TestEnv.Field<CheckBox>(f, "ckbEnableDateRange").Checked = true;
                TestEnv.Field<CheckBox>(f, "ckbRangeFrom").Checked = true;
                TestEnv.Field<CheckBox>(f, "ckbRangeTo").Checked = true;
                TestEnv.Field<DateTimePicker>(f, "dateTimePickFrom").Value = new DateTime(2020, 1, 1);
                TestEnv.Field<DateTimePicker>(f, "dateTimePickTo").Value = new DateTime(2020, 2, 1);
            }, "C/Docs/a.txt"))
                WaitFinished(host);
            Assert.Equal("a of 2020", File.ReadAllText(Path.Combine(target, "C/Docs/a.txt")));
        }

        [Fact]
        public void AChosenVersionOfAFileIsRestored()
        {
            string target = NewFolder();
            using (var host = StartRestore(f =>
            {
                ToFolder(target)(f);
                typeof(RestoreForm).GetField("_fileVersion", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .SetValue(f, new FileVersion { SelectedFile = "C/Docs/a.txt", VersionNumber = 0 });
                typeof(RestoreForm).GetField("IsVersionRestore", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(f, true);
            }, "C/Docs/a.txt"))
                WaitFinished(host);
            Assert.Equal("a of 2020", File.ReadAllText(Path.Combine(target, "C/Docs/a.txt")));
        }

        [Fact]
        public void AHybridRestoreTakesTheFilesFromTheHybridFolder()
        {
            string target = NewFolder(), hybrid = NewFolder();
            Directory.CreateDirectory(Path.Combine(hybrid, "C/Restore/Sub"));
            File.WriteAllText(Path.Combine(hybrid, "C/Restore/Sub/two.txt"), "two from the hybrid folder");
            using (var host = StartRestore(f =>
            {
                ToFolder(target)(f);
                TestEnv.Field<CheckBox>(f, "ckbResOptHybrid").Checked = true;
                TestEnv.Field<TextBox>(f, "txtResOptHybridPath").Text = hybrid;
            }, "C/Restore/Sub"))
                WaitFinished(host);
            Assert.Equal("two from the hybrid folder", File.ReadAllText(Path.Combine(target, "C/Restore/Sub/two.txt")));
        }
    
        [Fact]
        public void AColdStorageFolderIsRestoredThroughAColdStorageJob()
        {
            string target = NewFolder();
            using (var host = StartRestore("big@test.local", "bigpass1", ToFolder(target), "Cold Storage/C/Cold"))
            {
                WaitFinished(host);
                Assert.Contains("2/2", Label(host, "lblRestoreFinishedRestored"));
                Assert.NotEmpty(host.Get(f => TestEnv.Field<RestoreWorkers>(f, "_restoreWorker").sColdStorageJobIDs));
            }
            foreach (string file in new[] { "C/Cold/a.bin", "C/Cold/Sub/b.bin" })
                Assert.Equal(File.ReadAllBytes(Path.Combine(TestEnv.ServerData, "machines/m-big-1/coldstorage", file)), File.ReadAllBytes(Path.Combine(target, file)));
        }

        /// <summary>Restores the 400 MB file and waits until its download is under way.</summary>
        static FormHost<RestoreForm> DownloadHuge(string target)
        {
            FormHost<RestoreForm> host = StartRestore("big@test.local", "bigpass1", ToFolder(target), "C/Large");
            Assert.True(host.WaitFor(f => TestEnv.Field<ulong>(f, "_currentDownloadBytes") > 0, 60000), "the download did not start");
            return host;
        }

        static void LoseTheServerAndPress(FormHost<RestoreForm> host, string button)
        {
            TestEnv.StopServer();
            try
            {
                Assert.True(host.WaitFor(f => Application.OpenForms.OfType<Forms.SimpleErrorMessage>().Any(m => m.Visible)), "no Retry/Cancel message");
                Assert.Equal(RestoreForm.Pages.PageProgress, host.Get(f => TestEnv.Field<RestoreForm.Pages>(f, "_CurrentPage")));
            }
            finally
            {
                TestEnv.StartServer();
            }
            host.Do(f => TestEnv.Field<Button>(Application.OpenForms.OfType<Forms.SimpleErrorMessage>().First(m => m.Visible), button).PerformClick());
            WaitFinished(host);
        }

        [Fact]
        public void ALostConnectionAsksToRetryAndRetryFinishesOnceTheServerIsBack()
        {
            string target = NewFolder();
            using (var host = DownloadHuge(target))
            {
                LoseTheServerAndPress(host, "btnRetry");
                Assert.Contains("1/1", Label(host, "lblRestoreFinishedRestored"));
            }
            Assert.Equal(TestEnv.HugeSize, new FileInfo(Path.Combine(target, "C/Large/huge.bin")).Length);
            Directory.Delete(target, true);
        }

        [Fact]
        public void CancelAfterALostConnectionEndsTheRestoreWithTheFailureCounted()
        {
            using (var host = DownloadHuge(NewFolder()))
            {
                LoseTheServerAndPress(host, "btnCancel");
                Assert.Contains("1", Label(host, "lblRestoreFinishedFailed"));
            }
        }

        [Fact]
        public void AbortAsksThenStopsAndShowsTheFinishPage()
        {
            using (var host = DownloadHuge(NewFolder()))
            {
                host.Do(f => TestEnv.Field<Button>(f, "btnAbortRestore").PerformClick());
                WaitFinished(host);
                Assert.Equal(TestEnv.Text("RESTORE_STATUS_ABORTED"), Label(host, "lblRestoreFinishedState"));
                Assert.Single(host.Shown);
            }
        }
    }
}
