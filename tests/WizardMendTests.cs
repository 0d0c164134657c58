using System;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Windows.Forms;
using Xunit;

namespace Dalvonia.Tests
{
    /// <summary>
    /// Mends of the restore wizard: an abort during the copy, a chosen version with hybrid on; the
    /// restore status that outside readers get; a continued job that cannot be read.
    /// </summary>
    public class WizardMendTests
    {
        public WizardMendTests()
        {
            TestEnv.Start();
        }

        static string NewFolder()
        {
            return Directory.CreateDirectory(Path.Combine(TestEnv.Root, Guid.NewGuid().ToString("N"))).FullName;
        }

        [Fact]
        public void AnAbortDuringTheCopyLeavesTheEarlierFileAtTheTargetAsItWas()
        {
            string target = NewFolder(), hybrid = NewFolder();
            Directory.CreateDirectory(Path.Combine(hybrid, "C/Large"));
            using (FileStream huge = File.Create(Path.Combine(hybrid, "C/Large/huge.bin")))
                huge.SetLength(TestEnv.HugeSize);
            string earlier = Path.Combine(Directory.CreateDirectory(Path.Combine(target, "C/Large")).FullName, "huge.bin");
            File.WriteAllText(earlier, "the user's own copy");
            using (var host = RestoreTests.StartRestore("big@test.local", "bigpass1", f =>
            {
                TestEnv.Field<RadioButton>(f, "rbRestoreAlternateLocation").Checked = true;
                TestEnv.Field<TextBox>(f, "txtBoxAlteranteLoc").Text = target;
                TestEnv.Field<RadioButton>(f, "rbAlwaysReplace").Checked = true;
                TestEnv.Field<CheckBox>(f, "ckbResOptHybrid").Checked = true;
                TestEnv.Field<TextBox>(f, "txtResOptHybridPath").Text = hybrid;
            }, "C/Large"))
            {
                Assert.True(host.WaitFor(f => TestEnv.Field<ulong>(f, "_currentCopyBytes") > 0, 60000), "the copy did not start");
                host.Do(f => TestEnv.Field<Button>(f, "btnAbortRestore").PerformClick());
                RestoreTests.WaitFinished(host);
                Assert.Contains("0/1", host.Get(f => TestEnv.Field<Label>(f, "lblRestoreFinishedRestored").Text));
            }
            Assert.Equal(new[] { earlier }, Directory.GetFiles(Path.GetDirectoryName(earlier)));
            Assert.Equal("the user's own copy", File.ReadAllText(earlier));
        }

        [Fact]
        public void AChosenOlderVersionComesFromTheServerWhileHybridIsOn()
        {
            string target = NewFolder(), hybrid = NewFolder();
            Directory.CreateDirectory(Path.Combine(hybrid, "C/Docs"));
            File.WriteAllText(Path.Combine(hybrid, "C/Docs/a.txt"), "the current copy in the hybrid folder");
            using (var host = RestoreTests.StartRestore(f =>
            {
                TestEnv.Field<RadioButton>(f, "rbRestoreAlternateLocation").Checked = true;
                TestEnv.Field<TextBox>(f, "txtBoxAlteranteLoc").Text = target;
                TestEnv.Field<CheckBox>(f, "ckbResOptHybrid").Checked = true;
                TestEnv.Field<TextBox>(f, "txtResOptHybridPath").Text = hybrid;
                typeof(RestoreForm).GetField("_fileVersion", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(f, new FileVersion { SelectedFile = "C/Docs/a.txt", VersionNumber = 0 });
                typeof(RestoreForm).GetField("IsVersionRestore", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(f, true);
            }, "C/Docs/a.txt"))
                RestoreTests.WaitFinished(host);
            Assert.Equal("a of 2020", File.ReadAllText(Path.Combine(target, "C/Docs/a.txt")));
        }

        [Fact]
        public void TheRestoreStatusIsRunningDuringTheRestoreAndCarriesTheFinishPageCountsAfterIt()
        {
            Func<FormHost<RestoreForm>, XmlNode> status = host => host.Get(f =>
            {
                XmlDocument doc = new XmlDocument();
                if (f.GetProgressStats() == null)
                    return null;
                doc.LoadXml(QuavaNix.RestoreProgress.BuildRestoreStatus(f.GetProgressStats()));
                return doc.SelectSingleNode("root/response");
            });
            using (var host = RestoreTests.StartRestore("big@test.local", "bigpass1", f =>
            {
                TestEnv.Field<RadioButton>(f, "rbRestoreAlternateLocation").Checked = true;
                TestEnv.Field<TextBox>(f, "txtBoxAlteranteLoc").Text = NewFolder();
            }, "C/Large"))
            {
                Assert.True(host.WaitFor(f => status(host) != null && status(host)["progress_state"].InnerText == "1", 60000), "no running status");
                Assert.Equal("1", status(host)["total_count"].InnerText);
                RestoreTests.WaitFinished(host);
                XmlNode finished = status(host);
                Func<string, string> count = name => string.Format(TestEnv.Text("IDS_FILES_COUNT"), name);
                Assert.Equal("0", finished["progress_state"].InnerText);
                Assert.Equal(host.Get(f => TestEnv.Field<Label>(f, "lblRestoreFinishedRestored").Text), count(finished["completed_count"].InnerText + "/" + finished["total_count"].InnerText));
                Assert.Equal(host.Get(f => TestEnv.Field<Label>(f, "lblRestoreFinishedFailed").Text), count(finished["failed_count"].InnerText));
                Assert.Equal(host.Get(f => TestEnv.Field<Label>(f, "lblRestoreFinishedSize").Text), GHelper.SizeFormat(Convert.ToUInt64(finished["completed_size"].InnerText)));
                Assert.Equal(TestEnv.HugeSize.ToString(), finished["total_size"].InnerText);
                Assert.Equal("100", finished["progress_percentage"].InnerText);
            }
        }

        [Fact]
        public void AContinuedJobWhoseSavedStateCannotBeReadIsCancelledAndClosesTheWizard()
        {
            // Not interactive (as under Mono), a failed integrity check closes the wizard once the population is cancelled.
            string job = Path.Combine(Directory.CreateDirectory(Settings.GetInstance()._DalvoniaPaths.CSRestoreJobPath).FullName, "job.xml");
            File.WriteAllText(job, "not a saved job");
            using (var host = RestoreTests.StartRestore(f =>
            {
                TestEnv.Field<RadioButton>(f, "rbRestoreAlternateLocation").Checked = true;
                TestEnv.Field<TextBox>(f, "txtBoxAlteranteLoc").Text = NewFolder();
                typeof(RestoreForm).GetField("ContinueOldCSRestore", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(f, true);
            }, "C/Docs/a.txt"))
            {
                Assert.True(host.WaitClosed(60000), "the population was not cancelled");
                Assert.Contains(TestEnv.Text("RESTORE_ABORT_WARNING"), Assert.Single(host.Shown));
            }
            File.Delete(job);
        }
    }
}
