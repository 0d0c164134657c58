/*
 * A modal dialog that takes a folder path and, optionally, a username and password for a network
 * share, checks that the folder can be reached, and only then accepts the values. The constructor
 * fills the controls and the stored fields from the caller's values, sets fonts, captions and
 * theme colours, and subscribes to theme changes until Dispose unsubscribes. Done reads the
 * controls on the UI thread and hands the values to a worker thread. That thread validates the
 * connection, tests the folder, copies the values into the fields on success and closes the form,
 * marshalling every UI step through Invoke. FormClosing refuses a user close while the check runs
 * and drops the share connection for the stored path.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Dalvonia;
using Dalvonia.HybridBackup;
using Dalvonia.Theme;

namespace QuavaNix
{
    public partial class HybridLocationSelector : Form
    {
        #region Fields
        /// <summary>
        /// These fields start empty and hold the last accepted values, which the properties expose.
        /// </summary>
        private string hybridLocationPath = string.Empty;
        private string hybridCredentialsUsername = string.Empty;
        private string hybridCredentialsPassword = string.Empty;
        /// <summary>
        /// Besides feeding the property, this flag decides whether FormClosing disconnects the
        /// stored path, so it must stay in step with hybridLocationPath.
        /// </summary>
        private bool hybridCredentialsEnabled;

        /// <summary>
        /// Assigned only inside CloseForm, each time it marshals itself to the UI thread; it is
        /// null until then.
        /// </summary>
        private SetCloseFormDelegate _delCloseFormWork;
        /// <summary>
        /// Set in the constructor and replaced with an equal delegate whenever ShowProcessing is
        /// called off the UI thread.
        /// </summary>
        private SetShowProcessingWorkDelegate _delShowProcessingWork;
        private SetHideProcessingWorkDelegate _delHideProcessingWork;
        private Button btnDone;
        /// <summary>
        /// Shows the RESTORE_LOADER image that InitForm loads; it sits inside panel13, which sits
        /// inside pnlProcessingLoader.
        /// </summary>
        private PictureBox ImgLoader;
        /// <summary>
        /// Its Visible flag doubles as the "check running" marker: ShowProcessing sets it,
        /// HideProcessing clears it, and FormClosing reads it.
        /// </summary>
        private Panel pnlProcessingLoader;
        /// <summary>
        /// White inner panel framing the loader image; LoadColors gives it the form's theme
        /// colours.
        /// </summary>
        private Panel panel13;
        private IContainer components;
        private Panel pnlFooter;
        private Panel pnlHeader;
        private Label lblTitle;
        private TextBox txtHybridPasswordProtectionPassword;
        private TextBox txtHybridPasswordProtectionUsername;
        private Label lblHybridPasswordProtectionPassword;
        private Label lblHybridPasswordProtectionUsername;
        private CheckBox ckbEnableHybridPasswordProtection;
        private Button btnHybridLocationBrowse;
        private TextBox txtHybridLocationPath;
        private Button btnCancel;
        private FolderBrowserDialog folderBrowserDialog1;
        private Label lblHybridLocationPath;
        #endregion Fields 

        #region Properties

        /// <summary>
        /// Still holds the constructor value if the dialog was cancelled or validation failed.
        /// </summary>
        public string HybridLocationPath
        {
            get { return this.hybridLocationPath; }
        }

        /// <summary>
        /// Changes together with the other three values only when the folder test in btnDone_Click
        /// succeeds.
        /// </summary>
        public string HybridCredentialsUsername
        {
            get { return this.hybridCredentialsUsername; }
        }

        public string HybridCredentialsPassword
        {
            get { return this.hybridCredentialsPassword; }
        }

        /// <summary>
        /// Taken from the checkbox at the moment Done was clicked, not from its state when the
        /// dialog closes.
        /// </summary>
        public bool HybridCredentialsEnabled
        {
            get { return this.hybridCredentialsEnabled; }
        }


        #endregion Properties 

        #region Constructors

        /// <summary>
        /// InitializeComponent must run first, because the following steps set fonts, text and
        /// colours on the designer-created controls.
        /// </summary>
        public HybridLocationSelector(string hybridLocationPath, bool hybridCredentialsEnabled, string hybridCredentialsUsername, string hybridCredentialsPassword)
        {
            this.InitializeComponent();

            this.InitFonts();
            this.InitForm();
            // LoadColors comes after InitForm and InitFonts; all three touch only appearance, so
            // the default values can be set after them.
            this.LoadColors();

            // Setting Checked to true fires CheckedChanged and enables the credential boxes. They
            // start disabled from the designer, so with false they stay disabled.
            this.InitDefaultValues(hybridLocationPath, hybridCredentialsEnabled, hybridCredentialsUsername, hybridCredentialsPassword);

            // These first values are overwritten whenever ShowProcessing or HideProcessing
            // marshals itself from another thread, so nothing relies on these exact instances.
            _delHideProcessingWork = new SetHideProcessingWorkDelegate(HideProcessing);
            _delShowProcessingWork = new SetShowProcessingWorkDelegate(ShowProcessing);

            // Same border theme call as OnThemeChanged; keep the two in step.
            FormBorderHelper.ApplyTheme(this, ThemeLoader.GetColor(ColorIds.FormGradientLeft), ThemeLoader.GetColor(ColorIds.FormGradientRight), (Policy.IsLightTheme() ? 0 : 1));
            // Theme changes after construction are picked up through OnThemeChanged.
            ThemeLoader.ThemeChanged += OnThemeChanged;
        }

        /// <summary>
        /// Re-applies the border theme and all control colours when the app theme changes.
        /// </summary>
        private void OnThemeChanged(object sender, EventArgs e)
        {
            FormBorderHelper.ApplyTheme(this, ThemeLoader.GetColor(ColorIds.FormGradientLeft), ThemeLoader.GetColor(ColorIds.FormGradientRight), (Policy.IsLightTheme() ? 0 : 1));
            // Fonts and captions are not reloaded; a theme change affects only the border and
            // colours.
            LoadColors();
        }

        #endregion Constructors 

        #region Methods

        // Private Methods

        private void InitDefaultValues(string hybridLocationPath, bool hybridCredentialsEnabled, string hybridCredentialsUsername, string hybridCredentialsPassword)
        {
            // Each chained assignment sets the field and the control to the same value, so the
            // text boxes and the properties agree until the user edits.
            this.txtHybridPasswordProtectionUsername.Text = this.hybridCredentialsUsername = hybridCredentialsUsername;
            this.txtHybridPasswordProtectionPassword.Text = this.hybridCredentialsPassword = hybridCredentialsPassword;
            this.txtHybridLocationPath.Text = this.hybridLocationPath = hybridLocationPath;
            // CheckedChanged fires only when the value differs from the current state; the
            // designer leaves the box unchecked, so passing false raises no event.
            this.ckbEnableHybridPasswordProtection.Checked = this.hybridCredentialsEnabled = hybridCredentialsEnabled;
        }

        /// <summary>
        /// Theme colours overwrite the colours set in the designer. This runs at construction and
        /// on every theme change.
        /// </summary>
        private void LoadColors()
        {
            // The form and the labels share the FormGradientLeft background, and the text boxes
            // share CaptionBarBackground.
            BackColor = ThemeLoader.GetColor(ColorIds.FormGradientLeft);
            ForeColor = ThemeLoader.GetColor(ColorIds.WindowTextAccent);

            panel13.BackColor = ThemeLoader.GetColor(ColorIds.FormGradientLeft);
            panel13.ForeColor = ThemeLoader.GetColor(ColorIds.WindowTextAccent);
            lblHybridLocationPath.BackColor = ThemeLoader.GetColor(ColorIds.FormGradientLeft);
            lblHybridLocationPath.ForeColor = ThemeLoader.GetColor(ColorIds.WindowTextAccent);

            txtHybridLocationPath.BackColor = ThemeLoader.GetColor(ColorIds.CaptionBarBackground);
            txtHybridLocationPath.ForeColor = ThemeLoader.GetColor(ColorIds.CaptionBarTextAccent);
            ckbEnableHybridPasswordProtection.BackColor = ThemeLoader.GetColor(ColorIds.WindowBackgroundD1);
            ckbEnableHybridPasswordProtection.ForeColor = ThemeLoader.GetColor(ColorIds.WindowTextD1);
            // The checkbox style is reset here on each theme pass as well.
            ckbEnableHybridPasswordProtection.FlatStyle = FlatStyle.Standard;

            lblHybridPasswordProtectionUsername.BackColor = ThemeLoader.GetColor(ColorIds.FormGradientLeft);
            lblHybridPasswordProtectionUsername.ForeColor = ThemeLoader.GetColor(ColorIds.WindowTextAccent);
            txtHybridPasswordProtectionUsername.BackColor = ThemeLoader.GetColor(ColorIds.CaptionBarBackground);
            txtHybridPasswordProtectionUsername.ForeColor = ThemeLoader.GetColor(ColorIds.CaptionBarTextAccent);

            lblHybridPasswordProtectionPassword.BackColor = ThemeLoader.GetColor(ColorIds.FormGradientLeft);
            lblHybridPasswordProtectionPassword.ForeColor = ThemeLoader.GetColor(ColorIds.WindowTextAccent);
            txtHybridPasswordProtectionPassword.BackColor = ThemeLoader.GetColor(ColorIds.CaptionBarBackground);
            txtHybridPasswordProtectionPassword.ForeColor = ThemeLoader.GetColor(ColorIds.CaptionBarTextAccent);

            // The header background takes the ButtonTextNormal colour, and the title text takes
            // ContentText.
            pnlHeader.BackColor = ThemeLoader.GetColor(ColorIds.ButtonTextNormal);
            lblTitle.ForeColor = ThemeLoader.GetColor(ColorIds.ContentText);
            pnlFooter.BackColor = ThemeLoader.GetColor(ColorIds.WindowBackgroundD2);
        }

        /// <summary>
        /// Fills captions and images from resources and hides the loader until ShowProcessing shows
        /// it.
        /// </summary>
        private void InitForm()
        {
            Text = GHelper.GetResourceString("APP_TITLE", true);

            lblTitle.Text = GHelper.GetResourceString("IDS_HYBRID_TITLE", true);
            lblHybridPasswordProtectionPassword.Text = GHelper.GetResourceString("LBLPASSWORD", true);
            lblHybridPasswordProtectionUsername.Text = GHelper.GetResourceString("LBLUSERNAME", true);

            // The resource images are cast to Image and shown on the left of the flat footer
            // buttons.
            btnDone.Image = (Image)GHelper.GetResourceImage("IMG_DONE_SMALL", this);
            btnCancel.Image = (Image)GHelper.GetResourceImage("IMG_BACK_SMALL", this);

            btnHybridLocationBrowse.Text = GHelper.GetResourceString("RESTORE_BTN_BROWSE", true);

            // The loader panel overlaps the credential fields, so it has to start hidden or it
            // would cover them.
            pnlProcessingLoader.Visible = false;

            lblHybridLocationPath.Text = GHelper.GetResourceString("IDS_HYBRID_LOCATION", true);
            ckbEnableHybridPasswordProtection.Text = GHelper.GetResourceString("IDS_ENABLE_PASSWORD_PROTECTION", true);

            // Set last; the picture box zooms the image into its 64 by 64 area.
            ImgLoader.Image = (Image)GHelper.GetResourceImage("RESTORE_LOADER", this);
        }

        /// <summary>
        /// Replaces the designer's Arial with the app font: size 16 for the title, 10 for the other
        /// controls.
        /// </summary>
        private void InitFonts()
        {
            // One family name is looked up once and reused for every control below.
            string font = GHelper.GetFont();

            // The last argument is the GDI character set, 0 here, as in every font built in this
            // method.
            lblTitle.Font = new Font(font, 16, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));

            txtHybridLocationPath.Font = new Font(font, 10, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            txtHybridPasswordProtectionPassword.Font = new Font(font, 10, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            txtHybridPasswordProtectionUsername.Font = new Font(font, 10, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));

            lblHybridPasswordProtectionPassword.Font = new Font(font, 10, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            lblHybridPasswordProtectionUsername.Font = new Font(font, 10, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            lblHybridLocationPath.Font = new Font(font, 10, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));

            ckbEnableHybridPasswordProtection.Font = new Font(font, 10, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
        }

        /// <summary>
        /// Opens a folder picker and, on OK, writes the chosen folder back into the path text box;
        /// nothing is stored in the fields until Done succeeds.
        /// </summary>
        private void btnBrowse_Click(object sender, System.EventArgs e)
        {
            // A new picker is made on each click and disposed at the end of this handler.
            Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog folderDialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog();
            folderDialog.IsFolderPicker = true;
            folderDialog.Title = GHelper.GetResourceString("IDS_RESTORE_APP_TITLE", true);
            // An empty box leaves the folder dialog at its default start folder.
            if (!String.IsNullOrEmpty(this.txtHybridLocationPath.Text))
            {
                folderDialog.InitialDirectory = this.txtHybridLocationPath.Text;
            }
            var folderResult = folderDialog.ShowDialog();
            // The chosen folder is accepted only on OK and when the converted path is not empty.
            // The same chain runs again to build the stored text.
            if (folderResult == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok &&
                !String.IsNullOrEmpty(DalvoniaSharedLib.PathHelper.TrimLongPathSymbol(DalvoniaSharedLib.PathHelper.GetWindowsLongPathName(folderDialog.FileName))))
            {
                // The folder name passes through GetWindowsLongPathName, TrimLongPathSymbol and
                // then AddBS before it lands in the text box.
                this.txtHybridLocationPath.Text = DalvoniaSharedLib.PathHelper.AddBS(DalvoniaSharedLib.PathHelper.TrimLongPathSymbol(DalvoniaSharedLib.PathHelper.GetWindowsLongPathName(folderDialog.FileName)));
            }
            folderDialog.Dispose();
        }

        /// <summary>
        /// Closing here keeps the constructor values in the fields; FormClosing still runs and may
        /// disconnect that original path.
        /// </summary>
        private void btnCancel_Click(Object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Runs on the worker thread started by btnDone_Click and returns whatever the connection
        /// check returns; a false result makes the caller hide the loader and stop.
        /// </summary>
        private bool IsConnectionSuccessfullyCreated(string path, string password, string username)
        {
            // The message argument is a resource key. withCancel chooses OK/Cancel over OK alone.
            // The delegate returns true only when the user presses OK. The check thread calls it,
            // so the message is shown on the UI thread.
            Func<string,bool,bool> promptDelegate = (msg, withCancel) =>
            {
                // Invoke blocks the worker thread until the message box is closed, then the
                // returned DialogResult is compared with OK.
                return ((DialogResult)Invoke(new Func<DialogResult>(() => GHelper.GMessageBox(
                    GHelper.GetResourceString(msg, true), GHelper.GetResourceString("APP_TITLE", true),
                    (withCancel ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK),
                    MessageBoxIcon.None, MessageBoxDefaultButton.Button1))) == DialogResult.OK);
            };

            // Arguments are passed as path, password, then username.
            return HybridNetworkLocationsAccess.INSTANCE.ValidateConnectionToRemoteNetworkLocation(
                path,
                password,
                username,
                promptDelegate
                );
        }

        /// <summary>
        /// Called from the worker thread after a successful check, so normally it takes the Invoke
        /// branch first.
        /// </summary>
        private void CloseForm()
        {
            // Calls from another thread re-enter this method on the UI thread through Invoke. Only
            // the UI thread closes the form.
            if (this.InvokeRequired)
            {
                // The delegate points back at this method, so the second call runs with
                // InvokeRequired false and reaches Close.
                _delCloseFormWork = new SetCloseFormDelegate(this.CloseForm);
                Invoke(_delCloseFormWork);
            }
            else
            {
                Close();
            }
        }

        /// <summary>
        /// Marks the check as running: the loader shows and Browse, Done and Cancel are disabled
        /// until HideProcessing runs.
        /// </summary>
        private void ShowProcessing()
        {
            // Same pattern as CloseForm: work off the UI thread is marshalled back before any
            // control is touched.
            if (this.InvokeRequired)
            {
                _delShowProcessingWork = new SetShowProcessingWorkDelegate(this.ShowProcessing);
                Invoke(_delShowProcessingWork);
            }
            else
            {
                // The loader overlaps the credential boxes, so it is brought above them before it
                // is made visible.
                pnlProcessingLoader.BringToFront();
                pnlProcessingLoader.Visible = true;

                this.btnHybridLocationBrowse.Enabled = false;
                this.btnDone.Enabled = false;
                this.btnCancel.Enabled = false;
            }
        }

        /// <summary>
        /// Undoes ShowProcessing: hides the loader and re-enables the three buttons it disabled.
        /// </summary>
        private void HideProcessing()
        {
            // Same marshalling pattern as ShowProcessing; the worker thread calls it on every exit
            // path.
            if (this.InvokeRequired)
            {
                _delHideProcessingWork = new SetHideProcessingWorkDelegate(this.HideProcessing);
                Invoke(_delHideProcessingWork);
            }
            else
            {
                // Sent behind the other controls so the hidden panel cannot sit above the text
                // boxes.
                pnlProcessingLoader.SendToBack();
                pnlProcessingLoader.Visible = false;

                this.btnHybridLocationBrowse.Enabled = true;
                this.btnDone.Enabled = true;
                this.btnCancel.Enabled = true;
            }
        }

        /// <summary>
        /// Runs for every close: Cancel, the title bar, or CloseForm after a successful check.
        /// </summary>
        private void HybridLocationSelector_FormClosing(object sender, FormClosingEventArgs e)
        {
            // While the check runs (the loader shows and Cancel is disabled) the title bar close
            // is refused too, as the check thread still uses the form.
            if (e.CloseReason == CloseReason.UserClosing && this.pnlProcessingLoader.Visible)
            {
                // Only UserClosing is refused; a close from CloseForm reports a different reason,
                // and the loader is already hidden by then anyway.
                e.Cancel = true;
                return;
            }
            // Uses the stored fields, not the text boxes. On Cancel this is the path given to the
            // constructor; after Done it is the accepted path. It runs on every close, including
            // after a successful Done.
            if (this.hybridCredentialsEnabled)
            {
                // The second argument is passed as false on every disconnect in this form.
                HybridNetworkLocationsAccess.INSTANCE.DisconnectFromRemoteNetworkLocation(this.hybridLocationPath, false);
            }
        }

        /// <summary>
        /// Starts the check; the form's result fields change only if the worker thread finds the
        /// folder.
        /// </summary>
        private void btnDone_Click(object sender, System.EventArgs e)
        {
            this.ShowProcessing();

            // The check runs on a separate thread so the loader panel stays on screen while it
            // works. ShowProcessing has already disabled Browse, Done and Cancel, so a second
            // click cannot start another check. Every early return must call HideProcessing, or
            // the buttons stay disabled. The thread touches no control: it works on the values read
            // here and shows its messages through Invoke.
            bool credentialsEnabled = this.ckbEnableHybridPasswordProtection.Checked;
            // The text is used as typed; the path is not normalised here the way Browse normalises
            // it.
            string path = this.txtHybridLocationPath.Text;
            string username = this.txtHybridPasswordProtectionUsername.Text;
            string password = this.txtHybridPasswordProtectionPassword.Text;
            // The thread is not marked as a background thread, so it runs to the end even if the
            // form's owner moves on.
            Thread testThread = new Thread(() =>
            {
                // The connection is validated only when protection is checked, and before the
                // folder is tested, so a share that needs credentials is connected first. On
                // failure the form stays open.
                if ( credentialsEnabled && !IsConnectionSuccessfullyCreated(path, password, username) )
                {
                    this.HideProcessing();
                    return;
                }

                // The folder test uses ZetaLongPaths, so long paths are handled here too.
                if ( !ZetaLongPaths.ZlpIOHelper.DirectoryExists(path) )
                {
                    // The share connected above for this path is dropped again.
                    if ( credentialsEnabled )
                    {
                        HybridNetworkLocationsAccess.INSTANCE.DisconnectFromRemoteNetworkLocation(path, false);
                    }
                    // The error message is shown on the UI thread, and the worker waits until it
                    // is closed before it re-enables the buttons.
                    Invoke(new Func<DialogResult>(() => GHelper.GMessageBox(
                    GHelper.GetResourceString("RESTORE_CANT_ACCESS_DIRECTORY", true), GHelper.GetResourceString("APP_TITLE", true),
                    MessageBoxButtons.OK, MessageBoxIcon.None,
                    MessageBoxDefaultButton.Button1)));
                    this.HideProcessing();
                    return;
                }

                // The existence test runs a second time; if it now returns false, the fields keep
                // their old values but the form still closes.
                if ( ZetaLongPaths.ZlpIOHelper.DirectoryExists(path) )
                {
                    // Only here do the accepted values reach the fields read by the properties. A
                    // failed check or Cancel leaves the values given to the constructor.
                    this.hybridLocationPath = path;
                    // The checkbox state read at click time is stored, so FormClosing will
                    // disconnect this path when it was checked.
                    this.hybridCredentialsEnabled = credentialsEnabled;
                    this.hybridCredentialsUsername = username;
                    this.hybridCredentialsPassword = password;
                }

                // The loader goes first, as FormClosing refuses to close while it shows. Goes
                // through CloseForm because this runs off the UI thread.
                this.HideProcessing();
                // Close then raises FormClosing, which sees the loader hidden and lets the close
                // go ahead.
                this.CloseForm();
            });
            // Start returns at once, so the click handler finishes while the check is still
            // running.
            testThread.Start();
        }

        /// <summary>
        /// The credential boxes are editable only while protection is checked.
        /// </summary>
        private void ckbEnablePWProtection_CheckedChanged(object sender, EventArgs e)
        {
            // The text in the boxes is kept when they are disabled; Done still reads it, but only
            // uses it for a connection when the box is checked.
            this.txtHybridPasswordProtectionPassword.Enabled = this.ckbEnableHybridPasswordProtection.Checked;
            this.txtHybridPasswordProtectionUsername.Enabled = this.ckbEnableHybridPasswordProtection.Checked;
        }

        #endregion Methods 

        #region Nested Classes

        /// <summary>
        /// Parameterless delegates used with Invoke to marshal calls back to the UI thread.
        /// </summary>
        private delegate void SetCloseFormDelegate();
        /// <summary>
        /// Invoked through the _delHideProcessingWork field in HideProcessing.
        /// </summary>
        private delegate void SetHideProcessingWorkDelegate();
        /// <summary>
        /// Invoked through the _delShowProcessingWork field in ShowProcessing.
        /// </summary>
        private delegate void SetShowProcessingWorkDelegate();

        #endregion Nested Classes 
        /// <summary>
        /// Releases the designer components and detaches the theme handler.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ( disposing && (components != null) )
            {
                components.Dispose();
            }
            // Runs whether or not disposing is true, so later theme changes never call LoadColors
            // on a disposed form.
            ThemeLoader.ThemeChanged -= OnThemeChanged;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HybridLocationSelector));
            this.pnlFooter = new System.Windows.Forms.Panel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnDone = new System.Windows.Forms.Button();
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.txtHybridPasswordProtectionPassword = new System.Windows.Forms.TextBox();
            this.txtHybridPasswordProtectionUsername = new System.Windows.Forms.TextBox();
            this.lblHybridPasswordProtectionPassword = new System.Windows.Forms.Label();
            this.lblHybridPasswordProtectionUsername = new System.Windows.Forms.Label();
            this.ckbEnableHybridPasswordProtection = new System.Windows.Forms.CheckBox();
            this.btnHybridLocationBrowse = new System.Windows.Forms.Button();
            this.txtHybridLocationPath = new System.Windows.Forms.TextBox();
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.pnlProcessingLoader = new System.Windows.Forms.Panel();
            this.panel13 = new System.Windows.Forms.Panel();
            this.ImgLoader = new System.Windows.Forms.PictureBox();
            this.lblHybridLocationPath = new System.Windows.Forms.Label();
            this.pnlFooter.SuspendLayout();
            this.pnlHeader.SuspendLayout();
            this.pnlProcessingLoader.SuspendLayout();
            this.panel13.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ImgLoader)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlFooter
            // 
            this.pnlFooter.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(38)))), ((int)(((byte)(38)))));
            this.pnlFooter.Controls.Add(this.btnCancel);
            this.pnlFooter.Controls.Add(this.btnDone);
            this.pnlFooter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlFooter.Location = new System.Drawing.Point(0, 222);
            this.pnlFooter.Name = "pnlFooter";
            this.pnlFooter.Size = new System.Drawing.Size(618, 40);
            this.pnlFooter.TabIndex = 33;
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.Color.Transparent;
            this.btnCancel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnCancel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnCancel.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnCancel.FlatAppearance.BorderSize = 0;
            this.btnCancel.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnCancel.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(56)))), ((int)(((byte)(56)))), ((int)(((byte)(56)))));
            this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancel.ForeColor = System.Drawing.Color.White;
            this.btnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancel.Location = new System.Drawing.Point(0, 0);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(45, 40);
            this.btnCancel.TabIndex = 80;
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnDone
            // 
            this.btnDone.BackColor = System.Drawing.Color.Transparent;
            this.btnDone.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.btnDone.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnDone.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnDone.FlatAppearance.BorderSize = 0;
            this.btnDone.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnDone.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(56)))), ((int)(((byte)(56)))), ((int)(((byte)(56)))));
            this.btnDone.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnDone.ForeColor = System.Drawing.Color.White;
            this.btnDone.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnDone.Location = new System.Drawing.Point(573, 0);
            this.btnDone.Name = "btnDone";
            this.btnDone.Size = new System.Drawing.Size(45, 40);
            this.btnDone.TabIndex = 79;
            this.btnDone.UseVisualStyleBackColor = false;
            this.btnDone.Click += new System.EventHandler(this.btnDone_Click);
            // 
            // pnlHeader
            // 
            this.pnlHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.pnlHeader.Controls.Add(this.lblTitle);
            this.pnlHeader.ForeColor = System.Drawing.Color.White;
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(618, 35);
            this.pnlHeader.TabIndex = 38;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.Font = new System.Drawing.Font("Arial", 16F);
            this.lblTitle.Location = new System.Drawing.Point(20, 2);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(88, 25);
            this.lblTitle.TabIndex = 9;
            this.lblTitle.Text = "Hybrid+";
            // 
            // txtHybridPasswordProtectionPassword
            // 
            this.txtHybridPasswordProtectionPassword.Enabled = false;
            this.txtHybridPasswordProtectionPassword.Location = new System.Drawing.Point(238, 167);
            this.txtHybridPasswordProtectionPassword.Name = "txtHybridPasswordProtectionPassword";
            this.txtHybridPasswordProtectionPassword.PasswordChar = '*';
            this.txtHybridPasswordProtectionPassword.Size = new System.Drawing.Size(156, 20);
            this.txtHybridPasswordProtectionPassword.TabIndex = 147;
            // 
            // txtHybridPasswordProtectionUsername
            // 
            this.txtHybridPasswordProtectionUsername.Enabled = false;
            this.txtHybridPasswordProtectionUsername.Location = new System.Drawing.Point(238, 135);
            this.txtHybridPasswordProtectionUsername.Name = "txtHybridPasswordProtectionUsername";
            this.txtHybridPasswordProtectionUsername.Size = new System.Drawing.Size(156, 20);
            this.txtHybridPasswordProtectionUsername.TabIndex = 146;
            // 
            // lblHybridPasswordProtectionPassword
            // 
            this.lblHybridPasswordProtectionPassword.AutoSize = true;
            this.lblHybridPasswordProtectionPassword.Location = new System.Drawing.Point(159, 170);
            this.lblHybridPasswordProtectionPassword.Name = "lblHybridPasswordProtectionPassword";
            this.lblHybridPasswordProtectionPassword.Size = new System.Drawing.Size(57, 13);
            this.lblHybridPasswordProtectionPassword.TabIndex = 143;
            this.lblHybridPasswordProtectionPassword.Text = "Password:";
            // 
            // lblHybridPasswordProtectionUsername
            // 
            this.lblHybridPasswordProtectionUsername.AutoSize = true;
            this.lblHybridPasswordProtectionUsername.Location = new System.Drawing.Point(159, 137);
            this.lblHybridPasswordProtectionUsername.Name = "lblHybridPasswordProtectionUsername";
            this.lblHybridPasswordProtectionUsername.Size = new System.Drawing.Size(59, 13);
            this.lblHybridPasswordProtectionUsername.TabIndex = 144;
            this.lblHybridPasswordProtectionUsername.Text = "Username:";
            // 
            // ckbEnableHybridPasswordProtection
            // 
            this.ckbEnableHybridPasswordProtection.AutoSize = true;
            this.ckbEnableHybridPasswordProtection.Font = new System.Drawing.Font("Arial", 10F);
            this.ckbEnableHybridPasswordProtection.Location = new System.Drawing.Point(143, 104);
            this.ckbEnableHybridPasswordProtection.Name = "ckbEnableHybridPasswordProtection";
            this.ckbEnableHybridPasswordProtection.Size = new System.Drawing.Size(204, 20);
            this.ckbEnableHybridPasswordProtection.TabIndex = 142;
            this.ckbEnableHybridPasswordProtection.Text = "Enable Password Protection";
            this.ckbEnableHybridPasswordProtection.UseVisualStyleBackColor = true;
            this.ckbEnableHybridPasswordProtection.CheckedChanged += new System.EventHandler(this.ckbEnablePWProtection_CheckedChanged);
            // 
            // btnHybridLocationBrowse
            // 
            this.btnHybridLocationBrowse.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(114)))), ((int)(((byte)(198)))));
            this.btnHybridLocationBrowse.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnHybridLocationBrowse.FlatAppearance.BorderSize = 0;
            this.btnHybridLocationBrowse.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(144)))), ((int)(((byte)(219)))));
            this.btnHybridLocationBrowse.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(144)))), ((int)(((byte)(219)))));
            this.btnHybridLocationBrowse.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnHybridLocationBrowse.Font = new System.Drawing.Font("Arial", 10F);
            this.btnHybridLocationBrowse.ForeColor = System.Drawing.Color.White;
            this.btnHybridLocationBrowse.Location = new System.Drawing.Point(504, 65);
            this.btnHybridLocationBrowse.Name = "btnHybridLocationBrowse";
            this.btnHybridLocationBrowse.Size = new System.Drawing.Size(95, 25);
            this.btnHybridLocationBrowse.TabIndex = 141;
            this.btnHybridLocationBrowse.Text = "Browse";
            this.btnHybridLocationBrowse.UseVisualStyleBackColor = false;
            this.btnHybridLocationBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
            // 
            // txtHybridLocationPath
            // 
            this.txtHybridLocationPath.Font = new System.Drawing.Font("Arial", 10F);
            this.txtHybridLocationPath.Location = new System.Drawing.Point(175, 66);
            this.txtHybridLocationPath.Name = "txtHybridLocationPath";
            this.txtHybridLocationPath.Size = new System.Drawing.Size(318, 23);
            this.txtHybridLocationPath.TabIndex = 140;
            // 
            // pnlProcessingLoader
            // 
            this.pnlProcessingLoader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(217)))), ((int)(((byte)(75)))), ((int)(((byte)(31)))));
            this.pnlProcessingLoader.Controls.Add(this.panel13);
            this.pnlProcessingLoader.Font = new System.Drawing.Font("Arial", 10F);
            this.pnlProcessingLoader.Location = new System.Drawing.Point(247, 37);
            this.pnlProcessingLoader.Name = "pnlProcessingLoader";
            this.pnlProcessingLoader.Size = new System.Drawing.Size(150, 150);
            this.pnlProcessingLoader.TabIndex = 147;
            // 
            // panel13
            // 
            this.panel13.BackColor = System.Drawing.Color.White;
            this.panel13.CausesValidation = false;
            this.panel13.Controls.Add(this.ImgLoader);
            this.panel13.Font = new System.Drawing.Font("Arial", 10F);
            this.panel13.Location = new System.Drawing.Point(3, 3);
            this.panel13.Name = "panel13";
            this.panel13.Size = new System.Drawing.Size(144, 144);
            this.panel13.TabIndex = 0;
            // 
            // ImgLoader
            // 
            this.ImgLoader.BackColor = System.Drawing.Color.Transparent;
            this.ImgLoader.Location = new System.Drawing.Point(40, 40);
            this.ImgLoader.Margin = new System.Windows.Forms.Padding(2);
            this.ImgLoader.Name = "ImgLoader";
            this.ImgLoader.Size = new System.Drawing.Size(64, 64);
            this.ImgLoader.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.ImgLoader.TabIndex = 0;
            this.ImgLoader.TabStop = false;
            // 
            // lblHybridLocationPath
            // 
            this.lblHybridLocationPath.AutoSize = true;
            this.lblHybridLocationPath.Location = new System.Drawing.Point(11, 71);
            this.lblHybridLocationPath.Name = "lblHybridLocationPath";
            this.lblHybridLocationPath.Size = new System.Drawing.Size(66, 13);
            this.lblHybridLocationPath.TabIndex = 148;
            this.lblHybridLocationPath.Text = "Folder Path:";
            // 
            // HybridLocationSelector
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(618, 262);
            this.Controls.Add(this.lblHybridLocationPath);
            this.Controls.Add(this.pnlProcessingLoader);
            this.Controls.Add(this.txtHybridPasswordProtectionPassword);
            this.Controls.Add(this.txtHybridPasswordProtectionUsername);
            this.Controls.Add(this.lblHybridPasswordProtectionPassword);
            this.Controls.Add(this.lblHybridPasswordProtectionUsername);
            this.Controls.Add(this.ckbEnableHybridPasswordProtection);
            this.Controls.Add(this.btnHybridLocationBrowse);
            this.Controls.Add(this.txtHybridLocationPath);
            this.Controls.Add(this.pnlHeader);
            this.Controls.Add(this.pnlFooter);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HybridLocationSelector";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Dalvonia";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HybridLocationSelector_FormClosing);
            this.pnlFooter.ResumeLayout(false);
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            this.pnlProcessingLoader.ResumeLayout(false);
            this.panel13.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ImgLoader)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
