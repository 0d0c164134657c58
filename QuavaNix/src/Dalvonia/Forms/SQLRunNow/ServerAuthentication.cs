using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Dalvonia.Forms.SQLRunNow
{
    /// <summary>
    /// Names the SQL Server instance a database restore goes to and how to sign in to it: Windows
    /// authentication, or an SQL Server login with its password.
    /// </summary>
    public class ServerAuthentication : Form
    {
        ComboBox cmbServerName = new ComboBox { Bounds = new Rectangle(20, 40, 380, 24) };
        RadioButton rbWindowsAuthentication = new RadioButton { Bounds = new Rectangle(20, 74, 380, 22), Checked = true };
        RadioButton rbSQLAuthentication = new RadioButton { Bounds = new Rectangle(20, 98, 380, 22) };
        TextBox txtUserName = new TextBox { Bounds = new Rectangle(160, 126, 240, 24), Enabled = false };
        TextBox txtPassword = new TextBox { Bounds = new Rectangle(160, 156, 240, 24), Enabled = false, UseSystemPasswordChar = true };

        public ServerAuthentication(string[] serverNames)
        {
            Text = GHelper.GetResourceString("IDS_SQL_SERVER_AUTH_TITLE", true);
            ClientSize = new Size(420, 240);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            BackColor = Theme.ThemeLoader.GetColor(Theme.ColorIds.PanelBackColor);
            ForeColor = Theme.ThemeLoader.GetColor(Theme.ColorIds.PanelForeColor);
            Button btnOk = new Button { Bounds = new Rectangle(200, 196, 95, 30), Text = GHelper.GetResourceString("ID_OK", true), DialogResult = DialogResult.OK };
            Button btnCancel = new Button { Bounds = new Rectangle(305, 196, 95, 30), Text = GHelper.GetResourceString("CANCEL", true), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { new Label { Bounds = new Rectangle(20, 16, 380, 20), Text = GHelper.GetResourceString("IDS_SQL_SERVER_INSTANCE", true) }, cmbServerName,
                rbWindowsAuthentication, rbSQLAuthentication, new Label { Bounds = new Rectangle(40, 129, 120, 20), Text = GHelper.GetResourceString("LBLUSERNAME", true) }, txtUserName,
                new Label { Bounds = new Rectangle(40, 159, 120, 20), Text = GHelper.GetResourceString("LBLPASSWORD", true) }, txtPassword, btnOk, btnCancel });
            rbWindowsAuthentication.Text = GHelper.GetResourceString("IDS_SQL_WINDOWS_AUTHENTICATION", true);
            rbSQLAuthentication.Text = GHelper.GetResourceString("IDS_SQL_SERVER_AUTHENTICATION", true);
            rbSQLAuthentication.CheckedChanged += (s, e) => txtUserName.Enabled = txtPassword.Enabled = rbSQLAuthentication.Checked;
            cmbServerName.Items.AddRange(serverNames);
            cmbServerName.Text = serverNames.FirstOrDefault() ?? "localhost";
            AcceptButton = btnOk;
            CancelButton = btnCancel;
        }

        public string ServerName
        {
            get { return cmbServerName.Text; }
        }

        /// <summary>
        /// The connection to the named instance with the chosen authentication.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder { DataSource = ServerName, IntegratedSecurity = rbWindowsAuthentication.Checked, ConnectTimeout = 15 };
                if (rbSQLAuthentication.Checked)
                {
                    builder.UserID = txtUserName.Text;
                    builder.Password = txtPassword.Text;
                }
                return builder.ConnectionString;
            }
        }
    }
}
