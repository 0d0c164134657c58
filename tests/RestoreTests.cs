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
            FormHost<RestoreForm> host = BrowseTests.SignedIn();
            Action<Form> answer = host.Answer;
            host.Answer = f => { if (!(f is PopulateFiles)) answer(f); };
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
    }
}
