using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalvonia.Tests
{
    /// <summary>
    /// One stand-in server for the whole run, on a free loopback port, over a data folder the tests
    /// write; the programs' data folder is a fresh one under the temp folder.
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
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
                probe.Stop();
                _server = new OnlineApiServer.OnlineApiServer(ServerData, Url);
                _server.Start();
                Settings settings = Settings.GetInstance();
                settings.LoadFeaturesXML();
                settings.UpdatePaths();
                settings._FeaturesSetting["AppConfig:ServerPageName"] = Url;
            }
        }

        public static string WriteFile(string path, string content, DateTime modified)
        {
            string full = Path.Combine(ServerData, "machines", path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            File.WriteAllText(full, content);
            File.SetLastWriteTimeUtc(full, modified);
            return full;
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
