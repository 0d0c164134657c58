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

        static (DalvoniaErrorCodes code, string xml) Send(string email, string password)
        {
            var handler = new ListMachines();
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
    }
}
