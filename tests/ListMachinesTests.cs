using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Dalvonia.CommonTypes;
using DalvoniaSharedLib;
using Xunit;

namespace Dalvonia.Tests
{
    /// <summary>The ListMachines handler as the sign-in runs it, against the stand-in server.</summary>
    public class ListMachinesTests
    {
        public ListMachinesTests()
        {
            TestEnv.Start();
        }

        static (DalvoniaErrorCodes code, string xml) Send(string email, string password, string server = null)
        {
            var handler = new ListMachines { ServerURL = server };
            handler.SetSettings(Settings.GetInstance());
            var done = new ManualResetEvent(false);
            DalvoniaErrorCodes code = DalvoniaErrorCodes.Success;
            string xml = null;
            handler.OnlineHandlerActionCompleteEvent += result => { xml = result; done.Set(); };
            handler.OnlineHandlerErrorEvent += (c, m) => { code = c; done.Set(); };
            handler.vSendOnlineHandlerRequest(new MachineInfo { AccountEmail = email, AccountPassWord = password });
            Assert.True(done.WaitOne(20000));
            return (code, xml);
        }

        [Fact]
        public void BlockedUserIsRaisedAsAnErrorWhileAPlainBadPasswordComesBackAsTheResult()
        {
            Assert.Equal(DalvoniaErrorCodes.BlockedUser, Send("blocked@test.local", "blocked1").code);
            var bad = Send("ann@test.local", "nope123");
            Assert.Equal(DalvoniaErrorCodes.Success, bad.code);
            Assert.Contains("<ErrorCode>1</ErrorCode>", bad.xml);
            Assert.Equal(DalvoniaErrorCodes.ERR_OLN_TRIAL_EXPIRED, Send("expired@test.local", "expired1").code);
            Assert.Contains("ANN-LAPTOP", Send("ann@test.local", "annpass1").xml);
        }

        /// <summary>Adds cdata@test.local, whose password holds the end of a CDATA section.</summary>
        internal static void AddCDataAccount()
        {
            string accounts = Path.Combine(TestEnv.ServerData, "accounts.xml");
            if (!File.ReadAllText(accounts).Contains("cdata@test.local"))
                File.WriteAllText(accounts, File.ReadAllText(accounts).Replace("</Accounts>",
                    "<Account Email='cdata@test.local' Password='pa]]&gt;ss1' State='active' UserID='7' Quota='1000000' DBBackup='0'><Machine GUID='m-cdata-1' Name='CDATA-PC' /></Account></Accounts>"));
        }

        [Fact]
        public void APasswordHoldingTheEndOfACDataSectionSignsIn()
        {
            AddCDataAccount();
            var result = Send("cdata@test.local", "pa]]>ss1");
            Assert.Equal(DalvoniaErrorCodes.Success, result.code);
            Assert.Contains("CDATA-PC", result.xml);
        }

        [Fact]
        public void AReplyWithANonNumericErrorCodeIsAnError()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string server = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(server);
            listener.Start();
            listener.BeginGetContext(r =>
            {
                HttpListenerContext context = listener.EndGetContext(r);
                byte[] body = Encoding.UTF8.GetBytes("<OnlineApi><Response><ErrorCode>busy</ErrorCode></Response></OnlineApi>");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }, null);
            try
            {
                Assert.Equal(DalvoniaErrorCodes.ClientException, Send("ann@test.local", "annpass1", server).code);
            }
            finally
            {
                listener.Close();
            }
        }
    }
}
