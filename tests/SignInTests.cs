using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Dalvonia.Tests
{
    /// <summary>The wizard's sign-in page, driven as a user would, against the stand-in server.</summary>
    public class SignInTests
    {
        public SignInTests()
        {
            TestEnv.Start();
        }

        static FormHost<RestoreForm> Open()
        {
            return TestEnv.Wizard();
        }

        static RestoreForm.Pages Page(FormHost<RestoreForm> host)
        {
            return host.Get(f => TestEnv.Field<RestoreForm.Pages>(f, "_CurrentPage"));
        }

        static void SignIn(FormHost<RestoreForm> host, string email, string password)
        {
            host.Do(f =>
            {
                TestEnv.Field<TextBox>(f, "txtUserName").Text = email;
                TestEnv.Field<TextBox>(f, "txtPassword").Text = password;
                TestEnv.Field<Button>(f, "btnLogin").PerformClick();
            });
        }

        static void ExpectMessage(FormHost<RestoreForm> host, int count, string key)
        {
            Assert.True(host.WaitForMessage(count), "no message for " + key);
            Assert.Contains(TestEnv.Text(key), host.Shown[count - 1]);
            Assert.True(host.WaitFor(f => TestEnv.Field<Button>(f, "btnLogin").Enabled));
            Assert.Equal(RestoreForm.Pages.PageAuth, Page(host));
        }

        [Fact]
        public void EmptyEmailEmptyPasswordAndShortPasswordEachShowTheirMessageAndStay()
        {
            using (var host = Open())
            {
                SignIn(host, "", "annpass1");
                ExpectMessage(host, 1, "ERR_INVALID_EMAIL");
                SignIn(host, "ann@test.local", "");
                ExpectMessage(host, 2, "ERR_INVALID_PASSWORD");
                SignIn(host, "ann@test.local", "12345");
                ExpectMessage(host, 3, "ERR_INVALID_PASSWORD_EX");
                SignIn(host, "ann@test.local", new string('x', 32));
                ExpectMessage(host, 4, "ERR_INVALID_PASSWORD_EX");
            }
        }

        [Theory]
        [InlineData("123456")]
        [InlineData("1234567890123456789012345678901")]
        public void PasswordsOfSixAndThirtyOneCharactersGoToTheServer(string password)
        {
            using (var host = Open())
            {
                SignIn(host, "ann@test.local", password);
                ExpectMessage(host, 1, "ERR_ONLINE_AUTHENTICATION");
            }
        }

        [Fact]
        public void WrongPasswordShowsTheServerErrorThenTheGoodOneSignsIn()
        {
            using (var host = Open())
            {
                SignIn(host, "ann@test.local", "wrongpass");
                ExpectMessage(host, 1, "ERR_ONLINE_AUTHENTICATION");
                SignIn(host, "ann@test.local", "annpass1");
                Assert.True(host.WaitFor(f => Page(host) == RestoreForm.Pages.PageBrowse));
                Assert.Equal(new[] { "ANN-PC", "ANN-LAPTOP" },
                    host.Get(f => TestEnv.Field<ComboBox>(f, "MachinesCBox").Items.Cast<object>().Select(i => i.ToString()).ToArray()));
            }
        }

        [Theory]
        [InlineData("blocked@test.local", "blocked1", "IDS_ERR_USER_SUSPENDED")]
        [InlineData("expired@test.local", "expired1", "IDS_ERR_ACCOUNT_EXPIRED_CONTACT")]
        public void BlockedAndExpiredAccountsGetTheirOwnMessages(string email, string password, string key)
        {
            using (var host = Open())
            {
                SignIn(host, email, password);
                ExpectMessage(host, 1, key);
            }
        }

        [Fact]
        public void AnAccountWithSqlBackupGoesToTheRestoreTypePage()
        {
            using (var host = Open())
            {
                SignIn(host, "sql@test.local", "sqlpass1");
                Assert.True(host.WaitFor(f => Page(host) == RestoreForm.Pages.PageResType));
            }
        }

        [Theory]
        [InlineData("btnFacebook")]
        [InlineData("btnGoogleSignin")]
        public void SocialSignInReachesTheBrowsePage(string button)
        {
            using (var host = Open())
            {
                host.Answer = dialog =>
                {
                    FormHost<RestoreForm>.AllControls(dialog).OfType<TextBox>().First().Text = "ann@test.local";
                    FormHost<RestoreForm>.PressButton(dialog, 0);
                };
                host.Do(f => TestEnv.Field<Button>(f, button).PerformClick());
                Assert.True(host.WaitFor(f => Page(host) == RestoreForm.Pages.PageBrowse));
                Assert.Equal(2, host.Get(f => TestEnv.Field<ComboBox>(f, "MachinesCBox").Items.Count));
            }
        }

        [Fact]
        public void ForgotPasswordOpensLink297()
        {
            string log = System.IO.Path.Combine(Settings.GetInstance()._DalvoniaPaths.LogsFolder, "Dalvonia.log");
            using (var host = Open())
            {
                host.Do(f => TestEnv.Call(f, "lnkForgetPasswordRestore_LinkClicked", null, null));
            }
            Assert.Contains("LinkID=297&", System.IO.File.ReadAllText(log));
        }

        [Fact]
        public void BackOnTheFirstPageClosesTheWindow()
        {
            using (var host = Open())
            {
                host.Do(f => TestEnv.Field<Button>(f, "btnAuthBack").PerformClick());
                Assert.True(host.WaitClosed());
            }
        }
    }
}
