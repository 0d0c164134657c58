/*
 * Shows an account-expired notice with three buttons. The constructor builds the designer
 * controls, swaps in the app font and theme colors, reads the admin flag, fills the texts and
 * Renew visibility from that flag and the edition mode, then sizes the window around the panel.
 * Renew and Contact Support hand a link id to LinkBuilder, and Later closes the form. Theme
 * changes re-run the border and color setup through a handler that the designer part's Dispose
 * removes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dalvonia;
using GMessageBox;
using Dalvonia.Theme;
namespace QuavaNix.Restore
{
    public partial class AccountExpiredMessage : Form
    {
        /// <summary>
        /// Starts true but is always overwritten in the constructor before InitForm reads it.
        /// </summary>
        bool bIsAdmin=true;
        public AccountExpiredMessage()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it replaces the Arial fonts set on
            // controls created there.
            InitFormFonts();
            LoadColors();
            Icon = (System.Drawing.Icon)GHelper.GetResourceImage("CLOUD_MAIN", this);
            ShowInTaskbar = true;
            Text = GHelper.GetResourceString("APP_TITLE", true);

            // Has to be set before InitForm, which chooses the message and Renew visibility from
            // it.
            bIsAdmin = Dalvonia.Settings.GetInstance()._OnlineSettings.IsAdmin;

            InitForm();
            FitPanelToView();
            // ThemeChanged is reached through the type, so it is static and would keep this form
            // referenced; Dispose unsubscribes for that reason.
            ThemeLoader.ThemeChanged += OnThemeChanged;
        }
        private void OnThemeChanged(object sender, EventArgs e)
        {
            // Same call as in Load, passing 0 for a light theme and 1 otherwise, so the title bar
            // follows the new theme.
            FormBorderHelper.ApplyTheme(this, ThemeLoader.GetColor(ColorIds.FormBackground2), ThemeLoader.GetColor(ColorIds.TextColor), Policy.IsLightTheme() ? 0 : 1);
            LoadColors();
        }
        /// <summary>
        /// Makes the client area exactly the panel's size. For example, with a 500x160 panel and
        /// window chrome of 16 by 39 pixels, the form is first 500x160 and then grows to 516x199.
        /// </summary>
        private void FitPanelToView()
        {
            pnlExpiredGeneral.AutoSize = false;
            pnlExpiredGeneral.Left = ClientRectangle.Left;
            pnlExpiredGeneral.Top = ClientRectangle.Top;
            pnlExpiredGeneral.Visible = true;

            // The border style is set before measuring because the chrome deltas depend on it.
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;

            Size = pnlExpiredGeneral.Size;

            int deltaFormHeight = Height - ClientRectangle.Height;
            int deltaFormWidth = Width - ClientRectangle.Width;
            Width += deltaFormWidth;
            Height += deltaFormHeight;
        }
        private void InitForm()
        {
            // The (string) cast throws if the setting is not a string. A null string converts to
            // 0, and non-numeric text throws.
            int nEditionMode = Convert.ToInt32((string)Dalvonia.Settings.GetInstance().GetValue("AppConfig:EditionMode", Dalvonia.Settings.SettingsType.APP_SETTINGS));

            if (bIsAdmin)
            {
                lblExpiredInfo.Text = GHelper.GetResourceString("ERR_ONLINE_ACCOUNT_EXPIRED", true);
                
                // Only 0 and 1 are handled, so any other mode leaves Renew visible with its
                // designer text.
                if (nEditionMode == 0)
                {
                    btnRenew.Text = GHelper.GetResourceString("IDS_RENEW_NOW", true);
                    btnRenew.Visible = true;
                }
                else if (nEditionMode == 1)
                {
                    btnRenew.Visible = false;
                }
            }
            else
            {
                // Non-admins never see Renew, whatever the edition mode.
                lblExpiredInfo.Text = GHelper.GetResourceString("IDS_ERR_ACCOUNT_EXPIRED_SUB", true);
                btnRenew.Visible = false;
            }

            btnContactSupport.Text = GHelper.GetResourceString("IDS_LINK_CONTACT_SUPPORT", true);
            btnExpiredLater.Text = GHelper.GetResourceString("ID_LATER", true);
            imgExpiredGenWarning.BackgroundImage = (System.Drawing.Image)GHelper.GetResourceImage("WARNING", this);
        }
        /// <summary>
        /// Reads every color from ThemeLoader on each call, so re-running it after a theme change
        /// applies the new palette over the designer's fixed colors.
        /// </summary>
        private void LoadColors()
        {
            BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.FormBackground2);
            ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.TextColor);

            pnlExpiredGeneral.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.FormBackground2);
            pnlExpiredGeneral.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.TextColor);

            lblExpiredInfo.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.FormBackground2);
            lblExpiredInfo.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.TextColor);

            btnRenew.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.GeneralButtonsBackground);
            btnRenew.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.GeneralButtonsTextColor);
            btnRenew.FlatAppearance.MouseOverBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.GeneralButtonsBackground_MouseOver);
            btnRenew.FlatAppearance.MouseDownBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.GeneralButtonsBackground_Pressed);

            btnContactSupport.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.GeneralButtonsBackground);
            btnContactSupport.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.GeneralButtonsTextColor);
            btnContactSupport.FlatAppearance.MouseOverBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.GeneralButtonsBackground_MouseOver);
            btnContactSupport.FlatAppearance.MouseDownBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.GeneralButtonsBackground_Pressed);

            btnExpiredLater.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.GeneralButtonsBackground);
            btnExpiredLater.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.GeneralButtonsTextColor);
            btnExpiredLater.FlatAppearance.MouseOverBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.GeneralButtonsBackground_MouseOver);
            btnExpiredLater.FlatAppearance.MouseDownBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.GeneralButtonsBackground_Pressed);
        }
        private void InitFormFonts()
        {
            string strFont = GHelper.GetFont();

            btnRenew.Font = new Font(strFont, 10F, FontStyle.Regular, GraphicsUnit.Point);
            btnContactSupport.Font = new Font(strFont, 10F, FontStyle.Regular, GraphicsUnit.Point);
            btnExpiredLater.Font = new Font(strFont, 10F, FontStyle.Regular, GraphicsUnit.Point);
            lblExpiredInfo.Font = new Font(strFont, 10F, FontStyle.Regular, GraphicsUnit.Point);
        }
        private void btnRenew_Click(object sender, EventArgs e)
        {
            // Passes link id 301 with an empty second argument, and the form stays open.
            LinkBuilder.GetInstance().GoLinkId(301, "");
        }
        private void btnContactSupport_Click(object sender, EventArgs e)
        {
            LinkBuilder.GetInstance().GoLinkId(298, "");            
        }
        private void btnExpiredLater_Click(object sender, EventArgs e)
        {
            // The FormClosing handler is empty, so nothing cancels this close.
            Close();
        }
        private void AccountExpiredMessage_Load(object sender, EventArgs e)
        {
            FormBorderHelper.ApplyTheme(this, ThemeLoader.GetColor(ColorIds.FormBackground2), ThemeLoader.GetColor(ColorIds.TextColor), Policy.IsLightTheme() ? 0 : 1);
        }        
        private void AccountExpiredMessage_Shown(object sender, EventArgs e)
        {
            // Runs in Shown, when the window handle exists and the form is visible, to bring it to
            // the front.
            Win32.SetForegroundWindow(this.Handle);
        }
        private void AccountExpiredMessage_FormClosing(object sender, FormClosingEventArgs e)
        {
        }
    }
}
