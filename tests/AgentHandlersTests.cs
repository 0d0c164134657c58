using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Dalvonia.BackupManager;
using Dalvonia.CommonTypes;
using Dalvonia.Versioning;
using DalvoniaSharedLib;
using Xunit;

namespace Dalvonia.Tests
{
    /// <summary>The agent's online handlers, sent as their callers send them, against the stand-in server.</summary>
    public class AgentHandlersTests : System.IDisposable
    {
        public AgentHandlersTests()
        {
            TestEnv.Start();
        }

        /// <summary>The tests' files (under H) leave ANN-LAPTOP, whose listing other tests check.</summary>
        public void Dispose()
        {
            foreach (string area in new[] { "files", "deleted", "versions" })
                if (Directory.Exists(Machine(area + "/H")))
                    Directory.Delete(Machine(area + "/H"), true);
        }

        class Result
        {
            public DalvoniaErrorCodes Code = DalvoniaErrorCodes.Success;
            public string Xml;
            public Dictionary<string, bool> States;
        }

        static MachineInfo Ann(string password = "annpass1")
        {
            return new MachineInfo { AccountEmail = "ann@test.local", AccountPassWord = password, MachineGUID = "m-ann-2" };
        }

        static string Machine(string path)
        {
            return Path.Combine(TestEnv.ServerData, "machines", "m-ann-2", path);
        }

        static Result Send(OnlineHandlerBase handler, MachineInfo info)
        {
            var result = new Result();
            var done = new ManualResetEvent(false);
            handler.OnlineHandlerActionCompleteEvent += xml => { result.Xml = xml; done.Set(); };
            handler.OnlineHandlerErrorEvent += (code, message) => { result.Code = code; done.Set(); };
            handler.OnlineHandleDeleteFilesCompleteEvent += states => { result.States = states; done.Set(); };
            handler.OnlineHandleRenameFilesCompleteEvent += states => { result.States = states; done.Set(); };
            handler.vSendOnlineHandlerRequest(info);
            Assert.True(done.WaitOne(20000));
            return result;
        }

        static DeletedFile Deleted(string path)
        {
            return new DeletedFile { sPathHash = Platform.ComputeHash(path).ToString(), sFileHash = "h", lFileCost = 1, lUnCompressedSize = 4, lCompressedSize = 4 };
        }

        [Fact]
        public void GetPolicyReturnsTheMachinesStoredPolicy()
        {
            string accounts = Path.Combine(TestEnv.ServerData, "accounts.xml");
            XDocument doc = XDocument.Load(accounts);
            XElement machine = doc.Descendants("Machine").First(m => (string)m.Attribute("GUID") == "m-ann-2");
            machine.Elements("Policy").Remove();
            machine.Add(XElement.Parse("<Policy><BackupInterval>45</BackupInterval></Policy>"));
            doc.Save(accounts);
            XElement reply = XElement.Parse(Send(new GetPolicy(), Ann()).Xml);
            Assert.Equal("45", (string)reply.Element("Response").Element("Message").Element("Policy").Element("BackupInterval"));
        }

        [Fact]
        public void GetUserInfoReturnsTheAccountsQuotaUsedSpaceAndMachines()
        {
            var info = new MachineInfo { AccountEmail = "big@test.local", AccountPassWord = "bigpass1", MachineGUID = "m-big-1" };
            XElement user = XElement.Parse(Send(new GetUserInfo(), info).Xml).Element("Response").Element("Message").Element("UserInfo");
            Assert.Equal("big@test.local", (string)user.Element("Email"));
            Assert.Equal(1000000000, (long)user.Element("Quota"));
            Assert.Equal(TestEnv.HugeSize, (long)user.Element("UsedSpace"));
            Assert.Equal(new[] { "BIG-PC" }, user.Element("Machines").Elements("Machine").Select(m => (string)m.Attribute("Name")));
        }

        [Fact]
        public void GetUserInfoSignsInWithAPasswordHoldingTheEndOfACDataSection()
        {
            ListMachinesTests.AddCDataAccount();
            var info = new MachineInfo { AccountEmail = "cdata@test.local", AccountPassWord = "pa]]>ss1", MachineGUID = "m-cdata-1" };
            XElement user = XElement.Parse(Send(new GetUserInfo(), info).Xml).Element("Response").Element("Message").Element("UserInfo");
            Assert.Equal("cdata@test.local", (string)user.Element("Email"));
        }

        [Fact]
        public void SendMachineStatisticsIsStoredForTheMachine()
        {
            Assert.Contains("<EnableStreaming>1</EnableStreaming>", Send(new SendMachineStatistics(), Ann()).Xml);
            XElement stored = XElement.Load(Machine("statistics.xml"));
            Assert.Equal("0", (string)stored.Element("CustomEnc"));
            Assert.Null(stored.Element("Password"));
        }

        [Fact]
        public void DeletePurgesTheNamedDeletedFilesAndItsRequests()
        {
            TestEnv.WriteFile("m-ann-2/deleted/H/Purge/gone.txt", "gone", System.DateTime.UtcNow);
            TestEnv.WriteFile("m-ann-2/deleted/H/Purge/kept.txt", "kept", System.DateTime.UtcNow);
            Result result = Send(new Delete(new List<DeletedFile> { Deleted("H/Purge/gone.txt") }), Ann());
            Assert.True(result.States[Platform.ComputeHash("H/Purge/gone.txt").ToString()]);
            Assert.False(File.Exists(Machine("deleted/H/Purge/gone.txt")));
            Assert.True(File.Exists(Machine("deleted/H/Purge/kept.txt")));
            Assert.Empty(Directory.GetFiles(Settings.GetInstance().OnlinePurgeFolderPath, "*.PurgeGSXMl"));
        }

        [Fact]
        public void RemoveFileTakesTheFilesOutOfTheBackup()
        {
            TestEnv.WriteFile("m-ann-2/files/H/Remove/x.txt", "x", System.DateTime.UtcNow);
            TestEnv.WriteFile("m-ann-2/files/H/Remove/y.txt", "y", System.DateTime.UtcNow);
            Assert.Contains("Done=\"true\"", Send(new RemoveFile(new List<string> { @"H:\Remove\x.txt" }), Ann()).Xml);
            Assert.False(File.Exists(Machine("files/H/Remove/x.txt")));
            Assert.True(File.Exists(Machine("files/H/Remove/y.txt")));
        }

        [Fact]
        public void RenameMovesTheFileWithItsVersions()
        {
            TestEnv.WriteFile("m-ann-2/files/H/Ren/old.txt", "now", System.DateTime.UtcNow);
            TestEnv.WriteFile("m-ann-2/versions/H/Ren/old.txt/20200101000000", "then", System.DateTime.UtcNow);
            var renamed = new RenamedPath { sOldFilePath = @"H:\Ren\old.txt", sNewFilePath = @"H:\Ren\new.txt" };
            Assert.True(Send(new Rename(new List<RenamedPath> { renamed }), Ann()).States[@"H:\Ren\old.txt"]);
            Assert.Equal("now", File.ReadAllText(Machine("files/H/Ren/new.txt")));
            Assert.True(File.Exists(Machine("versions/H/Ren/new.txt/20200101000000")));
            Assert.False(File.Exists(Machine("files/H/Ren/old.txt")));
        }

        [Fact]
        public void AWrongPasswordIsAnErrorAndThePurgeRequestStaysQueued()
        {
            TestEnv.WriteFile("m-ann-2/deleted/H/Wrong/w.txt", "w", System.DateTime.UtcNow);
            Assert.Equal(DalvoniaErrorCodes.InvalidCredentials, Send(new Delete(new List<DeletedFile> { Deleted("H/Wrong/w.txt") }), Ann("wrong")).Code);
            Assert.True(File.Exists(Machine("deleted/H/Wrong/w.txt")));
            string[] requests = Directory.GetFiles(Settings.GetInstance().OnlinePurgeFolderPath, "*.PurgeGSXMl");
            Assert.Single(requests);
            File.Delete(requests[0]);
        }

        [Fact]
        public void AStoppedServerIsAConnectionError()
        {
            TestEnv.StopServer();
            try
            {
                Assert.Equal(DalvoniaErrorCodes.ERR_ONLINE_CONNECTION, Send(new GetPolicy(), Ann()).Code);
            }
            finally
            {
                TestEnv.StartServer();
            }
        }
    }
}
