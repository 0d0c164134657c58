/*
 * Shows a modal Yes/No confirmation before another computer's backup is migrated here, with the
 * machine name filled into the title and the first paragraph. The constructor runs a fixed
 * sequence. InitializeComponent creates the controls with designer defaults, and then fonts and
 * localized strings overwrite them. Next the lower two labels are restacked by their new heights,
 * the window is sized around the panel, and theme colors are applied. A theme subscription keeps
 * the colors current until Dispose removes it.
 */
namespace QuavaNix
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using Dalvonia;

    /// <summary>
    /// Modal confirmation shown before another computer's backup is moved here. The caller reads
    /// the choice from the DialogResult returned by ShowDialog: Yes or No.
    /// </summary>
    public class MigrationInfo : Form
    {
        private IContainer components = null;
        /// <summary>
        /// Parent of every other control. InitFormDimension sizes the window from this panel, so
        /// its 500x256 designer size becomes the dialog's client size, not the designer's
        /// ClientSize.
        /// </summary>
        private Panel pnlMigrateInfo;
        private Label lblInfoBottom;
        private Label lblWarningRed;
        private Button btnYes;
        private Button btnNo;
        private Label lblMigrateInfoFirst;
        private Panel pnlHeader;
        private Label lblTitle;

        /// <summary>
        /// MachineName is substituted as {0} into the title and the first paragraph.
        /// </summary>
        public MigrationInfo(string MachineName)
        {
            // This must run first, because every later step reads the control fields it creates,
            // which are null until then.
            this.InitializeComponent();
            this.InitFormFonts();
            this.InitFormStrings(MachineName);
            // With a DialogResult set, a click on either button closes a modal dialog and returns
            // that value, so no click handlers are needed.
            this.btnYes.DialogResult = DialogResult.Yes;
            this.btnNo.DialogResult = DialogResult.No;
            // The labels auto-size and wrap at 460 px, so the localized text can take several
            // lines. Each label is stacked 5 px below the one above it. This must run after the
            // fonts and strings are set, because those change each label's height.
            this.lblWarningRed.Top = this.lblMigrateInfoFirst.Bottom + 5;
            this.lblInfoBottom.Top = this.lblWarningRed.Bottom + 5;
            // This has to come after the labels are repositioned, since it sizes the window from
            // the panel.
            InitFormDimension();
            LoadColors();
            // The third argument is 0 in a light theme and 1 otherwise, and the caption colors are
            // read from the current theme.
            FormBorderHelper.ApplyTheme(this, Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.CaptionBackground), Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.CaptionText), Policy.IsLightTheme() ? 0 : 1);
            // Colors are applied again whenever the theme changes, so the dialog follows a switch
            // while it is open.
            Dalvonia.Theme.ThemeLoader.ThemeChanged += new EventHandler(OnThemeChanged);
            // CenterParent is used when the dialog is shown, placing it over the owner that
            // ShowDialog receives.
            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// Repeats the constructor's caption and body coloring, so a theme switch while the dialog
        /// is open looks the same as a fresh dialog.
        /// </summary>
        private void OnThemeChanged(object sender, EventArgs e)
        {
            FormBorderHelper.ApplyTheme(this, Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.CaptionBackground), Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.CaptionText), Policy.IsLightTheme() ? 0 : 1);
            LoadColors();
        }

        /// <summary>
        /// Each color is fetched from the theme on every call, so a call after a switch picks up
        /// new values. It overwrites the designer's fixed blue buttons and dark header.
        /// </summary>
        private void LoadColors()
        {
            this.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ControlBackground);
            this.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.TabText);
            this.pnlMigrateInfo.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ControlBackground);
            this.pnlMigrateInfo.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.TabText);
            this.lblMigrateInfoFirst.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ControlBackground);
            this.lblMigrateInfoFirst.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.TabText);
            this.lblWarningRed.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ControlBackground);
            // The warning stays red in every theme.
            this.lblWarningRed.ForeColor = Color.Red;
            this.lblInfoBottom.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ControlBackground);
            this.lblInfoBottom.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.TabText);
            this.pnlHeader.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ControlBackground);
            // lblTitle keeps the designer's transparent background, so only its text color is set
            // and the header panel's color shows through.
            this.lblTitle.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.TabText);
            this.btnYes.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonBackground);
            this.btnYes.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonText);
            // Hover and pressed colors follow the theme as well, replacing the flat buttons' fixed
            // designer blues.
            this.btnYes.FlatAppearance.MouseOverBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonOverBackground);
            this.btnYes.FlatAppearance.MouseDownBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonPressedBackground);
            this.btnNo.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonBackground);
            this.btnNo.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonText);
            this.btnNo.FlatAppearance.MouseOverBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonOverBackground);
            this.btnNo.FlatAppearance.MouseDownBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.ButtonPressedBackground);
        }

        /// <summary>
        /// Loads every visible text from the resources, replacing the designer's English
        /// placeholders, so text edited in InitializeComponent never appears.
        /// </summary>
        private void InitFormStrings(string MachineName)
        {
            this.Text = GHelper.GetResourceString("APP_TITLE", true);
            this.Icon = (Icon)GHelper.GetResourceImage("CLOUD_MAIN", this);
            // string.Format throws FormatException if the resource text has braces other than a
            // valid {0}.
            this.lblTitle.Text = string.Format(GHelper.GetResourceString("IDS_MIG_INFO_TITLE", true), MachineName);
            // If MachineName is null, string.Format inserts an empty string in its place.
            this.lblMigrateInfoFirst.Text = string.Format(GHelper.GetResourceString("IDS_MIG_INFO_UPPER", true), MachineName);
            // The warning and the closing paragraph go through no formatting, so any braces in
            // their resource text show literally.
            this.lblWarningRed.Text = GHelper.GetResourceString("IDS_MIG_INFO_WARNING", true);
            this.lblInfoBottom.Text = GHelper.GetResourceString("IDS_MIG_INFO_LOWER", true);
            this.btnNo.Text = GHelper.GetResourceString("NO", true);
            this.btnYes.Text = GHelper.GetResourceString("YES", true);
        }

        /// <summary>
        /// Every label gets its own font because the designer gave each one an explicit font, which
        /// stops it inheriting the panel's. Setting only the panel would leave the labels in Arial.
        /// </summary>
        private void InitFormFonts()
        {
            string fontName = GHelper.GetFont();
            // These replace the designer's Arial fonts with the application font at fixed point
            // sizes.
            this.pnlMigrateInfo.Font = new Font(fontName, 10f, FontStyle.Regular, GraphicsUnit.Point);
            this.lblTitle.Font = new Font(fontName, 16f, FontStyle.Regular, GraphicsUnit.Point);
            this.btnYes.Font = new Font(fontName, 10f, FontStyle.Regular, GraphicsUnit.Point);
            this.btnNo.Font = new Font(fontName, 10f, FontStyle.Regular, GraphicsUnit.Point);
            this.lblMigrateInfoFirst.Font = new Font(fontName, 10f, FontStyle.Regular, GraphicsUnit.Point);
            this.lblWarningRed.Font = new Font(fontName, 10f, FontStyle.Regular, GraphicsUnit.Point);
            this.lblInfoBottom.Font = new Font(fontName, 10f, FontStyle.Regular, GraphicsUnit.Point);
        }

        /// <summary>
        /// Makes the client area exactly the panel size. Example: the panel is 500x256. Setting
        /// Size to that might leave a client area of 484x217, a border of 16x39, so the window
        /// grows to 516x295. This replaces the designer's ClientSize.
        /// </summary>
        private void InitFormDimension()
        {
            base.Size = this.pnlMigrateInfo.Size;
            int borderHeight = base.Height - base.ClientRectangle.Height;
            int borderWidth = base.Width - base.ClientRectangle.Width;
            base.Width += borderWidth;
            base.Height += borderHeight;
            // The panel is pinned at the client origin so it covers the client area edge to edge.
            this.pnlMigrateInfo.Location = new Point(0, 0);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            // Removing with a new delegate works because delegates with the same target and method
            // compare equal. Without this, the loader's event would keep a reference to the form
            // and call LoadColors on disposed controls.
            Dalvonia.Theme.ThemeLoader.ThemeChanged -= new EventHandler(OnThemeChanged);
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the control tree with designer values. The constructor later overwrites the
        /// fonts, texts, colors and ClientSize, so changing those here has no visible effect.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlMigrateInfo = new Panel();
            this.lblInfoBottom = new Label();
            this.lblWarningRed = new Label();
            this.btnYes = new Button();
            this.btnNo = new Button();
            this.lblMigrateInfoFirst = new Label();
            this.pnlHeader = new Panel();
            this.lblTitle = new Label();
            this.pnlMigrateInfo.SuspendLayout();
            this.pnlHeader.SuspendLayout();
            base.SuspendLayout();
            this.pnlMigrateInfo.Controls.Add(this.lblInfoBottom);
            this.pnlMigrateInfo.Controls.Add(this.lblWarningRed);
            this.pnlMigrateInfo.Controls.Add(this.btnYes);
            this.pnlMigrateInfo.Controls.Add(this.btnNo);
            this.pnlMigrateInfo.Controls.Add(this.lblMigrateInfoFirst);
            this.pnlMigrateInfo.Controls.Add(this.pnlHeader);
            this.pnlMigrateInfo.Font = new Font("Arial", 14f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.pnlMigrateInfo.ForeColor = Color.FromArgb(0x33, 0x33, 0x33);
            this.pnlMigrateInfo.Location = new Point(0, 0);
            this.pnlMigrateInfo.Name = "pnlMigrateInfo";
            this.pnlMigrateInfo.Size = new Size(500, 0x100);
            this.pnlMigrateInfo.TabIndex = 5;
            this.lblInfoBottom.AutoSize = true;
            this.lblInfoBottom.Font = new Font("Arial", 10f);
            this.lblInfoBottom.ForeColor = Color.FromArgb(0x33, 0x33, 0x33);
            this.lblInfoBottom.Location = new Point(0x19, 0x8b);
            this.lblInfoBottom.MaximumSize = new Size(0x1cc, 0);
            this.lblInfoBottom.Name = "lblInfoBottom";
            this.lblInfoBottom.Size = new Size(0x1a3, 0x20);
            this.lblInfoBottom.TabIndex = 8;
            this.lblInfoBottom.Text = "If you only wish to restore from this computer, go back and select Restore a backup option. Continue?";
            this.lblWarningRed.AutoSize = true;
            this.lblWarningRed.Font = new Font("Arial", 10f);
            this.lblWarningRed.ForeColor = Color.Red;
            this.lblWarningRed.Location = new Point(0x19, 0x6a);
            this.lblWarningRed.MaximumSize = new Size(0x1cc, 0);
            this.lblWarningRed.Name = "lblWarningRed";
            this.lblWarningRed.Size = new Size(0x19f, 0x10);
            this.lblWarningRed.TabIndex = 7;
            this.lblWarningRed.Text = "Important: Proceeding will suspend the backup off that computer.";
            this.btnYes.BackColor = Color.FromArgb(0, 0x72, 0xc6);
            this.btnYes.Cursor = Cursors.Hand;
            this.btnYes.FlatAppearance.BorderSize = 0;
            this.btnYes.FlatAppearance.MouseDownBackColor = Color.FromArgb(0, 0x72, 0xc6);
            this.btnYes.FlatAppearance.MouseOverBackColor = Color.FromArgb(0x2b, 0x90, 0xdb);
            this.btnYes.FlatStyle = FlatStyle.Flat;
            this.btnYes.Font = new Font("Arial", 10f);
            this.btnYes.ForeColor = Color.White;
            this.btnYes.Location = new Point(90, 0xd0);
            this.btnYes.Name = "btnYes";
            this.btnYes.Size = new Size(130, 30);
            this.btnYes.TabIndex = 3;
            this.btnYes.Text = "Yes";
            this.btnYes.UseVisualStyleBackColor = false;
            this.btnNo.BackColor = Color.FromArgb(0, 0x72, 0xc6);
            this.btnNo.Cursor = Cursors.Hand;
            this.btnNo.FlatAppearance.BorderSize = 0;
            this.btnNo.FlatAppearance.MouseDownBackColor = Color.FromArgb(0, 0x72, 0xc6);
            this.btnNo.FlatAppearance.MouseOverBackColor = Color.FromArgb(0x2b, 0x90, 0xdb);
            this.btnNo.FlatStyle = FlatStyle.Flat;
            this.btnNo.Font = new Font("Arial", 10f);
            this.btnNo.ForeColor = Color.White;
            this.btnNo.Location = new Point(0x118, 0xd0);
            this.btnNo.Name = "btnNo";
            this.btnNo.Size = new Size(130, 30);
            this.btnNo.TabIndex = 6;
            this.btnNo.Text = "No";
            this.btnNo.UseVisualStyleBackColor = false;
            this.lblMigrateInfoFirst.AutoSize = true;
            this.lblMigrateInfoFirst.Font = new Font("Arial", 10f);
            this.lblMigrateInfoFirst.ForeColor = Color.FromArgb(0x33, 0x33, 0x33);
            this.lblMigrateInfoFirst.Location = new Point(0x19, 0x48);
            this.lblMigrateInfoFirst.MaximumSize = new Size(0x1cc, 0);
            this.lblMigrateInfoFirst.Name = "lblMigrateInfoFirst";
            this.lblMigrateInfoFirst.Size = new Size(0x1c9, 0x10);
            this.lblMigrateInfoFirst.TabIndex = 4;
            this.lblMigrateInfoFirst.Text = "You are about to migrate COMPUTERNAME's Backup to this computer. ";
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
            this.lblTitle.Location = new Point(0x15, 0x15);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new Size(0x119, 0x19);
            this.lblTitle.TabIndex = 9;
            this.lblTitle.Text = "Migrate ($$COMPUTER$$)";
            base.AutoScaleDimensions = new SizeF(96f, 96f);
            base.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.White;
            base.ClientSize = new Size(0x3f0, 0x27e);
            base.Controls.Add(this.pnlMigrateInfo);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "MigrationInfo";
            base.ShowInTaskbar = false;
            this.Text = "MigrationInfo";
            base.TopMost = true;
            this.pnlMigrateInfo.ResumeLayout(false);
            this.pnlMigrateInfo.PerformLayout();
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            base.ResumeLayout(false);
        }
    }
}
