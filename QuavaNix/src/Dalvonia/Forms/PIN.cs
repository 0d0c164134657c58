/*
 * Shows a four-box PIN dialog that works in two modes, chosen by the constructor. In unlock mode
 * the four digits are joined, hashed with Settings.GetSHA and compared with the stored
 * configuration passcode; the fifth wrong try closes the dialog with DialogResult.Abort. In
 * preferences mode the first entry is hashed into PassCode and the user is asked to re-enter it;
 * the dialog closes with OK only when the second hash matches. Each digit box's TextChanged
 * handler keeps a single digit, moves focus to the next box and calls EnableSubmit, which turns
 * the OK button on or off. The constructor has to call InitializeComponent before the other init
 * steps, and the theme subscription it adds is removed in Dispose.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Diagnostics.CodeAnalysis;

using Dalvonia.Theme;

namespace Dalvonia.Forms
{
    public class PIN : Form
    {
        #region Constructors

        /// <summary>
        /// IsFromPreferences selects set-passcode mode. A non-empty oldPassCode is taken as an
        /// existing hash, so the first OK in that mode goes straight to the confirm comparison. The
        /// init calls run after InitializeComponent because they read the controls it creates.
        /// </summary>
        public PIN(bool IsFromPreferences = false, string oldPassCode = null)
        {
            _fromPreferences = IsFromPreferences;
            PassCode = oldPassCode;

            InitializeComponent();
            InitFormFonts();
            InitForm();
            InitMain();
            LoadColors();

            // In preferences mode the dialog opens over its parent and gets no taskbar entry.
            if (_fromPreferences)
            {
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.CenterParent;
            }

            // The last argument is 0 for a light theme and 1 otherwise.
            FormBorderHelper.ApplyTheme(this, ThemeLoader.GetColor(ColorIds.AppBackColor), ThemeLoader.GetColor(ColorIds.AppForeColor), Policy.IsLightTheme() ? 0x0 : 0x1);
            ThemeLoader.ThemeChanged += OnThemeChanged; //if theme is changed, we need to change the forms accordingly
        }

        /// <summary>
        /// LoadColors runs last, so the tile, header and button colors it sets are the ones left
        /// after ChangeControlColors.
        /// </summary>
        private void OnThemeChanged(object sender, EventArgs e)
        {
            FormBorderHelper.ApplyTheme(this, ThemeLoader.GetColor(ColorIds.AppBackColor), ThemeLoader.GetColor(ColorIds.AppForeColor), Policy.IsLightTheme() ? 0x0 : 0x1);
            ThemeLoader.ChangeControlColors(this);
            LoadColors();
        }

        /// <summary>
        /// Reads every color fresh from ThemeLoader, so it can be called again on each theme
        /// change. The OK button's back color is replaced again by EnableSubmit according to
        /// whether the button is enabled.
        /// </summary>
        private void LoadColors()
        {
            BackColor = ThemeLoader.GetColor(ColorIds.AppBackColor);
            ForeColor = ThemeLoader.GetColor(ColorIds.AppForeColor);

            pnlMain.BackColor = ThemeLoader.GetColor(ColorIds.AppBackColor);
            pnlMain.ForeColor = ThemeLoader.GetColor(ColorIds.AppForeColor);

            //textbox for passcode
            digit1.BackColor = ThemeLoader.GetColor(ColorIds.PinTileBackColor);
            digit1.ForeColor = ThemeLoader.GetColor(ColorIds.PinTileForeColor);

            digit2.BackColor = ThemeLoader.GetColor(ColorIds.PinTileBackColor);
            digit2.ForeColor = ThemeLoader.GetColor(ColorIds.PinTileForeColor);

            digit3.BackColor = ThemeLoader.GetColor(ColorIds.PinTileBackColor);
            digit3.ForeColor = ThemeLoader.GetColor(ColorIds.PinTileForeColor);

            digit4.BackColor = ThemeLoader.GetColor(ColorIds.PinTileBackColor);
            digit4.ForeColor = ThemeLoader.GetColor(ColorIds.PinTileForeColor);

            //pnl Header
            pnlHeader.BackColor = ThemeLoader.GetColor(ColorIds.PinHeaderBackColor);
            lblTitle.ForeColor = ThemeLoader.GetColor(ColorIds.PinHeaderForeColor);

            //btn OK
            btnOK.BackColor = ThemeLoader.GetColor(ColorIds.OKButtonBackColor);
            btnOK.ForeColor = ThemeLoader.GetColor(ColorIds.OKButtonForeColor);
            btnOK.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.OKButtonMouseOverBackColor);
            btnOK.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.OKButtonMouseDownBackColor);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Once btnOK_Click has set it, this holds the SHA of the digits, not the digits
        /// themselves.
        /// </summary>
        public string PassCode { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Re-entry guards: the TextChanged handlers assign Text, which raises TextChanged again,
        /// and these flags keep the inner call from processing the value a second time.
        /// </summary>
        private bool procdigit1, procdigit2, procdigit3, procdigit4;

        #endregion

        #region Activity

        /// <summary>
        /// Makes the client area as large as pnlMain. For example, with borders of 16 by 39 pixels,
        /// Size 350x240 gives a 334x201 client area; adding the 16 and 39 back gives 366x279 and a
        /// 350x240 client area.
        /// </summary>
        private void InitForm()
        {
            Text = GHelper.GetResourceString("APP_TITLE", true);
            Icon = (Icon)GHelper.GetResourceImage("CLOUD_MAIN", this);
            Size = pnlMain.Size;

            int nExtraHeight = Height - ClientRectangle.Height;
            int nExtraWidth = Width - ClientRectangle.Width;

            Width += nExtraWidth;
            Height += nExtraHeight;

            pnlMain.Location = new Point(0, 0);
        }

        /// <summary>
        /// Replaces the designer's fixed Arial with the font from GHelper, keeping each control's
        /// point size.
        /// </summary>
        private void InitFormFonts()
        {
            string sFont = GHelper.GetFont();

            lblTitle.Font = new Font(sFont, 16F, FontStyle.Regular, GraphicsUnit.Point);
            lblInfo.Font = new Font(sFont, 10F, FontStyle.Regular, GraphicsUnit.Point);

            digit1.Font = new Font(sFont, 14F, FontStyle.Regular, GraphicsUnit.Point);
            digit2.Font = new Font(sFont, 14F, FontStyle.Regular, GraphicsUnit.Point);
            digit3.Font = new Font(sFont, 14F, FontStyle.Regular, GraphicsUnit.Point);
            digit4.Font = new Font(sFont, 14F, FontStyle.Regular, GraphicsUnit.Point);

            btnOK.Font = new Font(sFont, 10F, FontStyle.Regular, GraphicsUnit.Point);
        }

        /// <summary>
        /// Makes each tile square using its larger side. The designer's 30x29 boxes become 30x30,
        /// so pinContainer is 4*30+10 = 130 wide and sits at 350/2 - 65 = 110.
        /// </summary>
        private void InitMain()
        {
            lblTitle.Text = GHelper.GetResourceString("APP_TITLE", true);
            if (_fromPreferences && string.IsNullOrEmpty(PassCode))
            {
                lblInfo.Text = GHelper.GetResourceString("IDS_PREFERENCESPASSCODE_INFO", true);
            }
            else
            {
                lblInfo.Text = GHelper.GetResourceString("IDS_PASSCODE_INFO", true);
            }
            btnOK.Text = GHelper.GetResourceString("ID_OK", true);

            if (digit1.Height > digit1.Width)
            {
                digit1.Width = digit1.Height;
                digit2.Width = digit2.Height;

                digit3.Width = digit3.Height;
                digit4.Width = digit4.Height;
            }
            else
            {
                digit1.Height = digit1.Width;
                digit2.Height = digit2.Width;

                digit3.Height = digit3.Width;
                digit4.Height = digit4.Width;
            }

            // lblInfo is AutoSize, so its width is only correct after its text is set above; this
            // centering has to follow that.
            lblInfo.Left = (pnlMain.Width / 2) - (lblInfo.Width / 2);

            pinContainer.Width = 4 * digit1.Width + 10;
            pinContainer.Left = (pnlMain.Width / 2) - (pinContainer.Width / 2);

            btnOK.Left = (pnlMain.Width / 2) - (btnOK.Width / 2);

            lblTitle.TabStop = false;
            lblInfo.TabStop = false;

            pinContainer.TabStop = false;
            // These tab indexes replace the designer's values so that Tab moves through the tiles
            // in order.
            digit1.TabIndex = 0;
            digit2.TabIndex = 1;
            digit3.TabIndex = 2;
            digit4.TabIndex = 3;
        }

        /// <summary>
        /// Returns true only when all four boxes have text. It is called after every text change,
        /// on Load and on Enter, so the button always tracks the boxes.
        /// </summary>
        private bool EnableSubmit()
        {
            if ((digit1.Text.Length > 0) && (digit2.Text.Length > 0) && (digit3.Text.Length > 0) && (digit4.Text.Length > 0))
            {
                btnOK.Enabled = true;
                //for dark theme issue
                btnOK.BackColor = ThemeLoader.GetColor(ColorIds.OKButtonBackColor);
                return true;
            }
            else
            {
                btnOK.Enabled = false;
                //for dark theme issue
                btnOK.BackColor = ThemeLoader.GetColor(ColorIds.OKButtonDisabledBackColor);
                return false;
            }
        }

        /// <summary>
        /// In unlock mode the message shows the tries left: after the first failure it is 5 - 1 =
        /// 4. Preferences mode shows a fixed text with no count.
        /// </summary>
        private void ShowWarning()
        {
            if (!_fromPreferences)
            {
                GHelper.GMessageBox(string.Format(GHelper.GetResourceString("IDS_INVALID_PASSCODE_WARNING", true), _attemptsAllowed - _attemptsSoFar), GHelper.GetResourceString("APP_TITLE", true), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
            else
            {
                GHelper.GMessageBox(GHelper.GetResourceString("IDS_INVALID_PREFERENCESPASSCODE_WARNING", true), GHelper.GetResourceString("APP_TITLE", true), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Both modes reach the final OK close only when the hashes match. Every mismatch path
        /// clears the boxes and returns focus to digit1 instead.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (_fromPreferences)
            {
                //first time
                if (string.IsNullOrEmpty(PassCode))
                {
                    // The first entry is stored as a hash, and the cleared boxes raise
                    // TextChanged, which disables OK until four new digits are typed.
                    PassCode = Settings.GetSHA(digit1.Text + digit2.Text + digit3.Text + digit4.Text);
                    lblInfo.Text = GHelper.GetResourceString("IDS_PREFERENCESCONFIRMPASSCODE_INFO", true);

                    digit4.Text = digit3.Text = digit2.Text = digit1.Text = "";
                    digit1.Focus();
                    return;
                }
                //second time or more
                else
                {
                    // A mismatch in preferences mode is not counted, so the user can retry as many
                    // times as they like.
                    if (PassCode.CompareTo(Settings.GetSHA(digit1.Text + digit2.Text + digit3.Text + digit4.Text)) != 0)
                    {
                        ShowWarning();
                        digit4.Text = digit3.Text = digit2.Text = digit1.Text = "";
                        digit1.Focus();
                        return;
                    }
                    else
                    {
                        PassCode = Settings.GetSHA(digit1.Text + digit2.Text + digit3.Text + digit4.Text);
                    }
                }
            }
            else
            {
                //not my passcode
                if (Settings.GetSHA(digit1.Text + digit2.Text + digit3.Text + digit4.Text).CompareTo(Settings.GetInstance()._Configurations.PassCode) != 0)
                {
                    // Because of the pre-increment, failures 1 to 4 show warnings with 4, 3, 2 and
                    // 1 tries left. The fifth failure gives 5 >= 5 and aborts without a warning.
                    if (++_attemptsSoFar >= _attemptsAllowed)
                    {
                        DialogResult = DialogResult.Abort;
                        Close();
                        return;
                    }
                    else
                    {
                        ShowWarning();
                        digit4.Text = digit3.Text = digit2.Text = digit1.Text = "";
                        digit1.Focus();
                        return;
                    }
                }
            }

            // Reached when the unlock hash matches or the preferences confirmation matches.
            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Keeps only the last typed character. With "3" in the box, typing "7" gives "37", which
        /// becomes "7". Typing "a" gives "3a"; the non-digit is removed, leaving "3". The nested
        /// assignments raise TextChanged again, but procdigit1 stops that inner call before it
        /// processes the text.
        /// </summary>
        private void digit1_TextChanged(object sender, EventArgs e)
        {
            if (!procdigit1)
            {
                procdigit1 = true;

                if (digit1.Text.Length > 0)
                {
                    string sDigit1 = string.Format("{0}", digit1.Text[digit1.Text.Length - 1]);
                    digit1.Text = (nonDigitRegex.IsMatch(sDigit1)) ? digit1.Text.Remove(digit1.Text.Length - 1, 1) : sDigit1;

                    if (digit1.Text.Length > 0)
                    {
                        digit1.Text = string.Format("{0}", digit1.Text[digit1.Text.Length - 1]);
                    }
                }
                // The caret goes to the end so that the next keystroke is appended, which is what
                // the last-character rule depends on.
                digit1.SelectionStart = digit1.Text.Length;
                procdigit1 = false;
                // Focus moves on only when a non-empty value differs from the previous one.
                // Retyping the same digit, or clearing the box, leaves focus where it is.
                if (prevdigit1 != digit1.Text && !string.IsNullOrEmpty(digit1.Text))
                {
                    digit2.Focus();
                }
                prevdigit1 = digit1.Text;
            }

            EnableSubmit();
        }

        /// <summary>
        /// Same rules as digit1_TextChanged; a new digit moves focus to digit3.
        /// </summary>
        private void digit2_TextChanged(object sender, EventArgs e)
        {
            if (!procdigit2)
            {
                procdigit2 = true;

                if (digit2.Text.Length > 0)
                {
                    string sDigit2 = string.Format("{0}", digit2.Text[digit2.Text.Length - 1]);
                    digit2.Text = (nonDigitRegex.IsMatch(sDigit2)) ? digit2.Text.Remove(digit2.Text.Length - 1, 1) : sDigit2;

                    if (digit2.Text.Length > 0)
                    {
                        digit2.Text = string.Format("{0}", digit2.Text[digit2.Text.Length - 1]);
                    }
                }
                digit2.SelectionStart = digit2.Text.Length;
                procdigit2 = false;
                if (prevdigit2 != digit2.Text && !string.IsNullOrEmpty(digit2.Text))
                {
                    digit3.Focus();
                }
                prevdigit2 = digit2.Text;
            }

            EnableSubmit();
        }

        /// <summary>
        /// Same rules as digit1_TextChanged; a new digit moves focus to digit4.
        /// </summary>
        private void digit3_TextChanged(object sender, EventArgs e)
        {
            if (!procdigit3)
            {
                procdigit3 = true;

                if (digit3.Text.Length > 0)
                {
                    string sDigit3 = string.Format("{0}", digit3.Text[digit3.Text.Length - 1]);
                    digit3.Text = (nonDigitRegex.IsMatch(sDigit3)) ? digit3.Text.Remove(digit3.Text.Length - 1, 1) : sDigit3;

                    if (digit3.Text.Length > 0)
                    {
                        digit3.Text = string.Format("{0}", digit3.Text[digit3.Text.Length - 1]);
                    }
                }
                digit3.SelectionStart = digit3.Text.Length;
                procdigit3 = false;
                if (prevdigit3 != digit3.Text && !string.IsNullOrEmpty(digit3.Text))
                {
                    digit4.Focus();
                }
                prevdigit3 = digit3.Text;
            }

            EnableSubmit();
        }

        /// <summary>
        /// Same rules as digit1_TextChanged, except that a new digit wraps focus back to digit1.
        /// </summary>
        private void digit4_TextChanged(object sender, EventArgs e)
        {
            if (!procdigit4)
            {
                procdigit4 = true;

                if (digit4.Text.Length > 0)
                {
                    string sDigit4 = string.Format("{0}", digit4.Text[digit4.Text.Length - 1]);
                    digit4.Text = (nonDigitRegex.IsMatch(sDigit4)) ? digit4.Text.Remove(digit4.Text.Length - 1, 1) : sDigit4;

                    if (digit4.Text.Length > 0)
                    {
                        digit4.Text = string.Format("{0}", digit4.Text[digit4.Text.Length - 1]);
                    }
                }
                digit4.SelectionStart = digit4.Text.Length;
                procdigit4 = false;
                if (prevdigit4 != digit4.Text && !string.IsNullOrEmpty(digit4.Text))
                {
                    digit1.Focus();
                }
                prevdigit4 = digit4.Text;
            }

            EnableSubmit();
        }

        /// <summary>
        /// Shared by all four boxes. Enter submits only when EnableSubmit reports that all four
        /// boxes are filled.
        /// </summary>
        private void digit_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter && EnableSubmit())
            {
                btnOK_Click(btnOK, null);
            }
        }
        #endregion

        #region Handlders

        /// <summary>
        /// Brings the window to the front and puts the caret in the first tile.
        /// </summary>
        private void PIN_Shown(object sender, EventArgs e)
        {
            GMessageBox.Win32.SetForegroundWindow(Handle);
            digit1.Focus();
        }

        /// <summary>
        /// Disables OK at start, because all four boxes are empty then.
        /// </summary>
        private void PIN_Load(object sender, EventArgs e)
        {
            EnableSubmit();
        }

        #endregion

        #region Protected

        /// <summary>
        /// The theme handler is removed whether or not disposing is true, so the ThemeChanged event
        /// stops calling into this form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            ThemeLoader.ThemeChanged -= OnThemeChanged;
            base.Dispose(disposing);
        }

        #endregion

        #region Private

        /// <summary>
        /// The unlock-mode failure limit that btnOK_Click and ShowWarning both use.
        /// </summary>
        private const int _attemptsAllowed = 5;
        /// <summary>
        /// Counts only unlock-mode failures; it is never reset while the form is open.
        /// </summary>
        private int _attemptsSoFar;
        private bool _fromPreferences;
        /// <summary>
        /// Matches any character outside 0-9, and is applied to one character at a time.
        /// </summary>
        private readonly Regex nonDigitRegex = new Regex("[^0-9]");

        /// <summary>
        /// The last accepted value of each box, used to decide whether focus should move on.
        /// </summary>
        private string prevdigit1 = "";
        private string prevdigit2 = "";
        private string prevdigit3 = "";
        private string prevdigit4 = "";


        #endregion

        #region Designer created

        /// <summary>
        /// Lays out the controls and wires the events. The fonts, colors, tab indexes, tile sizes
        /// and form size set here are overwritten later by the constructor's init steps.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Designer created")]
        private void InitializeComponent()
        {
            this.pnlMain = new System.Windows.Forms.Panel();
            this.lblInfo = new System.Windows.Forms.Label();
            this.pinContainer = new System.Windows.Forms.TableLayoutPanel();
            this.digit1 = new System.Windows.Forms.TextBox();
            this.digit4 = new System.Windows.Forms.TextBox();
            this.digit3 = new System.Windows.Forms.TextBox();
            this.digit2 = new System.Windows.Forms.TextBox();
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.pnlMain.SuspendLayout();
            this.pinContainer.SuspendLayout();
            this.pnlHeader.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.BackColor = System.Drawing.Color.White;
            this.pnlMain.Controls.Add(this.lblInfo);
            this.pnlMain.Controls.Add(this.pinContainer);
            this.pnlMain.Controls.Add(this.pnlHeader);
            this.pnlMain.Controls.Add(this.btnOK);
            this.pnlMain.Location = new System.Drawing.Point(0, 0);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(350, 240);
            this.pnlMain.TabIndex = 4;
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Font = new System.Drawing.Font("Arial", 10F);
            this.lblInfo.Location = new System.Drawing.Point(56, 69);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(214, 16);
            this.lblInfo.TabIndex = 66;
            this.lblInfo.Text = "Please enter the client passcode";
            // 
            // pinContainer
            // 
            this.pinContainer.ColumnCount = 4;
            this.pinContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.pinContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.pinContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.pinContainer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.pinContainer.Controls.Add(this.digit1, 0, 0);
            this.pinContainer.Controls.Add(this.digit4, 3, 0);
            this.pinContainer.Controls.Add(this.digit3, 2, 0);
            this.pinContainer.Controls.Add(this.digit2, 1, 0);
            this.pinContainer.Location = new System.Drawing.Point(89, 105);
            this.pinContainer.Name = "pinContainer";
            this.pinContainer.RowCount = 1;
            this.pinContainer.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pinContainer.Size = new System.Drawing.Size(146, 41);
            this.pinContainer.TabIndex = 65;
            // 
            // digit1
            // 
            this.digit1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.digit1.Font = new System.Drawing.Font("Arial", 14F);
            this.digit1.Location = new System.Drawing.Point(3, 3);
            this.digit1.Name = "digit1";
            this.digit1.Size = new System.Drawing.Size(30, 29);
            this.digit1.TabIndex = 65;
            this.digit1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.digit1.UseSystemPasswordChar = true;
            this.digit1.TextChanged += new System.EventHandler(this.digit1_TextChanged);
            this.digit1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.digit_KeyPress);
            // 
            // digit4
            // 
            this.digit4.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.digit4.Font = new System.Drawing.Font("Arial", 14F);
            this.digit4.Location = new System.Drawing.Point(111, 3);
            this.digit4.Name = "digit4";
            this.digit4.Size = new System.Drawing.Size(30, 29);
            this.digit4.TabIndex = 66;
            this.digit4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.digit4.UseSystemPasswordChar = true;
            this.digit4.TextChanged += new System.EventHandler(this.digit4_TextChanged);
            this.digit4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.digit_KeyPress);
            // 
            // digit3
            // 
            this.digit3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.digit3.Font = new System.Drawing.Font("Arial", 14F);
            this.digit3.Location = new System.Drawing.Point(75, 3);
            this.digit3.Name = "digit3";
            this.digit3.Size = new System.Drawing.Size(30, 29);
            this.digit3.TabIndex = 67;
            this.digit3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.digit3.UseSystemPasswordChar = true;
            this.digit3.TextChanged += new System.EventHandler(this.digit3_TextChanged);
            this.digit3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.digit_KeyPress);
            // 
            // digit2
            // 
            this.digit2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.digit2.Font = new System.Drawing.Font("Arial", 14F);
            this.digit2.Location = new System.Drawing.Point(39, 3);
            this.digit2.Name = "digit2";
            this.digit2.Size = new System.Drawing.Size(30, 29);
            this.digit2.TabIndex = 68;
            this.digit2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.digit2.UseSystemPasswordChar = true;
            this.digit2.TextChanged += new System.EventHandler(this.digit2_TextChanged);
            this.digit2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.digit_KeyPress);
            // 
            // pnlHeader
            // 
            this.pnlHeader.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.pnlHeader.Controls.Add(this.lblTitle);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(350, 54);
            this.pnlHeader.TabIndex = 64;
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Arial", 16F);
            this.lblTitle.ForeColor = System.Drawing.Color.White;
            this.lblTitle.Location = new System.Drawing.Point(21, 12);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(66, 25);
            this.lblTitle.TabIndex = 24;
            this.lblTitle.Text = "Dalvonia";
            // 
            // btnOK
            // 
            this.btnOK.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(114)))), ((int)(((byte)(198)))));
            this.btnOK.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnOK.FlatAppearance.BorderSize = 0;
            this.btnOK.FlatAppearance.MouseDownBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(114)))), ((int)(((byte)(198)))));
            this.btnOK.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(43)))), ((int)(((byte)(144)))), ((int)(((byte)(219)))));
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOK.Font = new System.Drawing.Font("Arial", 10F);
            this.btnOK.ForeColor = System.Drawing.Color.White;
            this.btnOK.Location = new System.Drawing.Point(98, 185);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(130, 40);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = false;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // PIN
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(601, 388);
            this.Controls.Add(this.pnlMain);
            this.MaximizeBox = false;
            this.Name = "PIN";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PIN";
            this.Load += new System.EventHandler(this.PIN_Load);
            this.Shown += new System.EventHandler(this.PIN_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pinContainer.ResumeLayout(false);
            this.pinContainer.PerformLayout();
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Controls created in InitializeComponent and used by the init, color and event methods
        /// above.
        /// </summary>
        System.ComponentModel.IContainer components;
        Panel pnlMain;
        TextBox digit1;
        TextBox digit2;
        TextBox digit4;
        Panel pnlHeader;
        Label lblTitle;
        TextBox digit3;
        Button btnOK;
        TableLayoutPanel pinContainer;
        Label lblInfo;
    }
}
