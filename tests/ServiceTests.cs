using System;
using System.Diagnostics;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using JalteTra;
using Xunit;

namespace Dalvonia.Tests
{
    /// <summary>
    /// The service's jobs through its own methods: start and stop, keeping the agent (bin/Dalvonia.exe)
    /// running in server and system-backup mode, the launch request, the comm client's check.
    /// </summary>
    public class ServiceTests : IDisposable
    {
        readonly string _log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs", "ServiceLog.txt");
        readonly string _creds = NAT.INFRA.UserSession.CredFileName;
        readonly PritaFen.PritaFen _svc = new PritaFen.PritaFen();
        readonly Settings _settings;

        public ServiceTests()
        {
            TestEnv.Start();
            _settings = Settings.GetInstance();
            File.WriteAllLines(_creds, new[] { Environment.UserName, "secret", "", "" });
            File.Delete(Settings.GetExitConfigPath());
        }

        public void Dispose()
        {
            File.Delete(_creds);
            File.Delete(Settings.GetExitConfigPath());
            _settings.LoadFeaturesXML();
        }

        void Mode(bool systemBackup)
        {
            _settings._FeaturesSetting["AppConfig:ServerMode"] = "1";
            _settings._FeaturesSetting["AppConfig:SystemBackup"] = systemBackup ? "1" : "0";
        }

        Process Agent()
        {
            return (Process)TestEnv.Call(_svc, "GetDalvoniaProcess", "");
        }

        static bool Until(Func<bool> done, int seconds = 20)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(200))
                if (done())
                    return true;
            return false;
        }

        string LogSince(long start)
        {
            if (!File.Exists(_log))
                return string.Empty;
            using (var stream = new FileStream(_log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                stream.Position = start;
                return new StreamReader(stream).ReadToEnd();
            }
        }

        long LogLength()
        {
            return File.Exists(_log) ? new FileInfo(_log).Length : 0;
        }

        void KillAgent()
        {
            Process agent = Agent();
            agent.Kill();
            agent.WaitForExit();
        }

        static int AgentEndedByShutdownSrv()
        {
            string agentLog = Path.Combine(Settings.DataFolder, "Logs", "Dalvonia.log");
            return File.ReadAllText(agentLog).Split(new[] { "-ShutdownSrv: the agent ended" }, StringSplitOptions.None).Length;
        }

        void StopEndsAgent()
        {
            int ended = AgentEndedByShutdownSrv();
            TestEnv.Call(_svc, "OnStop");
            Assert.Null(Agent());
            Assert.Equal(ended + 1, AgentEndedByShutdownSrv());
        }

        [Fact]
        public void TheServiceStartsWritingItsLogAndStops()
        {
            long start = LogLength();
            TestEnv.Call(_svc, "OnStart", new object[] { new string[0] });
            Assert.True(Until(() => LogSince(start).Contains("Exit--OnStart")));
            Thread receiver = TestEnv.Field<Thread>(_svc, "m_threadMessageReceiver");
            TestEnv.Call(_svc, "OnStop");
            Assert.True(receiver.Join(5000));
            Assert.Contains("Terminate Signal has been received", LogSince(start));
        }

        [Fact]
        public void InServerModeTheAgentStartsAndTheCheckRestartsItUnlessTheUserExitedIt()
        {
            Mode(false);
            TestEnv.Call(_svc, "ServiceStart");
            Assert.True(Until(() => Agent() != null));
            Assert.Contains("-DelayServer", File.ReadAllText("/proc/" + Agent().Id + "/cmdline"));
            KillAgent();
            File.WriteAllText(Settings.GetExitConfigPath(), "");
            TestEnv.Call(_svc, "CheckUserElapsed", new object[] { null });
            Assert.Null(Agent());
            File.Delete(Settings.GetExitConfigPath());
            TestEnv.Call(_svc, "CheckUserElapsed", new object[] { null });
            Assert.NotNull(Agent());
            StopEndsAgent();
        }

        [Fact]
        public void InSystemBackupModeTheAgentRunsAsSystemIsRestartedAndEndsWithTheService()
        {
            Mode(true);
            TestEnv.Call(_svc, "ServiceStart");
            Assert.True(Until(() => Agent() != null));
            Assert.Contains("-DelayServer", File.ReadAllText("/proc/" + Agent().Id + "/cmdline"));
            KillAgent();
            TestEnv.Call(_svc, "CheckUserElapsed", new object[] { null });
            Assert.True(Until(() => Agent() != null));
            StopEndsAgent();
        }

        [Fact]
        public void StoppingTheServiceClosesTheOpenWizardWithoutKillingIt()
        {
            Mode(false);
            TestEnv.Call(_svc, "ServiceStart");
            Assert.True(Until(() => Agent() != null));
            Process wizard = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QuavaNix.exe") + "\"") { UseShellExecute = false });
            Assert.True(Until(() => TestEnv.Call(_svc, "GetDalvoniaProcess", "QuavaNix") != null));
            StopEndsAgent();
            Assert.True(wizard.WaitForExit(1000));
            Assert.Equal(0, wizard.ExitCode);
        }

        [Fact]
        public void ALaunchRequestPostedToTheReceiverStartsTheNamedProgram()
        {
            string made = Path.Combine(TestEnv.Root, "launched-" + Guid.NewGuid().ToString("N"));
            long start = LogLength();
            TestEnv.Call(_svc, "OnStart", new object[] { new string[0] });
            Assert.True(Until(() => LogSince(start).Contains("Waiting for 'Message posted' event")));
            string Name(string key) => (string)_settings.GetValue(key, Settings.SettingsType.REGISTRY);
            using (var mutex = Mutex.OpenExisting(Name("mutexs:GUID_MESSAGE_RECIEVER_MUTEX")))
            using (var section = MemoryMappedFile.OpenExisting(Name("mutexs:GUID_MESSAGE_AGENT_SERVICE_MUTEX")))
            using (var posted = EventWaitHandle.OpenExisting(Name("mutexs:GUID_MESSAGE_AGENT_SERVICE_EVENT")))
            {
                mutex.WaitOne();
                using (var view = section.CreateViewStream(0, 2048))
                    new BinaryFormatter().Serialize(view, "/usr/bin/touch|" + made + "|-usr \"" + Environment.UserName + "\"");
                mutex.ReleaseMutex();
                posted.Set();
            }
            Assert.True(Until(() => File.Exists(made)));
            TestEnv.Call(_svc, "OnStop");
        }

        [Fact]
        public void TheSessionHelperGetsTheArgumentsWithTheirInnerDashes()
        {
            string helper = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SessionsManager.exe");
            string seen = Path.Combine(TestEnv.Root, "helper-args");
            File.WriteAllText(helper, "#!/bin/sh\necho \"$5\" > '" + seen + "'\n");
            Process.Start("chmod", "+x \"" + helper + "\"").WaitForExit();
            Type info = typeof(PritaFen.PritaFen).Assembly.GetType("PritaFen.SessionInfo.SessionInfo");
            string Passed() => System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(seen).Trim()));
            try
            {
                Assert.True((bool)info.GetMethod("RunProcessInSession").Invoke(null, new object[] { "x.exe", "C:\\my-files\\a-b.txt", 1 }));
                Assert.Equal("C:\\my-files\\a-b.txt", Passed());
                Assert.True((bool)info.GetMethod("RunProcessAsInstaller").Invoke(null, new object[] { "x.exe", "/i C:\\set-up.msi", false }));
                Assert.Equal("/i C:\\set-up.msi", Passed());
            }
            finally
            {
                File.Delete(helper);
            }
        }

        [Fact]
        public void TheCommClientsTriggerMakesTheServiceCheckThatTheAgentRuns()
        {
            Mode(false);
            TestEnv.Call(_svc, "ServiceStart");
            Assert.True(Until(() => Agent() != null));
            string clientLog = Path.Combine(TestEnv.Root, "commclient.log");
            var client = new PritaFen.CommClient.CommClient();
            client.SetLogger(new Logger("Test", new LogSettings(true, LogActionType.INFO, clientLog, true, true, true)));
            client.CheckRunClientEvent += (PritaFen.CommClient.CommClient.CheckRunClient)Delegate.CreateDelegate(typeof(PritaFen.CommClient.CommClient.CheckRunClient), _svc, "_commClient_CheckRunClientEvent");
            client.RunService();
            File.WriteAllText(PritaFen.CommClient.CommClient.TriggerFile, "");
            Assert.True(Until(() => File.Exists(clientLog) && File.ReadAllText(clientLog).Contains("CLI client running: True")));
            StopEndsAgent();
        }
    }
}
