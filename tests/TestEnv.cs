using System;
using System.IO;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalvonia.Tests
{
    /// <summary>
    /// One stand-in server for the whole run, at the features file's address, over a data folder the
    /// tests write; the programs' data folder is a fresh one under the temp folder.
    /// </summary>
    public static class TestEnv
    {
        public static string Url;
        public static string ServerData;
        static OnlineApiServer.OnlineApiServer _server;

        public const string Accounts = @"<Accounts>
  <Account Email='ann@test.local' Password='annpass1' State='active' UserID='1' Quota='1000000' DBBackup='0' FacebookID='fb-ann' GoogleID='g-ann'>
    <Machine GUID='m-ann-1' Name='ANN-PC' /><Machine GUID='m-ann-2' Name='ANN-LAPTOP' />
  </Account>
  <Account Email='sql@test.local' Password='sqlpass1' State='active' UserID='2' Quota='1000000' DBBackup='1'>
    <Machine GUID='m-sql-1' Name='SQL-PC' SQL='1' />
  </Account>
  <Account Email='big@test.local' Password='bigpass1' State='active' UserID='5' Quota='1000000000' DBBackup='0'>
    <Machine GUID='m-big-1' Name='BIG-PC' />
  </Account>
  <Account Email='blocked@test.local' Password='blocked1' State='blocked' UserID='3' Quota='1000000' />
  <Account Email='expired@test.local' Password='expired1' State='trial-expired' UserID='4' Quota='0' />
</Accounts>";

        public static void Start()
        {
            lock (typeof(TestEnv))
            {
                if (Url != null)
                    return;
                string root = Path.Combine(Path.GetTempPath(), "dalvonia-tests-" + Guid.NewGuid().ToString("N"));
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "home"));
                ServerData = Path.Combine(root, "server");
                Directory.CreateDirectory(Path.Combine(ServerData, "machines"));
                File.WriteAllText(Path.Combine(ServerData, "accounts.xml"), Accounts);
                WriteFile("m-ann-1/files/C/Docs/a.txt", "small", DateTime.UtcNow.AddDays(-1));
                WriteFile("m-ann-1/files/C/Docs/b.txt", new string('b', 5000), DateTime.UtcNow.AddDays(-30));
                WriteFile("m-ann-1/deleted/C/Docs/old.txt", "gone", DateTime.UtcNow.AddDays(-60));
                for (int i = 1; i <= 1100; i++)
                    WriteFile("m-ann-1/files/C/Docs/Big/f" + i.ToString("0000"), "x", DateTime.UtcNow);
                Directory.CreateDirectory(Path.Combine(ServerData, "machines/m-ann-1/files/C/Empty"));
                WriteFile("m-ann-2/files/D/Other.txt", "other", DateTime.UtcNow);
                WriteFile("m-ann-1/files/C/Restore/one.txt", "one", DateTime.UtcNow.AddDays(-2));
                WriteFile("m-ann-1/files/C/Restore/Sub/two.txt", "two", DateTime.UtcNow.AddDays(-2));
                WriteBytes("m-ann-1/files/C/Restore/big.bin", Bytes(11 * 1024 * 1024, 1));
                WriteFile("m-ann-1/versions/C/Docs/a.txt/20200115000000", "a of 2020", DateTime.UtcNow);
                byte[] old = Bytes(300000, 2), changed = Bytes(300000, 2);
                Array.Copy(Bytes(5000, 3), 0, changed, 100000, 5000);
                string block = Path.GetDirectoryName(WriteBytes("m-ann-1/blocklevel/C/Restore/block.dat/base", old));
                File.WriteAllBytes(Path.Combine(root, "block.new"), changed);
                System.Diagnostics.Process.Start("xdelta3", "-e -f -s \"" + Path.Combine(block, "base") + "\" \"" + Path.Combine(root, "block.new") + "\" \"" + Path.Combine(block, "delta") + "\"").WaitForExit();
                File.WriteAllText(Path.Combine(block, "size"), changed.Length.ToString());
                using (FileStream huge = File.Create(Path.Combine(Directory.CreateDirectory(Path.Combine(ServerData, "machines/m-big-1/files/C/Large")).FullName, "huge.bin")))
                    huge.SetLength(HugeSize);
                WriteBytes("m-big-1/coldstorage/C/Cold/a.bin", Bytes(70000, 4));
                WriteBytes("m-big-1/coldstorage/C/Cold/Sub/b.bin", Bytes(3000, 5));
                Root = root;
                Settings settings = Settings.GetInstance();
                settings.LoadFeaturesXML();
                settings.UpdatePaths();
                // The programs find the service through the features file, as they do when run.
                Url = (string)settings.GetValue("AppConfig:ServerPageName", Settings.SettingsType.FeaturesSetting);
                _server = new OnlineApiServer.OnlineApiServer(ServerData, Url);
                _server.Start();
            }
        }

        public static string Root;
        public const long HugeSize = 400L * 1024 * 1024;

        public static void StopServer()
        {
            _server.Stop();
        }

        public static void StartServer()
        {
            _server = new OnlineApiServer.OnlineApiServer(ServerData, Url);
            _server.Start();
        }

        public static byte[] Bytes(int count, int seed)
        {
            byte[] data = new byte[count];
            new Random(seed).NextBytes(data);
            return data;
        }

        public static string WriteBytes(string path, byte[] content)
        {
            string full = Path.Combine(ServerData, "machines", path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllBytes(full, content);
            return full;
        }

        public static string WriteFile(string path, string content, DateTime modified)
        {
            string full = Path.Combine(ServerData, "machines", path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, content);
            File.SetLastWriteTimeUtc(full, modified);
            return full;
        }

        /// <summary>The wizard on its own UI thread, registered as QuavaNixMain's window as Main does.</summary>
        public static FormHost<RestoreForm> Wizard()
        {
            return new FormHost<RestoreForm>(() =>
            {
                var form = new RestoreForm();
                typeof(QuavaNix.QuavaNixMain).GetField("_form", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, form);
                return form;
            });
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public static object Call(object owner, string name, params object[] args)
        {
            return owner.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(owner, args);
        }

        public static string Text(string key)
        {
            return GHelper.GetResourceString(key, true);
        }
    }
}
