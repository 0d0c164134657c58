/*
 * Applies theme colors to the restore form's options, progress and finish pages, and runs the
 * sign-in page. Each color method reads every value from ThemeLoader.GetColor and sets it straight
 * onto the designer controls; body controls get panel colors, headers and accent lines get header
 * colors, and footer buttons get footer colors. Sign-in starts from Enter, the Login button or a
 * social-login dialog. Each path fills _UserInfo, locks the sign-in controls through the
 * working-state switch, then calls GetServerURL. The server-URL completion handlers store the URL
 * in _UserInfo.Server and move on to listing machines; empty results and errors are posted back to
 * the UI thread as error codes.
 */
using System;
using System.Drawing;
using System.Security.Principal;
using System.Web;
using System.Windows.Forms;
using System.Xml.Serialization;
using Dalvonia.CommonTypes;
using Dalvonia.Forms.SocialLogin;
using Dalvonia.Theme;
using DalvoniaSharedLib;

namespace Dalvonia
{
    public partial class RestoreForm : Form
    {
        #region Plugins..........

        /// <summary>
        /// Colors the restore options page. Labels and inner panels take the plain panel back and
        /// fore colors so they blend into the page body. The header strip, its title and the accent
        /// line below it use the header color ids. Browse and hybrid-change use the control-button
        /// colors, including hover and pressed shades. The footer Back and Next buttons take the
        /// footer font and hover colors, and their pressed color equals the footer background, so a
        /// press shows no extra shade.
        /// </summary>
        private void LoadOptionsColors()
        {
            panelOptions.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            panelOptions.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            LblRestoreOptions.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            LblRestoreOptions.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            panel19.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            panel19.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            panel3.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            panel3.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            panelRestoreOptionsLocation.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            panelRestoreOptionsLocation.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblRestoreLocation.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoreLocation.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblDateRangeTitle.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblDateRangeTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblReplaceOptions.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblReplaceOptions.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            panelResOptReplaceExpandable.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            panelResOptReplaceExpandable.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblReplaceFileInfo.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblReplaceFileInfo.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            pnlOptionsHeader.BackColor = ThemeLoader.GetColor(ColorIds.PanelHeaderBackColor);
            lblRestoreOptionsTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PanelHeaderFontColor);

            pnlOptionsAccent.BackColor = ThemeLoader.GetColor(ColorIds.PanelHeaderLineColor);

            btnBrowse.BackColor = ThemeLoader.GetColor(ColorIds.ControlButtonMainColor);
            btnBrowse.ForeColor = ThemeLoader.GetColor(ColorIds.ControlButtonFontColor);
            btnBrowse.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.ControlButtonMouseOverColor);
            btnBrowse.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.ControlButtonMouseDownColor);

            btnHybridChange.BackColor = ThemeLoader.GetColor(ColorIds.ControlButtonMainColor);
            btnHybridChange.ForeColor = ThemeLoader.GetColor(ColorIds.ControlButtonFontColor);
            btnHybridChange.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.ControlButtonMouseOverColor);
            btnHybridChange.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.ControlButtonMouseDownColor);

            // Only the footer panel's background is set here; the Back and Next buttons get just
            // fore, hover and pressed colors, so their own background stays at whatever the
            // designer set.
            pnlOptionsFooter.BackColor = ThemeLoader.GetColor(ColorIds.FooterBackColor); ;

            btnRestoreOptionsBack.ForeColor = ThemeLoader.GetColor(ColorIds.FooterFontColor);
            btnRestoreOptionsBack.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.FooterMouseOverColor);
            btnRestoreOptionsBack.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.FooterBackColor);

            btnRestoreOptionsNext.ForeColor = ThemeLoader.GetColor(ColorIds.FooterFontColor);
            btnRestoreOptionsNext.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.FooterMouseOverColor);
            btnRestoreOptionsNext.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.FooterBackColor);
        }

        /// <summary>
        /// Colors the progress page with the same panel, header and footer scheme as the options
        /// page. Each statistic title and its value label are colored as a pair so the rows match.
        /// </summary>
        private void LoadProgressColors()
        {
            lblRestoreStatusTitle.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoreStatusTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            panelRestoreProgress.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            panelRestoreProgress.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            panel9.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            panel9.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblFileNameStatus.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblFileNameStatus.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblRestoredCountTitle.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoredCountTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblRestoredFilesCount.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoredFilesCount.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblRestoreSizeTitle.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoreSizeTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblRestoreSize.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoreSize.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblRestoreSpeedTitle.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoreSpeedTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblRestoreSpeed.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoreSpeed.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblFailedCountTitle.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblFailedCountTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblFailedCount.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblFailedCount.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            pnlProgressHeader.BackColor = ThemeLoader.GetColor(ColorIds.PanelHeaderBackColor);
            lblPanelProgressRestoreTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PanelHeaderFontColor);

            pnlProgressAccent.BackColor = ThemeLoader.GetColor(ColorIds.PanelHeaderLineColor);

            // The progress bar has two parts: the outer panel takes the block color as the empty
            // track, and the inner panel takes the bar color as the filled part.
            panelProgressBar.BackColor = ThemeLoader.GetColor(ColorIds.ControlCompositeProgressBlockColor);
            panelProgressBarInner.BackColor = ThemeLoader.GetColor(ColorIds.ControlCompositeProgressBarColor);

            lblRestoreProgress.ForeColor = ThemeLoader.GetColor(ColorIds.ControlCompositeProgressFontColor);

            pnlProgressFooter.BackColor = ThemeLoader.GetColor(ColorIds.FooterBackColor);

            // Abort sits in the footer and follows the footer button scheme, with the pressed
            // color equal to the footer background.
            btnAbortRestore.ForeColor = ThemeLoader.GetColor(ColorIds.FooterFontColor);
            btnAbortRestore.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.FooterMouseOverColor);
            btnAbortRestore.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.FooterBackColor);
        }

        /// <summary>
        /// Colors the finish page with the same scheme as the progress page. The summary labels
        /// (state, restored count, size, speed, failed) are colored as title/value pairs, and the
        /// Show Log button uses the control-button colors.
        /// </summary>
        private void LoadFinishColors()
        {
            panelRestoreFinished.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);

            lblRestoreFinishedStatusTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);
            lblRestoreFinishedStatusTitle.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoreFinishedStatusTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            panel14.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            panel14.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblRestoreFinishedState.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoreFinishedState.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblRestoreFinishedRestoredTitle.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoreFinishedRestoredTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblRestoreFinishedRestored.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoreFinishedRestored.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblRestoreFinishedSizeTitle.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoreFinishedSizeTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblRestoreFinishedSize.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoreFinishedSize.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblRestoreFinishedSpeedTitle.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoreFinishedSpeedTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblRestoreFinishedSpeed.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoreFinishedSpeed.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblRestoreFinishedFailedTitle.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoreFinishedFailedTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            lblRestoreFinishedFailed.BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            lblRestoreFinishedFailed.ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            pnlFinishHeader.BackColor = ThemeLoader.GetColor(ColorIds.PanelHeaderBackColor);
            lblRestoreFinishedPanelTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PanelHeaderFontColor);

            pnlFinishAccent.BackColor = ThemeLoader.GetColor(ColorIds.PanelHeaderLineColor);

            btnShowLog.BackColor = ThemeLoader.GetColor(ColorIds.ControlButtonMainColor);
            btnShowLog.ForeColor = ThemeLoader.GetColor(ColorIds.ControlButtonFontColor);
            btnShowLog.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.ControlButtonMouseOverColor);
            btnShowLog.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.ControlButtonMouseDownColor);

            // Here the outer panel takes the block color and the container takes the bar color,
            // matching the outer/inner split of the progress page's bar.
            panelFinishProgBar.BackColor = ThemeLoader.GetColor(ColorIds.ControlCompositeProgressBlockColor);
            panalFinishProgBarContainer.BackColor = ThemeLoader.GetColor(ColorIds.ControlCompositeProgressBarColor);

            lblFinishProgressPercent.ForeColor = ThemeLoader.GetColor(ColorIds.ControlCompositeProgressFontColor);

            pnlFinishFooter.BackColor = ThemeLoader.GetColor(ColorIds.FooterBackColor);

            btnFinish.ForeColor = ThemeLoader.GetColor(ColorIds.FooterFontColor);
            btnFinish.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.FooterMouseOverColor);
            btnFinish.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.FooterBackColor);
        }

        #endregion

        /// <summary>
        /// Key handler for the sign-in controls: Enter starts sign-in only while the auth page is
        /// current, and any other key or page is ignored.
        /// </summary>
        private void Method_KeyDown(object sender, KeyEventArgs e)
        {
            if (_CurrentPage == Pages.PageAuth)
                if (e.KeyCode == Keys.Enter)
                    AuthenticateUser();
        }
        #region Authenticate Plugins

        //SetAuthWorkingState
        //SetAuthIdleState
        //Authentication
        //btnFacebook_Click
        //btnGoogleSignin_Click

        private void SetAuthWorkingState()
        {
            SwitchToAuthenticationWorkingState();
        }

        /// <summary>
        /// Wrapper that restores the idle sign-in page; used when a social-login dialog is
        /// cancelled.
        /// </summary>
        private void SetAuthIdleState()
        {
            SwitchToAuthenticationIdleState();
        }

        /// <summary>
        /// Checks the typed credentials in order: empty login, empty password, then password
        /// length. The first failing check shows a localized message box, puts focus on the field
        /// at fault and returns, so nothing is sent and the page stays idle.
        /// </summary>
        private void AuthenticateUser()
        {

            string login = txtUserName.Text;
            if (String.IsNullOrEmpty(login))
            {
                // The empty-login message uses the invalid-email resource, since the login field
                // is the email field.
                GHelper.GMessageBox(GHelper.GetResourceString("ERR_INVALID_EMAIL", true), GHelper.GetResourceString("APP_TITLE", true),
                    MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                txtUserName.Focus();
                return;
            }

            string password = txtPassword.Text;
            if (String.IsNullOrEmpty(password))
            {
                GHelper.GMessageBox(GHelper.GetResourceString("ERR_INVALID_PASSWORD", true), GHelper.GetResourceString("APP_TITLE", true),
                    MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                txtPassword.Focus();
                return;
            }

            // Accepts only passwords of 6 to 31 characters inclusive. For example, a 5-character
            // or a 32-character password gets the extended invalid-password message, while 6 or 31
            // characters pass.
            if (password.Length > 31 || password.Length < 6)
            {
                GHelper.GMessageBox(GHelper.GetResourceString("ERR_INVALID_PASSWORD_EX", true), GHelper.GetResourceString("APP_TITLE", true),
                    MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
                txtPassword.Focus();
                return;
            }

            // _UserInfo is created on first use and reused after that; Clear wipes what an earlier
            // attempt left before the new values are set.
            if (_UserInfo == null)
                _UserInfo = new GetFilesAndFolders.UserInfo();

            _UserInfo.Clear();
            _UserInfo.UserName = login;
            _UserInfo.Password = password;
            // Marks this attempt as typed credentials; the social-login handlers do not set this
            // flag.
            _UserInfo.IsManualLogin = true;

            // The controls are locked before GetServerURL is called, so a second Enter or click
            // cannot start another attempt while this one is in progress.
            SetAuthWorkingState();
            GetServerURL();
        }

        /// <summary>
        /// Facebook sign-in. Shows the login dialog modally. Any result other than Cancel
        /// continues, and the dialog's user ID is written into _UserInfo only when its exit code is
        /// Success. A non-success code leaves _UserInfo as it was, yet the working state and
        /// GetServerURL still follow. Cancel returns the page to idle.
        /// </summary>
        private void btnFacebook_Click(object sender, EventArgs e)
        {
            if (_UserInfo == null)
                _UserInfo = new GetFilesAndFolders.UserInfo();

            FacebookLogin loginUI = new FacebookLogin();
            if (loginUI.ShowDialog() != DialogResult.Cancel)
            {
                if (loginUI.ExitCode == DalvoniaErrorCodes.Success)
                {
                    _UserInfo.Clear();
                    _UserInfo.UserName = loginUI.UserID;
                    // The social user ID goes into both the user name and the password fields of
                    // _UserInfo.
                    _UserInfo.Password = loginUI.UserID;
                }
                SetAuthWorkingState();
                GetServerURL();
            }
            else
            {
                SetAuthIdleState();
            }
        }

        /// <summary>
        /// Google sign-in; same flow as the Facebook handler, but uses the Google dialog:
        /// non-cancel results continue, and the ID is stored only on Success.
        /// </summary>
        private void btnGoogleSignin_Click(object sender, EventArgs e)
        {
            if (_UserInfo == null)
                _UserInfo = new GetFilesAndFolders.UserInfo();

            GoogleLogin loginUI = new GoogleLogin();
            if (loginUI.ShowDialog() != DialogResult.Cancel)
            {
                if (loginUI.ExitCode == DalvoniaErrorCodes.Success)
                {
                    _UserInfo.Clear();
                    _UserInfo.UserName = loginUI.UserID;
                    _UserInfo.Password = loginUI.UserID;
                }
                SetAuthWorkingState();
                GetServerURL();

            }
            else
            {
                SetAuthIdleState();
            }
        }

        /// <summary>
        /// Puts the sign-in page into its busy state. When called off the UI thread, it re-enters
        /// itself through Invoke with a delegate cached in _delSwichAuthWork; Invoke waits until
        /// the UI thread has run the update. Any exception is logged and swallowed, so a failure
        /// here never reaches the sign-in flow.
        /// </summary>
        private void SwitchToAuthenticationWorkingState()
        {
            try
            {
                if (InvokeRequired)
                {
                    if (_delSwichAuthWork == null)
                        _delSwichAuthWork = new SwitchToAuthenticationWorkingStateDelegate(SwitchToAuthenticationWorkingState);
                    Invoke(_delSwichAuthWork, null);
                }
                else
                {
                    // Shows the mini loader and disables every input and button, including both
                    // social buttons, so no other sign-in path can start while this one runs.
                    ImgSignInLoaderRestore.Visible = true;
                    txtUserName.Enabled = false;
                    txtPassword.Enabled = false;
                    btnLogin.Enabled = false;
                    btnAuthBack.Enabled = false;
                    btnFacebook.Enabled = false;
                    btnGoogleSignin.Enabled = false;

                    // The Login button takes the focus color and a default cursor to show it is
                    // inactive, and the loader's background matches it.
                    btnLogin.BackColor = ThemeLoader.GetColor(ColorIds.ControlButtonFocusColor);
                    btnLogin.Cursor = Cursors.Default;

                    ImgSignInLoaderRestore.BackColor = ThemeLoader.GetColor(ColorIds.ControlButtonFocusColor);
                    btnAuthBack.Image = (Image)GHelper.GetResourceImage("IMG_BACK_DISABLED", this);

                    // AuthIdle tracks which of the two states the page is in; this switch sets it
                    // to false and the idle switch sets it back to true.
                    AuthIdle = false;
                }

            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Reverses the busy state, marshalling through the cached _delSwichAuthIdle delegate when
        /// off the UI thread. Exceptions are logged and swallowed as in the working switch.
        /// </summary>
        private void SwitchToAuthenticationIdleState()
        {
            try
            {
                if (InvokeRequired)
                {
                    if (_delSwichAuthIdle == null)
                        _delSwichAuthIdle = new SwitchToAuthenticationIdleStateDelegate(SwitchToAuthenticationIdleState);
                    Invoke(_delSwichAuthIdle, null);
                }
                else
                {

                    txtUserName.Enabled = true;
                    txtPassword.Enabled = true;
                    btnAuthBack.Enabled = true;
                    btnLogin.Enabled = true;
                    btnFacebook.Enabled = true;
                    btnGoogleSignin.Enabled = true;
                    ImgSignInLoaderRestore.Visible = false;

                    // Restores the normal button color and hand cursor that the working state
                    // replaced.
                    btnLogin.BackColor = ThemeLoader.GetColor(ColorIds.ControlButtonMainColor);
                    btnLogin.Cursor = Cursors.Hand;

                    // The Back button gets the cancel image here, not the back image set in
                    // InitializeAuthPanel; its Tag is left unchanged, so a click still behaves as
                    // Back.
                    btnAuthBack.Image = (Image)GHelper.GetResourceImage("CANCEL_UI_BUTTON", this);

                    AuthIdle = true;
                }
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException(ex.Message, ex);
            }
        }

        private void lnkForgetPasswordRestore_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens the forgotten-password link through LinkBuilder using a fixed link id and an
            // empty extra argument.
            LinkBuilder.GetInstance().GoLinkId(297, "");
        }

        /// <summary>
        /// BeginInvoke posts the error handler to the UI thread and returns at once, so the thread
        /// that raised the event does not wait for the handler.
        /// </summary>
        private void browserManager_eventServerURLError(DalvoniaSharedLib.DalvoniaErrorCodes code)
        {
            LisMachinesErrorDelegate _del = ListMachinesErrorHandler;
            this.BeginInvoke(_del, code);
        }

        /// <summary>
        /// Same posting pattern for the SQL lookup's error event, routed to the SQL machine-list
        /// error handler.
        /// </summary>
        private void sqlbrowserManager_eventSQLServerURLError(DalvoniaSharedLib.DalvoniaErrorCodes code)
        {
            SQLListMachinesErrorDelegate _del = SQLListMachinesErrorHandler;
            this.BeginInvoke(_del, code);
        }

        /// <summary>
        /// An empty or null URL is not stored; it is turned into a LookupFailed error through the
        /// same posted error path. Otherwise the URL is saved on _UserInfo before GetMachines is
        /// called, so the listing step uses this server.
        /// </summary>
        private void browserManager_eventServerURLComplete(String serverURL)
        {
            if (String.IsNullOrEmpty(serverURL))
            {
                browserManager_eventServerURLError(DalvoniaErrorCodes.LookupFailed);
                return;
            }
            _UserInfo.Server = serverURL;
            GetMachines();
        }

        /// <summary>
        /// SQL counterpart of the completion handler: empty URLs become LookupFailed, and a valid
        /// URL is stored before GetSQLMachines runs.
        /// </summary>
        private void sqlbrowserManager_eventSQLServerURLComplete(String serverURL)
        {
            if (String.IsNullOrEmpty(serverURL))
            {
                sqlbrowserManager_eventSQLServerURLError(DalvoniaErrorCodes.LookupFailed);
                return;
            }
            _UserInfo.Server = serverURL;
            GetSQLMachines();
        }

        /// <summary>
        /// Clicking Login does the same as pressing Enter on the auth page.
        /// </summary>
        private void btnLogin_Click(object sender, EventArgs e)
        {
            AuthenticateUser();
        }

        /// <summary>
        /// Sets the auth page's localized texts, images and layout, then applies its colors last so
        /// the theme is laid over the finished controls.
        /// </summary>
        private void InitializeAuthPanel()
        {
            lblRestoreTitleAuth.Text = GHelper.GetResourceString("RESTORE_TITLE", true);
            lblSignIn.Text = GHelper.GetResourceString("IDS_SIGNIN_TO_DALVONIA", true);
            lblUserName.Text = GHelper.GetResourceString("EMAIL", true) + ":";
            lblPassword.Text = GHelper.GetResourceString("PASSWORD", true) + ":";
            btnLogin.Text = GHelper.GetResourceString("SIGN_IN", true);
            lnkForgetPasswordRestore.Text = GHelper.GetResourceString("FORGETPASS_DALVONIA", true);

            btnAuthBack.Visible = true;
            RestoreTip.SetToolTip(btnAuthBack, GHelper.GetResourceString("BTN_BACK", true));
            // Tag 0 marks the button as Back; btnAuthBack_Click reads this Tag and closes the form
            // for any other value.
            btnAuthBack.Tag = (int)0;
            btnAuthBack.Image = (Image)GHelper.GetResourceImage("IMG_BACK", this);
            btnAuthBack.Text = GHelper.GetResourceString("BTN_BACK", true);

            // The leading spaces keep the button text clear of the icon set just below.
            btnFacebook.Text = "  " + GHelper.GetResourceString("IDS_FACEBOOK", true);
            btnGoogleSignin.Text = "  " + GHelper.GetResourceString("IDS_GPLUS", true);
            lblSocialMediaRestore.Text = GHelper.GetResourceString("IDS_SIGNIN_SOCIAL_INFO", true);

            btnFacebook.Image = (Image)GHelper.GetResourceImage("FB", this);
            btnGoogleSignin.Image = (Image)GHelper.GetResourceImage("GPLUS", this);

            ImgSignInLoaderRestore.Image = (Image)GHelper.GetResourceImage("SIGNIN_MINI_LOADER", this);

            // The social panel is shown only when settings allow social login, and it is then
            // placed directly under the auth controls, aligned to their left edge.
            if (Settings.GetInstance().AllowSocialLogin())
            {
                pnlSocialMediaRestore.Visible = true;
                pnlSocialMediaRestore.Top = panelAuthControls.Bottom;
                pnlSocialMediaRestore.Left = panelAuthControls.Left;
            }
            else
                pnlSocialMediaRestore.Visible = false;

            // Centers the sign-in label with integer division: a 400-pixel panel and a 120-pixel
            // label give Left = 200 - 60 = 140.
            lblSignIn.Left = panelAuth.Width / 2 - lblSignIn.Width / 2;

            LoadAuthenticationColors();
        }

        /// <summary>
        /// Reads the Tag that InitializeAuthPanel set; the cast needs a boxed int there. Tag 0 goes
        /// back to the restore-type page when database backup is enabled, or to the browse page
        /// when it is not, and any other value closes the form.
        /// </summary>
        private void btnAuthBack_Click(object sender, EventArgs e)
        {
            if ((int)btnAuthBack.Tag == 0)
            {
                if (Settings.GetInstance()._OnlineSettings.IsDBBackupEnabled())
                {
                    GotoPage(Pages.PageResType);
                }
                else
                {
                    GotoPage(Pages.PageBrowse);
                }
            }
            else
            {
                Close();
            }
        }

        #endregion
    }
}
