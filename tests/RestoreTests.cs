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

        static void Set(object owner, string name, object value)
        {
            owner.GetType().GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(owner, value);
        }

        /// <summary>The wizard in a cold-storage restore of big's files (as the population leaves it) to target; keys are the files' IDs.</summary>
        static FormHost<RestoreForm> ColdRestore(string target, out RestoreWorkers worker, params string[] urls)
        {
            RestoreWorkers w = worker = new RestoreWorkers { TempServer = TestEnv.Url, bIsColdStorageRestore = true };
            w.Options.RL = RestoreOptions.RestoreLocation.NewLocation;
            w.Options.sAlternativeLocation = target;
            w.Options.sDownloadCacheFolder = NewFolder() + Path.DirectorySeparatorChar;
            w.SetMachineInfo(new CommonTypes.MachineInfo { AccountEmail = "big@test.local", AccountPassWord = "bigpass1", MachineGUID = "m-big-1" });
            for (int i = 0; i < urls.Length; i++)
            {
                RestoreFileInfoItem item = new RestoreFileInfoItem { FilePath = "Cold Storage/C/Cold/" + i + "_" + Path.GetFileName(urls[i]), DownloadURL = TestEnv.Url + "download/m-big-1/" + urls[i] };
                VerifyRestoreRequirements.BuildRestoreDestiantion(ref item, w.Options);
                w.AddOrUpdateItemInRestoreList(Platform.ComputeHash(item.FilePath), item, false);
            }
            FormHost<RestoreForm> host = TestEnv.Wizard();
            host.Do(f =>
            {
                Set(f, "_restoreWorker", w);
                Set(f, "_restoreFinishEvent", new GCountdownEvent(urls.Length));
            });
            return host;
        }

        static ulong Key(int i, string url)
        {
            return Platform.ComputeHash("Cold Storage/C/Cold/" + i + "_" + Path.GetFileName(url));
        }

        [Theory]
        [InlineData("FakeComplete")]
        [InlineData("IsRangedFile")]
        [InlineData("NoURL")]
        public void TheLastColdStorageBatchIsSentWhenItsLastReadyFileIsNotDownloaded(string last)
        {
            string target = NewFolder(), a = "coldstorage/C/Cold/a.bin", b = "coldstorage/C/Cold/Sub/b.bin";
            RestoreWorkers worker;
            using (var host = ColdRestore(target, out worker, a, b))
            {
                RestoreFileInfoItem item = worker.GetItemInRestoreListByID(Key(1, b));
                item.FakeComplete = last == "FakeComplete";
                item.IsRangedFile = last == "IsRangedFile";
                if (last == "NoURL")
                    item.DownloadURL = "";
                worker.AddOrUpdateItemInRestoreList(Key(1, b), item, false);
                var feeder = new System.Threading.Thread(() => TestEnv.Call(host.Form, "ColdStorageDownloadFeeder", new System.Collections.Generic.List<ulong> { Key(0, a), Key(1, b) }));
                feeder.Start();
                Assert.True(feeder.Join(60000), "the feeder did not end");
                Assert.True(host.WaitFor(f => File.Exists(Path.Combine(target, "C/Cold/0_a.bin")) && !worker.IsProcessingFiles()), "the queued file was not restored");
                Assert.False(File.Exists(Path.Combine(target, "C/Cold/1_b.bin")));
                Assert.Equal(last == "FakeComplete" ? 0UL : 1UL, host.Get(f => TestEnv.Field<ulong>(f, "_totalFailedCount")));
            }
        }

        static string ColdJob(string name, int id, string url)
        {
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(TestEnv.ServerData, "machines/m-big-1/csjobs")).FullName, name + ".xml"),
                string.Format("<Job Next='{0}'><Item ID='{1}' FileID='{2}' URL='{3}' /></Job>", id + 1, id, Key(0, url), TestEnv.Url + "download/m-big-1/" + url));
            return name;
        }

        [Fact]
        public void EachColdStorageJobKeepsItsReceivedIDsForItsNextRequest()
        {
            RestoreWorkers worker;
            using (var host = ColdRestore(NewFolder(), out worker, "coldstorage/C/Cold/a.bin"))
            {
                worker.sColdStorageJobIDs[ColdJob("ids-a", 7, "coldstorage/C/Cold/a.bin")] = "m-big-1";
                worker.sColdStorageJobIDs[ColdJob("ids-b", 9, "coldstorage/C/Cold/a.bin")] = "m-big-1";
                // Aborted, the check stops after asking the jobs.
                host.Get(f => TestEnv.Field<System.Threading.ManualResetEvent>(f, "_abortEvent").Set());
                TestEnv.Call(host.Form, "SendColdStorageListCheckRequest");
                var ids = host.Get(f => TestEnv.Field<System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<int>>>(f, "_lastNonConfirmedIDs"));
                Assert.Equal(new[] { 7 }, ids["ids-a"]);
                Assert.Equal(new[] { 9 }, ids["ids-b"]);
            }
            foreach (string job in Directory.GetFiles(Path.Combine(TestEnv.ServerData, "machines/m-big-1/csjobs"), "ids-*"))
                File.Delete(job);
        }

        [Fact]
        public void TheReadyFilesOfAColdStorageJobAreRestoredWhenALaterJobFails()
        {
            string target = NewFolder();
            RestoreWorkers worker;
            using (var host = ColdRestore(target, out worker, "coldstorage/C/Cold/a.bin"))
            {
                host.Answer = f => { };
                worker.sColdStorageJobIDs[ColdJob("ready", 1, "coldstorage/C/Cold/a.bin")] = "m-big-1";
                worker.sColdStorageJobIDs["gone"] = "m-big-1";
                TestEnv.Call(host.Form, "SendColdStorageListCheckRequest");
                Assert.True(host.WaitFor(f => File.Exists(Path.Combine(target, "C/Cold/0_a.bin"))), "the ready file was not restored");
            }
        }

        [Fact]
        public void AnAbortDuringAColdStorageBatchStartsNoFurtherBatch()
        {
            string[] urls = new[] { "files/C/Large/huge.bin" }.Concat(Enumerable.Repeat("coldstorage/C/Cold/a.bin", RestoreWorkers.MAX_FILES_PER_DOWNLOAD)).ToArray();
            RestoreWorkers worker;
            using (var host = ColdRestore(NewFolder(), out worker, urls))
            {
                var feeder = new System.Threading.Thread(() => TestEnv.Call(host.Form, "ColdStorageDownloadFeeder", urls.Select((u, i) => Key(i, u)).ToList()));
                feeder.Start();
                Assert.True(host.WaitFor(f => File.Exists(worker.Options.sDownloadCacheFolder + Key(0, urls[0])), 60000), "the download did not start");
                object handler = host.Get(f => TestEnv.Field<DownloadHandler>(f, "_downloadHandler"));
                host.Do(f => f.AbortRestoreAndClose());
                Assert.True(feeder.Join(60000), "the feeder did not end");
                Assert.Same(handler, host.Get(f => TestEnv.Field<DownloadHandler>(f, "_downloadHandler")));
            }
        }
    }
}
