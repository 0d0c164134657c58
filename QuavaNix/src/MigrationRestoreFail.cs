/*
 * Shows a modal dialog after a restore in which some files failed, offering to view the log, retry
 * the restore or continue. The constructor builds the controls, replaces fonts, texts and colors,
 * and sizes the window around the panel, as the migration dialog does. Here, though, positions are
 * fixed and no labels are restacked. Retry and Continue record the choice in Code and close the
 * form, while Show Log raises eventShowLog asynchronously and leaves the dialog open. A theme
 * subscription keeps the colors current until Dispose removes it.
 */
namespace QuavaNix
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Dalvonia;

    /// <summary>
    /// Reports that some files failed to restore. The caller reads Code after the dialog closes,
    /// not DialogResult, because these buttons set no DialogResult.
    /// </summary>
    public class MigrationRestoreFail : Form
    {
        private IContainer components = null;
        private Panel pnlMigrateInfo;
        private Button btnRetry;
        private Button btnContinue;
        private Label lblInfo;
        private Panel pnlHeader;
        private Label lblTitle;
        private Button btnShowLog;
        /// <summary>
        /// The icon is set as BackgroundImage with Center layout, so it is drawn at its own size.
        /// SizeMode Zoom governs only the Image property and does not scale it.
        /// </summary>
        private PictureBox ImgWarning;

        /// <summary>
        /// Raised by the Show Log button. It must have exactly one handler: BeginInvoke throws with
        /// none attached (null) or with several.
        /// </summary>
        public event ShowRestoreLogDelegate eventShowLog;

        /// <summary>
        /// Success means the user continues. Retry means the restore should run again.
        /// </summary>
        public ExitCode Code { get; set; }

        /// <summary>
        /// lblInfo is not restacked. It stays at 82,87 and wraps at 460 px, and the three buttons
        /// keep their fixed row at y 144 whatever the text length.
        /// </summary>
        public MigrationRestoreFail()
        {
            // This must run first, because every later step reads the control fields it creates.
            this.InitializeComponent();
            this.InitFormFonts();
            this.InitFormStrings();
            this.InitFormDimension();
            this.LoadColors();
            // Closing with the title bar leaves Success, so dismissing the dialog counts the same
            // as Continue.
            this.Code = ExitCode.Success;
            // The third argument is 0 in a light theme and 1 otherwise.
            FormBorderHelper.ApplyTheme(this, Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.CaptionBackground), Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.CaptionText), Policy.IsLightTheme() ? 0 : 1);
            StartPosition = FormStartPosition.CenterParent;
            // Each instance adds its own handler, which Dispose removes again.
            Dalvonia.Theme.ThemeLoader.ThemeChanged += new EventHandler(OnThemeChanged);
        }

        /// <summary>
        /// Re-applies caption and body colors so an open dialog follows a theme switch.
        /// </summary>
        private void OnThemeChanged(object sender, EventArgs e)
        {
            FormBorderHelper.ApplyTheme(this, Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.CaptionBackground), Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.CaptionText), Policy.IsLightTheme() ? 0 : 1);
            LoadColors();
        }

        private void LoadColors()
        {
            // This dialog uses the caption colors for its body, unlike the header, which uses the
            // control colors.
            this.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.CaptionBackground);
            this.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.CaptionText);
            this.pnlMigrateInfo.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.CaptionBackground);
            this.pnlMigrateInfo.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.CaptionText);
            this.lblInfo.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.CaptionBackground);
            this.lblInfo.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.CaptionText);
            this.pnlHeader.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ControlBackground);
            // lblTitle is transparent from the designer, so only its text color is set and the
            // header color shows through.
            this.lblTitle.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.TabText);
            // Hover and pressed colors follow the theme too, replacing the designer's fixed blues
            // on all three flat buttons.
            this.btnShowLog.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonBackground);
            this.btnShowLog.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonText);
            this.btnShowLog.FlatAppearance.MouseOverBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonOverBackground);
            this.btnShowLog.FlatAppearance.MouseDownBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonPressedBackground);
            this.btnRetry.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonBackground);
            this.btnRetry.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonText);
            this.btnRetry.FlatAppearance.MouseOverBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonOverBackground);
            this.btnRetry.FlatAppearance.MouseDownBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonPressedBackground);
            this.btnContinue.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonBackground);
            this.btnContinue.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonText);
            this.btnContinue.FlatAppearance.MouseOverBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonOverBackground);
            this.btnContinue.FlatAppearance.MouseDownBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonPressedBackground);
        }

        /// <summary>
        /// Loads each visible text from the resources, replacing the designer's English text. None
        /// is formatted, so any braces in them show literally.
        /// </summary>
        private void InitFormStrings()
        {
            this.Text = GHelper.GetResourceString("APP_TITLE", true);
            this.Icon = (Icon)GHelper.GetResourceImage("CLOUD_MAIN", this);
            this.lblTitle.Text = GHelper.GetResourceString("RESTORE_FINISHED", true);
            this.lblInfo.Text = GHelper.GetResourceString("IDS_MIG_RESTORE_FAIL", true);
            this.btnContinue.Text = GHelper.GetResourceString("IDS_CONTINUE", true);
            this.btnRetry.Text = GHelper.GetResourceString("IDS_RETRY_RESTORE", true);
            this.btnShowLog.Text = GHelper.GetResourceString("VIEW_LOG", true);
            // Replaces the warning image loaded from the form's own resources with the
            // application's themed resource.
            this.ImgWarning.BackgroundImage = (Image)GHelper.GetResourceImage("WARNING", this);
        }

        private void InitFormFonts()
        {
            // lblInfo is not given the application font and keeps the designer's Arial 10.
            string fontName = GHelper.GetFont();
            // A panel's font reaches only children without an explicit font of their own. The
            // designer gave each button one, hence the separate assignments.
            this.pnlMigrateInfo.Font = new Font(fontName, 10f, FontStyle.Regular, GraphicsUnit.Point);
            this.lblTitle.Font = new Font(fontName, 16f, FontStyle.Regular, GraphicsUnit.Point);
            this.btnRetry.Font = new Font(fontName, 10f, FontStyle.Regular, GraphicsUnit.Point);
            this.btnContinue.Font = new Font(fontName, 10f, FontStyle.Regular, GraphicsUnit.Point);
            this.btnShowLog.Font = new Font(fontName, 10f, FontStyle.Regular, GraphicsUnit.Point);
        }

        /// <summary>
        /// Same sizing as the migration dialog: the client area ends up equal to the 500x192 panel
        /// once the border width and height are added back.
        /// </summary>
        private void InitFormDimension()
        {
            // Example: if Size 500x192 leaves a client area of 484x153, the border is 16x39 and
            // the window grows to 516x231, which gives a 500x192 client area.
            base.Size = this.pnlMigrateInfo.Size;
            int borderHeight = base.Height - base.ClientRectangle.Height;
            int borderWidth = base.Width - base.ClientRectangle.Width;
            base.Width += borderWidth;
            base.Height += borderHeight;
            this.pnlMigrateInfo.Location = new Point(0, 0);
        }

        /// <summary>
        /// Code is left unchanged and the dialog stays open, so the user can view the log before
        /// choosing Retry or Continue. Each click starts another asynchronous call.
        /// </summary>
        private void btnShowLog_Click(object sender, EventArgs e)
        {
            // BeginInvoke runs the handler on a thread-pool thread, so the dialog is not blocked
            // while the log opens. The handler therefore must not touch UI controls directly.
            this.eventShowLog.BeginInvoke(null, null);
        }

        private void btnRetry_Click(object sender, EventArgs e)
        {
            // Closing ends ShowDialog, and the caller then sees Retry.
            this.Code = ExitCode.Retry;
            // On a modal form, Close sets DialogResult to Cancel, the same as Continue and the
            // title bar do, so only Code tells the three exits apart.
            base.Close();
        }

        private void btnContinue_Click(object sender, EventArgs e)
        {
            // Written explicitly so the result does not depend on whatever value Code held before.
            this.Code = ExitCode.Success;
            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            // Removing with a new delegate works because delegates with the same target and method
            // compare equal. Without this, the loader would keep this form reachable and recolor
            // disposed controls.
            Dalvonia.Theme.ThemeLoader.ThemeChanged -= new EventHandler(OnThemeChanged);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls with designer values and wires the three Click handlers, which is
        /// the only link between the buttons and their methods. The constructor later overwrites
        /// the texts, colors, ClientSize and every font except lblInfo's.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(MigrationRestoreFail));
            this.pnlMigrateInfo = new Panel();
            this.ImgWarning = new PictureBox();
            this.btnShowLog = new Button();
            this.btnRetry = new Button();
            this.btnContinue = new Button();
            this.lblInfo = new Label();
            this.pnlHeader = new Panel();
            this.lblTitle = new Label();
            this.pnlMigrateInfo.SuspendLayout();
            ((ISupportInitialize) this.ImgWarning).BeginInit();
            this.pnlHeader.SuspendLayout();
            base.SuspendLayout();
            this.pnlMigrateInfo.Controls.Add(this.ImgWarning);
            this.pnlMigrateInfo.Controls.Add(this.btnShowLog);
            this.pnlMigrateInfo.Controls.Add(this.btnRetry);
            this.pnlMigrateInfo.Controls.Add(this.btnContinue);
            this.pnlMigrateInfo.Controls.Add(this.lblInfo);
            this.pnlMigrateInfo.Controls.Add(this.pnlHeader);
            this.pnlMigrateInfo.Font = new Font("Arial", 14f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.pnlMigrateInfo.ForeColor = Color.FromArgb(0x33, 0x33, 0x33);
            this.pnlMigrateInfo.Location = new Point(0, 0);
            this.pnlMigrateInfo.Name = "pnlMigrateInfo";
            this.pnlMigrateInfo.Size = new Size(500, 0xc0);
            this.pnlMigrateInfo.TabIndex = 6;
            this.ImgWarning.BackColor = Color.Transparent;
            this.ImgWarning.BackgroundImageLayout = ImageLayout.Center;
            this.ImgWarning.Location = new Point(12, 0x40);
            this.ImgWarning.Name = "ImgWarning";
            this.ImgWarning.Size = new Size(60, 60);
            this.ImgWarning.SizeMode = PictureBoxSizeMode.Zoom;
            this.ImgWarning.TabIndex = 7;
            this.ImgWarning.TabStop = false;
            this.btnShowLog.BackColor = Color.FromArgb(0, 0x72, 0xc6);
            this.btnShowLog.Cursor = Cursors.Hand;
            this.btnShowLog.FlatAppearance.BorderSize = 0;
            this.btnShowLog.FlatAppearance.MouseDownBackColor = Color.FromArgb(0, 0x72, 0xc6);
            this.btnShowLog.FlatAppearance.MouseOverBackColor = Color.FromArgb(0x2b, 0x90, 0xdb);
            this.btnShowLog.FlatStyle = FlatStyle.Flat;
            this.btnShowLog.Font = new Font("Arial", 10f);
            this.btnShowLog.ForeColor = Color.White;
            this.btnShowLog.Location = new Point(12, 0x90);
            this.btnShowLog.Name = "btnShowLog";
            this.btnShowLog.Size = new Size(150, 30);
            this.btnShowLog.TabIndex = 7;
            this.btnShowLog.Text = "Show Log";
            this.btnShowLog.UseVisualStyleBackColor = false;
            this.btnShowLog.Click += new EventHandler(this.btnShowLog_Click);
            this.btnRetry.BackColor = Color.FromArgb(0, 0x72, 0xc6);
            this.btnRetry.Cursor = Cursors.Hand;
            this.btnRetry.FlatAppearance.BorderSize = 0;
            this.btnRetry.FlatAppearance.MouseDownBackColor = Color.FromArgb(0, 0x72, 0xc6);
            this.btnRetry.FlatAppearance.MouseOverBackColor = Color.FromArgb(0x2b, 0x90, 0xdb);
            this.btnRetry.FlatStyle = FlatStyle.Flat;
            this.btnRetry.Font = new Font("Arial", 10f);
            this.btnRetry.ForeColor = Color.White;
            this.btnRetry.Location = new Point(0xaf, 0x90);
            this.btnRetry.Name = "btnRetry";
            this.btnRetry.Size = new Size(150, 30);
            this.btnRetry.TabIndex = 3;
            this.btnRetry.Text = "Retry Restore";
            this.btnRetry.UseVisualStyleBackColor = false;
            this.btnRetry.Click += new EventHandler(this.btnRetry_Click);
            this.btnContinue.BackColor = Color.FromArgb(0, 0x72, 0xc6);
            this.btnContinue.Cursor = Cursors.Hand;
            this.btnContinue.FlatAppearance.BorderSize = 0;
            this.btnContinue.FlatAppearance.MouseDownBackColor = Color.FromArgb(0, 0x72, 0xc6);
            this.btnContinue.FlatAppearance.MouseOverBackColor = Color.FromArgb(0x2b, 0x90, 0xdb);
            this.btnContinue.FlatStyle = FlatStyle.Flat;
            this.btnContinue.Font = new Font("Arial", 10f);
            this.btnContinue.ForeColor = Color.White;
            this.btnContinue.Location = new Point(0x152, 0x90);
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = new Size(150, 30);
            this.btnContinue.TabIndex = 6;
            this.btnContinue.Text = "Continue";
            this.btnContinue.UseVisualStyleBackColor = false;
            this.btnContinue.Click += new EventHandler(this.btnContinue_Click);
            this.lblInfo.AutoSize = true;
            this.lblInfo.Font = new Font("Arial", 10f);
            this.lblInfo.ForeColor = Color.FromArgb(0x33, 0x33, 0x33);
            this.lblInfo.Location = new Point(0x52, 0x57);
            this.lblInfo.MaximumSize = new Size(0x1cc, 0);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new Size(0x11a, 0x10);
            this.lblInfo.TabIndex = 4;
            this.lblInfo.Text = "Some files failed to restore, do you wish to?";
            this.pnlHeader.BackColor = Color.FromArgb(0x33, 0x33, 0x33);
            this.pnlHeader.Controls.Add(this.lblTitle);
            this.pnlHeader.ForeColor = Color.White;
            this.pnlHeader.Location = new Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new Size(500, 0x36);
            this.pnlHeader.TabIndex = 0;
            this.lblTitle.AutoSize = true;
            this.lblTitle.BackColor = Color.Transparent;
            this.lblTitle.Font = new Font("Arial", 16f);
            this.lblTitle.Location = new Point(0x15, 12);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(200, 0x19);
            this.lblTitle.TabIndex = 9;
            this.lblTitle.Text = "Restore Completed";
            base.AutoScaleDimensions = new SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.White;
            base.ClientSize = new Size(0x24d, 0x148);
            base.Controls.Add(this.pnlMigrateInfo);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "MigrationRestoreFail";
            base.ShowInTaskbar = false;
            this.Text = "Dalvonia";
            base.TopMost = true;
            this.pnlMigrateInfo.ResumeLayout(false);
            this.pnlMigrateInfo.PerformLayout();
            ((ISupportInitialize) this.ImgWarning).EndInit();
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// The value 0 is Success, which is also the default of the Code property.
        /// </summary>
        public enum ExitCode
        {
            Success,
            Retry
        }

        /// <summary>
        /// It takes no arguments and returns nothing, so the handler must supply everything the log
        /// view needs from its own state.
        /// </summary>
        public delegate void ShowRestoreLogDelegate();
    }
}
