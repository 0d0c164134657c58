using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace Dalvonia.Tests
{
    /// <summary>The backup agent Dalvonia.exe run as a user runs it, over a selection of its own folder, backing up
    /// to machine m-agent-1.</summary>
    public class BackupAgentTests
    {
        readonly string _mine;

        public BackupAgentTests()
        {
            _mine = UseAgentMachine();
            Write("Docs/a.txt", "a");
            Write("Docs/Deep/er/b.txt", "b");
            Write("Docs/Cache/c.txt", "excluded child");
            Write("Docs/d.tmp", "excluded extension");
            Write("Photos/p.jpg", "photo");
            File.WriteAllText(Settings.GetInstance()._DalvoniaPaths.DataXMLPath, "<DataXML><Folder Path='" + _mine + "/Docs' ExcludedExtensions='.tmp'><ExcludedChild Path='"
                + _mine + "/Docs/Cache'/></Folder><Folder Path='" + _mine + "/Photos'/></DataXML>");
        }

        /// <summary>Makes this machine m-agent-1 of agent@test.local; returns a new folder for the selection.</summary>
        internal static string UseAgentMachine()
        {
            TestEnv.Start();
            string accounts = Path.Combine(TestEnv.ServerData, "accounts.xml");
            if (!File.ReadAllText(accounts).Contains("m-agent-1"))
                File.WriteAllText(accounts, File.ReadAllText(accounts).Replace("</Accounts>",
                    "<Account Email='agent@test.local' Password='agentpw1' State='active' UserID='6' Quota='1000000'><Machine GUID='m-agent-1' Name='AGENT-PC' /></Account></Accounts>"));
            File.WriteAllText(Settings.GetInstance()._DalvoniaPaths.MachineInfoPath,
                "<MachineInfo><AccountEmail>agent@test.local</AccountEmail><AccountPassWord>agentpw1</AccountPassWord><MachineGUID>m-agent-1</MachineGUID></MachineInfo>");
            return Path.Combine(TestEnv.Root, "agent-" + Guid.NewGuid().ToString("N"));
        }

        void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(_mine, path)));
            File.WriteAllText(Path.Combine(_mine, path), text);
        }

        string Stored(string folder)
        {
            return Path.Combine(TestEnv.ServerData, "machines", "m-agent-1", folder, "C" + _mine);
        }

        string[] StoredFiles(string folder)
        {
            return Directory.Exists(Stored(folder)) ? Directory.GetFiles(Stored(folder), "*", SearchOption.AllDirectories)
                .Select(f => f.Substring(Stored(folder).Length + 1)).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
        }

        static Process Agent(string args)
        {
            return Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dalvonia.exe") + "\" " + args) { UseShellExecute = false });
        }

        static void Shutdown(Process agent)
        {
            Process shutdown = Agent("-ShutdownSrv");
            Assert.True(shutdown.WaitForExit(60000));
            Assert.Equal(0, shutdown.ExitCode);
            Assert.True(agent.WaitForExit(10000), "the agent did not end");
        }

        /// <summary>Runs the agent until the server holds what the wait asks for, then shuts it down.</summary>
        void Pass(Func<bool> until)
        {
            Process agent = Agent("-BackupSQL");
            for (int i = 0; i < 300 && !until(); i++)
                Thread.Sleep(100);
            Shutdown(agent);
        }

        [Fact]
        public void APassUploadsTheSelectedFilesWithoutExcludedChildrenOrExtensions()
        {
            Pass(() => StoredFiles("files").Length >= 3);
            Assert.Equal(new[] { "Docs/Deep/er/b.txt", "Docs/a.txt", "Photos/p.jpg" }, StoredFiles("files"));
            Assert.Equal("b", File.ReadAllText(Path.Combine(Stored("files"), "Docs/Deep/er/b.txt")));
        }

        [Fact]
        public void TheNextPassUploadsOnlyTheChangedFileAndTheServerKeepsTheEarlierCopy()
        {
            Pass(() => StoredFiles("files").Length >= 3);
            Write("Docs/a.txt", "a changed");
            Pass(() => StoredFiles("versions").Length >= 1);
            Assert.Equal("a changed", File.ReadAllText(Path.Combine(Stored("files"), "Docs/a.txt")));
            string version = Assert.Single(StoredFiles("versions"));
            Assert.StartsWith("Docs/a.txt/", version);
            Assert.Equal("a", File.ReadAllText(Path.Combine(Stored("versions"), version)));
        }

        [Fact]
        public void AFileDeletedOnTheMachineIsHeldAsDeletedByTheServerAndLeavesTheVersioningRecord()
        {
            Pass(() => StoredFiles("files").Length >= 3);
            File.Delete(Path.Combine(_mine, "Docs/a.txt"));
            Pass(() => StoredFiles("deleted").Length >= 1);
            Assert.Equal(new[] { "Docs/a.txt" }, StoredFiles("deleted"));
            Assert.Equal("a", File.ReadAllText(Path.Combine(Stored("deleted"), "Docs/a.txt")));
            Assert.Equal(new[] { "Docs/Deep/er/b.txt", "Photos/p.jpg" }, StoredFiles("files"));
            Assert.DoesNotContain(Path.Combine(_mine, "Docs/a.txt"), File.ReadAllText(Path.Combine(Settings.DataFolder, "Versioning.xml")));
        }

        [Fact]
        public void ShutdownSrvEndsTheRunningAgent()
        {
            Process agent = Agent("-DelayServer");
            string pid = Path.Combine(Settings.DataFolder, "Dalvonia.pid");
            for (int i = 0; i < 100 && !File.Exists(pid); i++)
                Thread.Sleep(100);
            Assert.False(agent.HasExited);
            Shutdown(agent);
            Assert.False(File.Exists(pid));
        }
    }
}
