using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Dalvonia.Tests
{
    /// <summary>The backup pass's further parts (block-level, cold storage, hybrid, snapshot reads, run now), run by
    /// the agent Dalvonia.exe for machine m-pass-1 and restored by the wizard.</summary>
    public class BackupPassTests : IDisposable
    {
        readonly string _mine;
        readonly Configurations _saved;
        readonly string _savedConfig;

        public BackupPassTests()
        {
            TestEnv.Start();
            string accounts = Path.Combine(TestEnv.ServerData, "accounts.xml");
            if (!File.ReadAllText(accounts).Contains("m-pass-1"))
                File.WriteAllText(accounts, File.ReadAllText(accounts).Replace("</Accounts>",
                    "<Account Email='pass@test.local' Password='passpw12' State='active' UserID='8' Quota='100000000'><Machine GUID='m-pass-1' Name='PASS-PC' /></Account></Accounts>"));
            Settings settings = Settings.GetInstance();
            File.WriteAllText(settings._DalvoniaPaths.MachineInfoPath,
                "<MachineInfo><AccountEmail>pass@test.local</AccountEmail><AccountPassWord>passpw12</AccountPassWord><MachineGUID>m-pass-1</MachineGUID></MachineInfo>");
            _mine = Path.Combine(TestEnv.Root, "pass-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(_mine, "Cold"));
            File.WriteAllText(settings._DalvoniaPaths.DataXMLPath, "<DataXML><Folder Path='" + _mine + "/Docs'/><Folder Path='" + _mine + "/Cold' StorageType='2'/></DataXML>");
            _saved = settings._Configurations;
            _savedConfig = File.Exists(settings._DalvoniaPaths.ConfigPath) ? File.ReadAllText(settings._DalvoniaPaths.ConfigPath) : null;
        }

        public void Dispose()
        {
            Settings.GetInstance()._Configurations = _saved;
            if (_savedConfig == null)
                File.Delete(Settings.GetInstance()._DalvoniaPaths.ConfigPath);
            else
                File.WriteAllText(Settings.GetInstance()._DalvoniaPaths.ConfigPath, _savedConfig);
        }

        /// <summary>Writes the agent's settings (config.xml) with the change, leaving this process's settings as they were.</summary>
        static void Configure(Action<Settings> change)
        {
            Settings settings = Settings.GetInstance();
            Configurations before = settings._Configurations;
            settings.LoadState();
            change(settings);
            settings.SaveConfig();
            settings._Configurations = before;
        }

        string Write(string path, byte[] content)
        {
            string full = Path.Combine(_mine, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllBytes(full, content);
            return full;
        }

        string Stored(string folder, string path)
        {
            return Path.Combine(TestEnv.ServerData, "machines", "m-pass-1", folder, "C" + _mine, path);
        }

        static Process Agent(string args)
        {
            return Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dalvonia.exe") + "\" " + args) { UseShellExecute = false });
        }

        static void Until(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
                Thread.Sleep(100);
            Assert.True(done());
        }

        static void Shutdown(Process agent)
        {
            Assert.True(Agent("-ShutdownSrv").WaitForExit(60000));
            Assert.True(agent.WaitForExit(10000), "the agent did not end");
        }

        void Pass(Func<bool> until)
        {
            Process agent = Agent("");
            try
            {
                Until(until);
            }
            finally
            {
                Shutdown(agent);
            }
        }

        string Restore(string path, Action<RestoreForm> options = null)
        {
            string target = Path.Combine(TestEnv.Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(target);
            using (var host = RestoreTests.StartRestore("pass@test.local", "passpw12", f =>
            {
                TestEnv.Field<RadioButton>(f, "rbRestoreAlternateLocation").Checked = true;
                TestEnv.Field<TextBox>(f, "txtBoxAlteranteLoc").Text = target;
                options?.Invoke(f);
            }, path))
                RestoreTests.WaitFinished(host);
            return target;
        }

        [Fact]
        public void ABlockLevelFileChangedBetweenPassesIsKeptAsBaseAndDeltaAndRestoredByteForByte()
        {
            Configure(s => s._Configurations.BlockLevelExt = ".vhd");
            byte[] first = TestEnv.Bytes(300000, 7), changed = (byte[])first.Clone();
            Array.Copy(TestEnv.Bytes(4000, 8), 0, changed, 150000, 4000);
            string disk = Write("Docs/disk.vhd", first);
            Pass(() => File.Exists(Stored("blocklevel", "Docs/disk.vhd/delta")));
            byte[] firstDelta = File.ReadAllBytes(Stored("blocklevel", "Docs/disk.vhd/delta"));
            File.WriteAllBytes(disk, changed);
            File.SetLastWriteTimeUtc(disk, DateTime.UtcNow.AddMinutes(1));
            Pass(() => !File.ReadAllBytes(Stored("blocklevel", "Docs/disk.vhd/delta")).SequenceEqual(firstDelta));
            Assert.Equal(first, File.ReadAllBytes(Stored("blocklevel", "Docs/disk.vhd/base")));
            Assert.InRange(new FileInfo(Stored("blocklevel", "Docs/disk.vhd/delta")).Length, 1, 20000);
            Assert.False(File.Exists(Stored("files", "Docs/disk.vhd")));
            string target = Restore("C" + _mine + "/Docs");
            Assert.Equal(changed, File.ReadAllBytes(Path.Combine(target, "C" + _mine, "Docs/disk.vhd")));
        }

        [Fact]
        public void AnItemUnderAColdStorageSelectionIsListedAndRestoredFromColdStorage()
        {
            Configure(s => { });
            Write("Cold/old.bin", TestEnv.Bytes(5000, 9));
            Pass(() => File.Exists(Stored("coldstorage", "Cold/old.bin")));
            Assert.False(File.Exists(Stored("files", "Cold/old.bin")));
            using (var host = BrowseTests.SignedIn("pass@test.local", "passpw12"))
                Assert.Contains("Cold Storage", BrowseTests.Listed(host));
            string target = Restore("Cold Storage/C" + _mine + "/Cold");
            Assert.Equal(TestEnv.Bytes(5000, 9), File.ReadAllBytes(Path.Combine(target, "C" + _mine, "Cold/old.bin")));
        }

        [Fact]
        public void WithHybridOnTheWizardsHybridRestoreTakesThePassesCopy()
        {
            string hybrid = Path.Combine(TestEnv.Root, "hybrid-" + Guid.NewGuid().ToString("N"));
            Configure(s => { s._Configurations.EnbaleHybridBackup = true; s._Configurations.HybridBackupFolder = hybrid; });
            Write("Docs/h.txt", new byte[] { 104, 121, 98 });
            Pass(() => File.Exists(Stored("files", "Docs/h.txt")));
            // The server's copy differs, so the restored bytes tell where they came from.
            File.WriteAllText(Stored("files", "Docs/h.txt"), "server");
            string target = Restore("C" + _mine + "/Docs/h.txt", f =>
            {
                TestEnv.Field<CheckBox>(f, "ckbResOptHybrid").Checked = true;
                TestEnv.Field<TextBox>(f, "txtResOptHybridPath").Text = hybrid;
            });
            Assert.Equal("hyb", File.ReadAllText(Path.Combine(target, "C" + _mine, "Docs/h.txt")));
        }

        [Fact]
        public void AForcedVssExtensionFileIsReadThroughTheSnapshotPath()
        {
            Configure(s => s._Configurations.ForcedVssExt = ".pst");
            string mail = Write("Docs/mail.pst", TestEnv.Bytes(2000, 10));
            Pass(() => File.Exists(Stored("files", "Docs/mail.pst")));
            Assert.Equal(TestEnv.Bytes(2000, 10), File.ReadAllBytes(Stored("files", "Docs/mail.pst")));
            string log = File.ReadAllText(Path.Combine(Settings.DataFolder, "Logs", "Dalvonia.log"));
            Assert.Contains("Backing up " + mail + " through the snapshot path", log);
        }

        [Fact]
        public void RunNowStartsAPassAtOnceAndTheServerHoldsTheNewDate()
        {
            Configure(s => { s._Configurations.EnableRunBackupNow = true; s._Configurations.EnableBackupInterval = false; });
            string file = Write("Docs/now.txt", new byte[] { 49 });
            Process agent = Agent("");
            try
            {
                // The pass has ended once the versioning file names the file.
                string versioning = Path.Combine(Settings.DataFolder, "Versioning.xml");
                Until(() => File.Exists(versioning) && File.ReadAllText(versioning).Contains(file));
                Write("Docs/now.txt", new byte[] { 50 });
                File.SetLastWriteTimeUtc(file, DateTime.UtcNow.AddMinutes(1));
                DateTime asked = DateTime.UtcNow.AddSeconds(-1);
                Process now = Agent("-RunBackupNow");
                Assert.True(now.WaitForExit(60000));
                Assert.Equal(0, now.ExitCode);
                Until(() => File.ReadAllText(Stored("files", "Docs/now.txt")) == "2");
                string lastBackup = Path.Combine(TestEnv.ServerData, "machines", "m-pass-1", "lastbackup");
                Until(() => File.Exists(lastBackup) && DateTime.Parse(File.ReadAllText(lastBackup), null, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal) >= asked.AddSeconds(-1));
            }
            finally
            {
                Shutdown(agent);
            }
        }
    }
}
