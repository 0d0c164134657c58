using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Dalvonia.Theme;
using DalvoniaSharedLib;

namespace Dalvonia.Forms.SocialLogin
{
    /// <summary>
    /// Modal sign-in through a social service: the user names the account (e-mail) and the
    /// service's SocialLogin action returns its UserID. Errors stay on the dialog; Cancel closes it.
    /// </summary>
    public class SocialLoginForm : Form
    {
        public DalvoniaErrorCodes ExitCode = DalvoniaErrorCodes.InvalidCredentials;
        public string UserID = string.Empty;

        private readonly string _sProvider;
        private readonly TextBox txtEmail = new TextBox();
        private readonly Label lblMessage = new Label();

        protected SocialLoginForm(string sProvider, string sTitleKey)
        {
            _sProvider = sProvider;
            Text = GHelper.GetResourceString(sTitleKey, true);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            ClientSize = new Size(380, 150);
            BackColor = ThemeLoader.GetColor(ColorIds.PanelBackColor);
            ForeColor = ThemeLoader.GetColor(ColorIds.PanelForeColor);

            Label lblEmail = new Label { Text = GHelper.GetResourceString("EMAIL", true) + ":", AutoSize = true, Location = new Point(20, 24) };
            txtEmail.SetBounds(110, 20, 250, 24);
            lblMessage.SetBounds(20, 56, 340, 36);
            Button btnSignIn = NewButton("SIGN_IN", 160);
            Button btnCancel = NewButton("CANCEL", 270);
            btnCancel.DialogResult = DialogResult.Cancel;
            btnSignIn.Click += btnSignIn_Click;
            AcceptButton = btnSignIn;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { lblEmail, txtEmail, lblMessage, btnSignIn, btnCancel });
        }

        private Button NewButton(string sTextKey, int nLeft)
        {
            Button button = new Button { Text = GHelper.GetResourceString(sTextKey, true), FlatStyle = FlatStyle.Flat, Bounds = new Rectangle(nLeft, 104, 90, 30) };
            button.BackColor = ThemeLoader.GetColor(ColorIds.ControlButtonMainColor);
            button.ForeColor = ThemeLoader.GetColor(ColorIds.ControlButtonFontColor);
            return button;
        }

        private void btnSignIn_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txtEmail.Text))
            {
                lblMessage.Text = GHelper.GetResourceString("ERR_INVALID_EMAIL", true);
                return;
            }
            XmlNode xMessage;
            ExitCode = MetaFunctionHandler.Call(null, out xMessage, "Action", "SocialLogin", "Provider", _sProvider, "AccountEmail", txtEmail.Text);
            if (ExitCode == DalvoniaErrorCodes.Success)
            {
                UserID = xMessage.SelectSingleNode("UserID").InnerText;
                DialogResult = DialogResult.OK;
            }
            else
                lblMessage.Text = GHelper.GetResourceString(ExitCode == DalvoniaErrorCodes.ERR_ONLINE_CONNECTION ? "RESTORE_ERR_FAILED_CONNECTION" : "ERR_ONLINE_AUTHENTICATION", true);
        }
    }
}
