using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Dalvonia.Tests
{
    /// <summary>The backup pass's further parts, with the agent's BackupManager run in this process (its worker
    /// and RunBackup as Dalvonia.exe drives them), backing up to machine m-agent-1.</summary>
    public class BackupPassTests : IDisposable
    {
        readonly string _mine = BackupAgentTests.UseAgentMachine();
        readonly Configurations _saved = Settings.GetInstance()._Configurations;
        object _manager;

        public void Dispose()
        {
            if (_manager != null)
            {
                TestEnv.Call(_manager, "Abort");
                Assert.True(Wait(() => TestEnv.Field<bool>(_manager, "bBackupManagerCompleted")));
            }
            Settings.GetInstance()._Configurations = _saved;
        }

        static bool Wait(Func<bool> until)
        {
            for (int i = 0; i < 300 && !until(); i++)
                Thread.Sleep(100);
            return until();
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
            return Path.Combine(TestEnv.ServerData, "machines", "m-agent-1", folder, "C" + _mine, path);
        }

        /// <summary>Selects the folders (Path, StorageType) and starts the manager: its first pass runs at once.</summary>
        void Start(params string[] folders)
        {
            string xml = "<DataXML>";
            for (int i = 0; i < folders.Length; i += 2)
                xml += "<Folder Path='" + Path.Combine(_mine, folders[i]) + "' StorageType='" + folders[i + 1] + "'/>";
            File.WriteAllText(Settings.GetInstance()._DalvoniaPaths.DataXMLPath, xml + "</DataXML>");
            _manager = Activator.CreateInstance(typeof(Settings).Assembly.GetType("Dalvonia.BackupManager.BackupManager"), true);
            // As in Dalvonia.exe, no synchronization context: the worker's completion runs on a pool thread.
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            TestEnv.Call(_manager, "Start");
            SynchronizationContext.SetSynchronizationContext(context);
        }

        void RunNow()
        {
            TestEnv.Call(_manager, "RunBackup", true);
        }

        [Fact]
        public void ABlockLevelFileIsSentAsABaseThenAsItsDeltaThatRebuildsIt()
        {
            Settings.GetInstance()._Configurations.BlockLevelExt = "vhd";
            byte[] disk = TestEnv.Bytes(200000, 7);
            string local = Write("Disk/d.vhd", disk);
            Start("Disk", "1");
            Assert.True(Wait(() => File.Exists(Stored("blocklevel", "Disk/d.vhd/base"))));
            Array.Copy(TestEnv.Bytes(100, 8), 0, disk, 5000, 100);
            File.WriteAllBytes(local, disk);
            RunNow();
            Assert.True(Wait(() => File.Exists(Stored("blocklevel", "Disk/d.vhd/delta"))));
            Assert.True(new FileInfo(Stored("blocklevel", "Disk/d.vhd/delta")).Length < 10000);
            Assert.False(File.Exists(Stored("files", "Disk/d.vhd")));
            string rebuilt = Path.Combine(_mine, "rebuilt");
            Process.Start("xdelta3", "-d -f -s \"" + Stored("blocklevel", "Disk/d.vhd/base") + "\" \"" + Stored("blocklevel", "Disk/d.vhd/delta") + "\" \"" + rebuilt + "\"").WaitForExit();
            Assert.Equal(disk, File.ReadAllBytes(rebuilt));
            Assert.Equal("200000", File.ReadAllText(Stored("blocklevel", "Disk/d.vhd/size")));
        }

        [Fact]
        public void AFolderUnderAColdStorageRuleGoesToColdStorage()
        {
            Write("Hot/h.txt", new byte[] { 1 });
            Write("Cold/c.txt", new byte[] { 2 });
            Start("Hot", "1", "Cold", "2");
            Assert.True(Wait(() => File.Exists(Stored("coldstorage", "Cold/c.txt")) && File.Exists(Stored("files", "Hot/h.txt"))));
            Assert.False(File.Exists(Stored("files", "Cold/c.txt")));
            Assert.False(File.Exists(Stored("coldstorage", "Hot/h.txt")));
        }

        [Fact]
        public void WithHybridBackupOnEachSentFileIsCopiedToTheHybridFolder()
        {
            string hybrid = Path.Combine(_mine, "hybrid");
            Settings.GetInstance()._Configurations.EnbaleHybridBackup = true;
            Settings.GetInstance()._Configurations.HybridBackupFolder = hybrid;
            Write("Docs/a.txt", new byte[] { 3, 4 });
            Start("Docs", "1");
            Assert.True(Wait(() => File.Exists(Stored("files", "Docs/a.txt"))));
            Assert.Equal(new byte[] { 3, 4 }, File.ReadAllBytes(Path.Combine(hybrid, "C" + _mine, "Docs/a.txt")));
        }

        [Fact]
        public void AFileWithAForcedVssExtensionIsReadThroughTheSnapshotPath()
        {
            Settings.GetInstance()._Configurations.ForcedVssExt = ".pst";
            string local = Write("Mail/m.pst", TestEnv.Bytes(3000, 9));
            Start("Mail", "1");
            Assert.True(Wait(() => File.Exists(Stored("files", "Mail/m.pst"))));
            Assert.Equal(File.ReadAllBytes(local), File.ReadAllBytes(Stored("files", "Mail/m.pst")));
            string log = File.ReadAllText(Path.Combine(Settings.GetInstance()._DalvoniaPaths.LogsFolder, "Dalvonia.log"));
            Assert.Contains("Reading " + local + " through the VSS snapshot path ", log);
        }
    }
}
