/*
 * Shows a themed error dialog whose message, warning image, optional link and button set are
 * chosen from a SimpleError value. The constructor routes the caller's text into either the server
 * user name or the general message and applies the theme. InitForm then fills in the texts and
 * sizes the form around pnlSubscriptionError through FitPanelToView, and through FixDimensions
 * when the caller supplied text. Load, VisibleChanged, Activated and Shown all call UpdateData,
 * which for UserSpecifiedError reapplies the message and link from SetData and re-runs
 * FixDimensions; Shown then settles link visibility from brand and edition settings. Buttons
 * either close the form with a DialogResult or raise OkEvent, RetryEvent or CancelEvent, depending
 * on the block mode, and the link opens a page, URL or external program chosen by error type.
 */
namespace Dalvonia.Forms
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Windows.Forms;
    using JalteTra;
    using Dalvonia.Theme;

    /// <summary>
    /// The error kind, block mode and buttons are fixed in the constructor and have no setters, so
    /// each message needs its own instance. Afterwards only SetData can change the text, and only
    /// for UserSpecifiedError.
    /// </summary>
    public class SimpleErrorMessage : Form
    {
        // this is the panel to be used for the content of this form.
        // all resizing is based on this panel.
        private Panel _currentPanel = null;

        //Form dimentsions.
        private int _FormWidth = 400;
        /// <summary>
        /// Only InitForm writes these and only FitPanelToView reads them, as a zero check. The real
        /// form size comes from the panel and the window chrome, so changing these numbers does not
        /// resize the form.
        /// </summary>
        private int _FormHeight = 200;

        /// <summary>
        /// Message text from the caller. The constructor fills it for UserSpecifiedError and
        /// SQLException, and SetData replaces it for UserSpecifiedError. For SQLException it
        /// already starts with the resource title and a blank line before the caller's text.
        /// </summary>
        private string _GeneralData = string.Empty;

        // this is the text appearing in the link under subscription error, it is specified in SetData
        // its the hyper lnk which takes user to page to specify.
        private string _LinkText = string.Empty;
        /// <summary>
        /// Starts as the unspecified constant, so until SetData supplies an id a UserSpecifiedError
        /// link click goes to the default link, and UpdateData and the Shown handler hide the link.
        /// </summary>
        private int _linkID = LinkBuilder.LINK_DALVONIA2_UNSPECIFIED;

        //This is the error to be displayed.
        private SimpleError _thisError = SimpleError.NoErrSpecified;

        /// <summary>
        /// Optional; every use below checks it for null first, so a form built without a logger
        /// just skips logging.
        /// </summary>
        private JalteTra.Logger _logger = null;
        /// <summary>
        /// Decides whether button clicks close the form with a DialogResult or raise the button
        /// events instead.
        /// </summary>
        private BlockMode _blockMode = BlockMode.Blocking;
        /// <summary>
        /// Selects which button panel is shown, and which one FixDimensions measures and places.
        /// </summary>
        private MessageButtons _buttons = MessageButtons.ButtonsOk;
        /// <summary>
        /// Keeps the process started by ShowServerAuthError, so a second link click does not launch
        /// another copy while the first is still running.
        /// </summary>
        private Process ProcServerError = null;

        private IContainer components = null;
        private Panel pnlSubscriptionError;
        private Button btnOk;
        private PictureBox ImgWarningSubscription;
        private Label lblSubscribeInfo;
        private LinkLabel lnkSubscribe;
        private Panel pnlOk;
        private Panel pnlRetryCancel;
        private Button btnCancel;
        private Button btnRetry;
        private TextBox txtErrorSelectable;

        /// <summary>
        /// Filled from the constructor's data only for ErrorServerAuthentication, and formatted
        /// into the message by InitForm during construction. Setting it afterwards does not change
        /// the label.
        /// </summary>
        public string ServerUserName { get; set; }

        /// <summary>
        /// Blocking closes the form on any button. NonBlock keeps it open and raises the matching
        /// event instead, except that OK with no OkEvent subscriber still closes.
        /// </summary>
        public enum BlockMode
        {
            Blocking = 0,
            NonBlock = 1
        }

        /// <summary>
        /// There are two layouts: a single OK panel inside the content panel, or the Retry/Cancel
        /// panel, which is a direct child of the form.
        /// </summary>
        public enum MessageButtons
        {
            ButtonsOk = 0,
            ButtonsRetryCancel = 1
        }

        /// <summary>
        /// Chooses the texts, link target and layout in InitForm and lnkSubscribe_LinkClicked.
        /// NoErrSpecified matches no case in InitForm, so _currentPanel stays null and
        /// FitPanelToView returns without sizing the form.
        /// </summary>
        public enum SimpleError
        {
            NoErrSpecified = 0,
            ErrorSubscription = 1,
            ErrorGoPremium = 2,
            ErrorServerAuthentication = 3,
            ConnectionError = 4,
            FrameworkError = 5,
            UserSpecifiedError = 6,
            SQLException = 7,
            PolarBuyDevices = 8,
        }
        public delegate void Delegate();
        /// <summary>
        /// Raised only in NonBlock mode by the button of the same name; the form then stays open
        /// and the handler decides what happens next.
        /// </summary>
        public event Delegate RetryEvent;
        public event Delegate CancelEvent;
        public event Delegate OkEvent;

        /// <summary>
        /// The data argument is read according to the error kind: it is the server user name for
        /// ErrorServerAuthentication, the message for UserSpecifiedError and SQLException, and is
        /// ignored otherwise. Fonts are set before InitForm because the layout is sized from the
        /// label widths these fonts produce.
        /// </summary>
        public SimpleErrorMessage(
            SimpleError error,
            string data,
            BlockMode bmode = BlockMode.Blocking,
            MessageButtons buttons = MessageButtons.ButtonsOk,
            JalteTra.Logger log = null)
        {
            this.InitializeComponent();
            this.InitFormFonts();
            this.Text = GHelper.GetResourceString("APP_TITLE", true);
            this.Icon = (Icon)GHelper.GetResourceImage("CLOUD_MAIN", this);
            // Stays hidden until FitPanelToView makes the chosen content panel visible at the end
            // of InitForm.
            this.pnlSubscriptionError.Visible = false;

            this._thisError = error;
            this._logger = log;
            this._blockMode = bmode;
            this._buttons = buttons;

            switch (this._thisError)
            {
                case SimpleError.ErrorServerAuthentication:
                    this.ServerUserName = data;
                    break;

                case SimpleError.UserSpecifiedError:
                    this._GeneralData = data;
                    break;

                case SimpleError.SQLException:
                    {
                        // For example, data "timeout" becomes the SQL_ERROR_TITLE text, two line
                        // breaks, then "timeout". This combined text is what the selectable box
                        // shows and what GetLastData returns.
                        this._GeneralData = GHelper.GetResourceString("SQL_ERROR_TITLE", true) + "\r\n\r\n" + data;

                    }

                    break;
            }
            // The border colours come from the current theme, and the third argument is picked
            // from Policy.IsLightTheme. OnThemeChanged repeats the same call so the two stay in
            // step.
            FormBorderHelper.ApplyTheme(this, ThemeLoader.GetColor(ColorIds.Form_Back_1),
                                              ThemeLoader.GetColor(ColorIds.Form_Border),
                                             Policy.IsLightTheme() ?
                                              GMessageBox.Dalvonia_Theme.Dark_Border :
                                              GMessageBox.Dalvonia_Theme.Light_Border);
            this.LoadColors();
            // Subscribes to the static ThemeChanged event, which Dispose unsubscribes. Without
            // that removal the event would keep a reference to the form after it closes.
            ThemeLoader.ThemeChanged += this.OnThemeChanged;

            // Runs last so the texts it sets are measured with the fonts and theme already in
            // place.
            this.InitForm(this._thisError);
        }

        /// <summary>
        /// Re-applies the border first and lets ThemeLoader recolour every control generically.
        /// LoadColors then overrides the controls this form styles itself, so the specific colours
        /// win.
        /// </summary>
        private void OnThemeChanged(object sender, EventArgs e)
        {
            FormBorderHelper.ApplyTheme(this, ThemeLoader.GetColor(ColorIds.Form_Back_1), 
                                              ThemeLoader.GetColor(ColorIds.Form_Border),
                                             Policy.IsLightTheme() ?
                                              GMessageBox.Dalvonia_Theme.Dark_Border :
                                              GMessageBox.Dalvonia_Theme.Light_Border);
            ThemeLoader.ChangeControlColors(this);
            this.LoadColors();
        }

        /// <summary>
        /// All panels share the form background so the content panel blends into the client area,
        /// and the three buttons share one set of normal, hover and pressed colours.
        /// txtErrorSelectable is not set here; InitForm copies the panel colours into it once for
        /// SQLException.
        /// </summary>
        private void LoadColors()
        {
            this.BackColor = ThemeLoader.GetColor(ColorIds.Form_Back_1);
            this.ForeColor = ThemeLoader.GetColor(ColorIds.Form_Border);
            
            this.pnlSubscriptionError.BackColor = ThemeLoader.GetColor(ColorIds.Form_Back_1);
            this.pnlSubscriptionError.ForeColor = ThemeLoader.GetColor(ColorIds.Form_Border);
            this.lblSubscribeInfo.BackColor = ThemeLoader.GetColor(ColorIds.Form_Back_1);
            this.lblSubscribeInfo.ForeColor = ThemeLoader.GetColor(ColorIds.Form_Border);
            this.lnkSubscribe.LinkColor = ThemeLoader.GetColor(ColorIds.Message_Form_Link_Text);
            this.lnkSubscribe.VisitedLinkColor = ThemeLoader.GetColor(ColorIds.Message_Form_Link_Text_Pressed);

            this.pnlOk.BackColor = ThemeLoader.GetColor(ColorIds.Form_Back_1);
            this.pnlOk.ForeColor = ThemeLoader.GetColor(ColorIds.Form_Border);
            this.pnlRetryCancel.BackColor = ThemeLoader.GetColor(ColorIds.Form_Back_1);
            this.pnlRetryCancel.ForeColor = ThemeLoader.GetColor(ColorIds.Form_Border);
            this.btnOk.BackColor = ThemeLoader.GetColor(ColorIds.Button_Back_1);
            this.btnOk.ForeColor = ThemeLoader.GetColor(ColorIds.Resend_Con_Button_Text);
            this.btnOk.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.Button_Back_2);
            this.btnOk.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.Button_Back_3);

            this.btnRetry.BackColor = ThemeLoader.GetColor(ColorIds.Button_Back_1);
            this.btnRetry.ForeColor = ThemeLoader.GetColor(ColorIds.Resend_Con_Button_Text);
            this.btnRetry.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.Button_Back_2);
            this.btnRetry.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.Button_Back_3);

            this.btnCancel.BackColor = ThemeLoader.GetColor(ColorIds.Button_Back_1);
            this.btnCancel.ForeColor = ThemeLoader.GetColor(ColorIds.Resend_Con_Button_Text);
            this.btnCancel.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.Button_Back_2);
            this.btnCancel.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.Button_Back_3);
        }

        /// <summary>
        /// Returns the stored message as built by the constructor or SetData. This includes the SQL
        /// title prefix for SQLException, and is an empty string for kinds that never set it.
        /// </summary>
        public string GetLastData()
        {
            return this._GeneralData;
        }

        /// <summary>
        /// Ignored unless the error is UserSpecifiedError. A linkID of -1 is stored as given, and
        /// the link opens the default page only when the id equals
        /// LinkBuilder.LINK_DALVONIA2_UNSPECIFIED.
        /// </summary>
        public void SetData(string data, int linkID = -1, string linkText = "")
        {
            // The new values are only stored here. The label, link text and layout change on the
            // next UpdateData, which runs on Load, VisibleChanged, Activated and Shown.
            if (this._thisError == SimpleError.UserSpecifiedError)
            {
                this._GeneralData = data;
                this._linkID = linkID;
                this._LinkText = linkText;
            }
        }

        /// <summary>
        /// Sizes the content panel and form to the wider of the message row and the link, never
        /// narrower than the button panel plus 40. It then places the buttons below the content and
        /// moves the form to keep its centre. Needs _currentPanel set by InitForm. Example: a 518
        /// label plus a 60 image gives 578, against a 133-wide link, so the panel becomes 618; the
        /// OK panel needs only 240, so 618 stands.
        /// </summary>
        public void FixDimensions()
        {
            //1. if the text is wide enough Expand via the stretch text box....
            //2. Fix the dimensions of the Form according to the stretched or not stretched text box...

            //Save the old width of the form for centering issues....
            int oldFormWidth = this.Width;

            // The message row is the image plus the label; AutoSize with a 520 maximum width keeps
            // the label within that limit.
            int cMsgTxtSize = this.lblSubscribeInfo.Width + this.ImgWarningSubscription.Width;
            // A hidden link counts as zero width, so it cannot widen the panel.
            int cLnkSubscribe = (this.lnkSubscribe.Visible) ? this.lnkSubscribe.Width : 0;
            // For SQLException the message lives in the selectable text box, since the label is
            // hidden for that kind.
            if (this._thisError == SimpleError.SQLException)
            {
                cMsgTxtSize = this.txtErrorSelectable.Width + this.ImgWarningSubscription.Width;
            }

            //Fix the dimens for the current panel first....
            int panelWidth = ((cMsgTxtSize > cLnkSubscribe) ? cMsgTxtSize : cLnkSubscribe) + 40;
            // Defaults to the Retry/Cancel panel width; the switch replaces it with the width of
            // the panel actually in use.
            int cButton = this.pnlRetryCancel.Width;
            switch (this._buttons)
            {
                case MessageButtons.ButtonsOk:
                    {
                        cButton = this.pnlOk.Width;
                    }
                    break;

                case MessageButtons.ButtonsRetryCancel:
                    {
                        cButton = this.pnlRetryCancel.Width;
                    }
                    break;
            }
            // Keeps a 20-pixel margin on each side of the buttons. With the 200-wide OK panel the
            // panel is never under 240; with the 330-wide Retry/Cancel panel it is never under
            // 370.
            if (panelWidth < cButton + 40)
            {
                panelWidth = cButton + 40;
            }
            this._currentPanel.Width = panelWidth;
            // Chrome is the border width, measured from the current form, so the client area ends
            // up exactly panelWidth wide.
            int chromeSize = this.Width - this.ClientRectangle.Width;
            this.Width = chromeSize + panelWidth;

            switch (this._buttons)
            {
                case MessageButtons.ButtonsOk:
                    {
                        // Centred in the content panel and placed 20 pixels under the link, or
                        // else under the panel and the warning image.
                        this.pnlOk.Left = this.pnlSubscriptionError.Width / 2 - this.pnlOk.Width / 2;
                        if (this.lnkSubscribe.Visible)
                        {
                            this.pnlOk.Top = this.lnkSubscribe.Bottom + 20;
                        }
                        else
                        {
                            this.pnlOk.Top = this.pnlSubscriptionError.Bottom + 20;
                            if (this.pnlOk.Top <= this.ImgWarningSubscription.Bottom)
                            {
                                this.pnlOk.Top = this.ImgWarningSubscription.Bottom + 20;
                            }
                        }
                    }
                    break;

                case MessageButtons.ButtonsRetryCancel:
                    {
                        // Same placement for Retry/Cancel, except that the link is first moved to
                        // 5 pixels under the label so the buttons follow its new bottom.
                        this.pnlRetryCancel.Left = this.pnlSubscriptionError.Width / 2 - this.pnlRetryCancel.Width / 2;
                        if (this.lnkSubscribe.Visible)
                        {
                            this.lnkSubscribe.Top = this.lblSubscribeInfo.Bottom + 5;
                            this.pnlRetryCancel.Top = this.lnkSubscribe.Bottom + 20;
                        }
                        else
                        {
                            this.pnlRetryCancel.Top = this.pnlSubscriptionError.Bottom + 20;
                            if (this.pnlRetryCancel.Top <= this.ImgWarningSubscription.Bottom)
                            {
                                this.pnlRetryCancel.Top = this.ImgWarningSubscription.Bottom + 20;
                            }
                        }
                    }
                    break;
            }
            // A visible link is re-centred because the panel width may just have changed.
            if (this.lnkSubscribe.Visible)
            {
                this.lnkSubscribe.Left = this.pnlSubscriptionError.Width / 2 - this.lnkSubscribe.Width / 2;
            }
            else
            {
                // Without a link, this sets the final Top for the visible button panel with a
                // 5-pixel gap, replacing the value chosen above.
                switch (this._buttons)
                {
                    case MessageButtons.ButtonsOk:
                        {
                            // For SQLException the buttons sit 5 pixels under the selectable text
                            // box, since the label is hidden.
                            if (this._thisError == SimpleError.SQLException)
                            {
                                this.pnlOk.Top = this.txtErrorSelectable.Bottom + 5;
                            }
                            else
                            {
                                this.pnlOk.Top = this.lblSubscribeInfo.Bottom + 5;
                                // When the message is shorter than the 60-pixel warning image, the
                                // buttons drop below the image so they do not overlap it.
                                if (this.pnlOk.Top <= this.ImgWarningSubscription.Bottom)
                                {
                                    this.pnlOk.Top = this.ImgWarningSubscription.Bottom + 5;
                                }
                            }
                        }
                        break;

                    case MessageButtons.ButtonsRetryCancel:
                        {
                            if (this._thisError == SimpleError.SQLException)
                            {
                                this.pnlRetryCancel.Top = this.txtErrorSelectable.Bottom + 5;
                            }
                            else
                            {
                                this.pnlRetryCancel.Top = this.lblSubscribeInfo.Bottom + 5;
                                if (this.pnlRetryCancel.Top <= this.ImgWarningSubscription.Bottom)
                                {
                                    this.pnlRetryCancel.Top = this.ImgWarningSubscription.Bottom + 5;
                                }
                            }
                        }
                        break;
                }
            }
            //Fix the dimens for the form
            //Calculate the difference in form width to fix the form's left position so that the form is centered.
            int cdWidth = Math.Abs(oldFormWidth - this.Width);
            // Moves Left by half the width change so the centre stays put. For example, growing
            // from 641 to 700 wide moves Left 29 pixels left, and shrinking by 7 moves it 3 right
            // because of integer division. A repeat call with an unchanged width moves nothing.
            if (cdWidth > 0)
            {
                bool incr = false;
                //If the ndewform width is more than the old width, we need to extend the left and fix it. and visa versa...
                if (this.Width > oldFormWidth)
                {
                    //So since we increased the form width, our left is off the screen, we need to extend the left ghalf of that width to fix the left margin.
                    incr = true;
                }
                this.Left = incr ? (this.Left) - cdWidth / 2 : (this.Left) + cdWidth / 2;
            }
        }

        //Inits the form colors and controls according to the error to display.
        private void InitForm(SimpleError error)
        {
            // Every kind starts from 625 by 190. FrameworkError, ErrorGoPremium and
            // ErrorServerAuthentication change these below, and SQLException grows the height.
            this._FormWidth = 625;
            this._FormHeight = 190;

            this.txtErrorSelectable.ReadOnly = false;

            // Each case fills the label and link text from resources, loads the warning image,
            // centres the link and selects pnlSubscriptionError as the panel to fit.
            switch (error)
            {
                case SimpleError.ErrorSubscription:
                    {
                        this.lblSubscribeInfo.Text = GHelper.GetResourceString("IDS_SUBSCRIBE_WARNING_INFO", true);
                        this.lnkSubscribe.Text = GHelper.GetResourceString("URL", true);
                        this.ImgWarningSubscription.BackgroundImage = (Image)GHelper.GetResourceImage("WARNING", this);
                        this.lnkSubscribe.Left = this.pnlSubscriptionError.Width / 2 - this.lnkSubscribe.Width / 2;
                        this._currentPanel = this.pnlSubscriptionError;
                    }
                    break;

                case SimpleError.ConnectionError:
                    {
                        this.lblSubscribeInfo.Text = GHelper.GetResourceString("RESTORE_ERR_FAILED_CONNECTION", true);
                        this.lnkSubscribe.Text = GHelper.GetResourceString("IDS_LNK_TROUBLESHOOT_CONNECTION", true);
                        this.ImgWarningSubscription.BackgroundImage = (Image)GHelper.GetResourceImage("WARNING", this);
                        this.lnkSubscribe.Left = this.pnlSubscriptionError.Width / 2 - this.lnkSubscribe.Width / 2;
                        this._currentPanel = this.pnlSubscriptionError;
                    }
                    break;

                case SimpleError.UserSpecifiedError:
                    {
                        // An empty caller message falls back to the connection failure text, the
                        // same rule UpdateData applies later.
                        if (string.IsNullOrEmpty(this._GeneralData))
                        {
                            this.lblSubscribeInfo.Text = GHelper.GetResourceString("RESTORE_ERR_FAILED_CONNECTION", true);
                        }
                        else
                        {
                            this.lblSubscribeInfo.Text = this._GeneralData;
                        }
                        this.lnkSubscribe.Text = GHelper.GetResourceString("IDS_LNK_TROUBLESHOOT_CONNECTION", true);
                        this.ImgWarningSubscription.BackgroundImage = (Image)GHelper.GetResourceImage("WARNING", this);
                        this.lnkSubscribe.Left = this.pnlSubscriptionError.Width / 2 - this.lnkSubscribe.Width / 2;
                        this._currentPanel = this.pnlSubscriptionError;
                    }
                    break;

                case SimpleError.SQLException:
                    {
                        this.lblSubscribeInfo.Visible = false;
                        this.txtErrorSelectable.ReadOnly = false;// Allow the user to copy the error
                        // The text box takes the hidden label's location and colours. It is a
                        // child of the form rather than of the content panel, and BringToFront at
                        // the end keeps it above that panel.
                        this.txtErrorSelectable.Location = this.lblSubscribeInfo.Location;
                        this.txtErrorSelectable.Text = this._GeneralData;
                        this.txtErrorSelectable.ScrollBars = ScrollBars.Vertical;
                        this.txtErrorSelectable.BackColor = this.pnlSubscriptionError.BackColor;
                        this.txtErrorSelectable.ForeColor = this.pnlSubscriptionError.ForeColor;

                        // The box is made as tall as the measured text plus 20 pixels, and its
                        // maximum height is set to match while keeping the 520 maximum width. For
                        // text measured at 48 pixels high, both become 68.
                        Size textSize = TextRenderer.MeasureText(this.txtErrorSelectable.Text, this.txtErrorSelectable.Font);
                        this.txtErrorSelectable.MaximumSize = new Size(this.txtErrorSelectable.MaximumSize.Width,
                                                                       textSize.Height + 20);
                        this.txtErrorSelectable.Height = textSize.Height + 20;

                        this.txtErrorSelectable.Visible = true;
                        // SQL errors get no link, and the Shown handler keeps it hidden for this
                        // kind as well.
                        this.lnkSubscribe.Visible = false;
                        this.ImgWarningSubscription.BackgroundImage = (Image)GHelper.GetResourceImage("WARNING", this);
                        this._currentPanel = this.pnlSubscriptionError;
                        this.txtErrorSelectable.ReadOnly = true;
                        this.txtErrorSelectable.BringToFront();
                    }
                    break;

                case SimpleError.FrameworkError:
                    {
                        this._FormWidth = 625;
                        this._FormHeight = 220;

                        this.lblSubscribeInfo.Text = GHelper.GetResourceString("IDS_FRAMEWROK_CONFIGURATION_ERROR", true);
                        this.lnkSubscribe.Text = GHelper.GetResourceString("IDS_LNK_TROUBLESHOOT_CONNECTION", true);
                        this.btnOk.Text = GHelper.GetResourceString("ID_OK", true);
                        this.ImgWarningSubscription.BackgroundImage = (Image)GHelper.GetResourceImage("WARNING", this);
                        this.lnkSubscribe.Left = this.pnlSubscriptionError.Width / 2 - this.lnkSubscribe.Width / 2;
                        this._currentPanel = this.pnlSubscriptionError;
                    }
                    break;

                case SimpleError.ErrorGoPremium:
                    {
                        this.lblSubscribeInfo.Text = GHelper.GetResourceString("IDS_GO_PREMIUM_NOTIFICATION", true);
                        this.lnkSubscribe.Text = GHelper.GetResourceString("IDS_GO_PREMIUM", true);
                        this.ImgWarningSubscription.BackgroundImage = (Image)GHelper.GetResourceImage("WARNING", this);

                        //Fix the new panel size
                        int newTextSize = this.ImgWarningSubscription.Width + 8 + this.lblSubscribeInfo.Width;
                        // The panel is sized to the image, an 8-pixel gap and the label, plus 30,
                        // and the row is then centred. With a 518-wide label the row is 586 and
                        // the panel 616; the image starts at 308 - 293 = 15 and the label at 83.
                        this.pnlSubscriptionError.Width = newTextSize + 30;
                        int tdif = (this.pnlSubscriptionError.Width / 2 - newTextSize / 2);
                        this.ImgWarningSubscription.Left = tdif;
                        this.lblSubscribeInfo.Left = this.ImgWarningSubscription.Right + 8;
                        this.lnkSubscribe.Left = this.pnlSubscriptionError.Width / 2 - this.lnkSubscribe.Width / 2;

                        this._FormWidth = this.pnlSubscriptionError.Width;
                        this._currentPanel = this.pnlSubscriptionError;
                    }
                    break;

                case SimpleError.ErrorServerAuthentication:
                    {
                        // The resource text is a composite format string that receives
                        // ServerUserName; a null name formats as empty text.
                        this.lblSubscribeInfo.Text = string.Format(GHelper.GetResourceString("IDS_GP_NOPERMISSION_SERVER", true),
                                                                   this.ServerUserName);
                        this.lnkSubscribe.Text = GHelper.GetResourceString("IDS_LINK_SERVER_AUTHENTICATION_CHANGE", true);
                        this.ImgWarningSubscription.BackgroundImage = (Image)GHelper.GetResourceImage("WARNING", this);

                        //Fix the new panel size
                        int newTextSize = this.ImgWarningSubscription.Width + 8 + this.lblSubscribeInfo.Width;
                        // Same centring with 60 pixels of slack: a 586-wide row gives a 646 panel
                        // and an image left of 323 - 293 = 30.
                        this.pnlSubscriptionError.Width = newTextSize + 60;
                        int tdif = (this.pnlSubscriptionError.Width / 2 - newTextSize / 2);
                        this.ImgWarningSubscription.Left = tdif;
                        this.lblSubscribeInfo.Left = this.ImgWarningSubscription.Right + 8;
                        this.lnkSubscribe.Left = this.pnlSubscriptionError.Width / 2 - this.lnkSubscribe.Width / 2;

                        this._FormWidth = this.pnlSubscriptionError.Width;
                        this._currentPanel = this.pnlSubscriptionError;
                    }
                    break;

                case SimpleError.PolarBuyDevices:
                    {
                        this.lblSubscribeInfo.Text = GHelper.GetResourceString("IDS_POLAR_INSUFFICIENT_DEVICES", true);
                        this.lnkSubscribe.Text = GHelper.GetResourceString("IDS_BUY_NOW", true);
                        // Only this kind enlarges the link to 12 points and forces it visible. The
                        // Shown handler also keeps it visible for this kind when Settings.IsPolar
                        // is true.
                        this.lnkSubscribe.Font = new Font(GHelper.GetFont(), 12, FontStyle.Regular, GraphicsUnit.Point);
                        this.ImgWarningSubscription.BackgroundImage = (Image)GHelper.GetResourceImage("WARNING", this);
                        this.lnkSubscribe.Left = this.pnlSubscriptionError.Width / 2 - this.lnkSubscribe.Width / 2;
                        this._currentPanel = this.pnlSubscriptionError;
                        this.lnkSubscribe.Visible = true;
                    }
                    break;
            }

            //The buttons...
            this.btnOk.Text = GHelper.GetResourceString("ID_OK", true);
            // Captions for both panels come from resources, overwriting the designer texts and the
            // OK text that FrameworkError set.
            this.btnRetry.Text = GHelper.GetResourceString("IDS_RETRY", true);
            this.btnCancel.Text = GHelper.GetResourceString("CANCEL", true);

            // Puts both button panels at the same height before one is hidden; FixDimensions may
            // move the visible one later.
            this.pnlRetryCancel.Top = this.pnlOk.Top;
            // Only the panel matching _buttons is shown, centred in the content panel.
            switch (this._buttons)
            {
                case MessageButtons.ButtonsOk:
                    {
                        this.pnlRetryCancel.Visible = false;
                        this.pnlOk.Visible = true;
                        this.pnlOk.Left = this.pnlSubscriptionError.Width / 2 - this.pnlOk.Width / 2;
                    }
                    break;

                case MessageButtons.ButtonsRetryCancel:
                    {
                        this.pnlRetryCancel.Visible = true;
                        this.pnlOk.Visible = false;
                        this.pnlRetryCancel.Left = this.pnlSubscriptionError.Width / 2 - this.pnlRetryCancel.Width / 2;
                    }
                    break;
            }

            // A tall SQL message can reach past the buttons. They are pushed down by the overlap
            // plus 5, and the panel and stored height grow by the same amount. For example, a box
            // bottom of 140 against an OK panel top of 130 moves the panel to 145 and adds 15.
            if (this._thisError == SimpleError.SQLException)
            {
                switch (this._buttons)
                {
                    case MessageButtons.ButtonsOk:
                        {
                            if (this.txtErrorSelectable.Bottom > this.pnlOk.Top)
                            {
                                int tdif = this.txtErrorSelectable.Bottom - this.pnlOk.Top + 5;
                                this.pnlOk.Top += tdif;
                                this._FormHeight += tdif;
                                this.pnlSubscriptionError.Height += tdif;
                            }
                        }
                        break;

                    case MessageButtons.ButtonsRetryCancel:
                        {
                            if (this.txtErrorSelectable.Bottom > this.pnlRetryCancel.Top)
                            {
                                int tdif = this.txtErrorSelectable.Bottom - this.pnlRetryCancel.Top + 5;
                                this.pnlRetryCancel.Top += tdif;
                                this._FormHeight += tdif;
                                this.pnlSubscriptionError.Height += tdif;
                            }
                        }
                        break;
                }
            }

            //Fit the form to the current panel...
            this.FitPanelToView(this._currentPanel);

            // Only caller-supplied text needs the content-driven width; when the message comes
            // from fixed resource text, the size set above is kept.
            if (this._thisError == SimpleError.UserSpecifiedError ||
                this._thisError == SimpleError.SQLException ||
                this._thisError == SimpleError.ConnectionError)
            {
                if (!string.IsNullOrEmpty(this._GeneralData))
                {
                    this.FixDimensions();
                }
            }
        }

        //puts the appropriate font to each control
        private void InitFormFonts()
        {
            // Every font uses the application's font family: 10 points for the label, text box and
            // OK button, and 9 for the link, which PolarBuyDevices later raises to 12.
            string appCurFont = GHelper.GetFont();

            this.lblSubscribeInfo.Font = new Font(appCurFont, 10, FontStyle.Regular, GraphicsUnit.Point);
            this.txtErrorSelectable.Font = new Font(appCurFont, 10, FontStyle.Regular, GraphicsUnit.Point);
            this.lnkSubscribe.Font = new Font(appCurFont, 9, FontStyle.Regular, GraphicsUnit.Point);
            this.btnOk.Font = new Font(appCurFont, 10, FontStyle.Regular, GraphicsUnit.Point);
        }

        /// <summary>
        /// Makes the form's client area the size of the panel, with the panel at the client origin.
        /// The chrome is measured after the size is set and then added back. For a 625 by 190 panel
        /// and a 16 by 39 chrome, the form ends at 641 by 229, leaving exactly 625 by 190 inside.
        /// </summary>
        private void FitPanelToView(Panel panel)
        {
            if (panel == null)
            {
                return;
            }

            // Returns early when both stored dimensions are zero, leaving the form at its designer
            // size.
            if (this._FormHeight == this._FormWidth && this._FormHeight == 0)
            {
                return;
            }

            this.Width = panel.Width;
            this.Height = panel.Height;

            // AutoSize is turned off so the panel keeps the size computed for it and does not
            // shrink around its children.
            panel.AutoSize = false;
            panel.Left = this.ClientRectangle.Left;
            panel.Top = this.ClientRectangle.Top;

            panel.Visible = true;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Size = panel.Size;
            int chromeHeight = this.Height - this.ClientRectangle.Height;
            int chromeWidth = this.Width - this.ClientRectangle.Width;
            this.Width += chromeWidth;
            this.Height += chromeHeight;
        }

        /// <summary>
        /// ErrorSubscription, ErrorGoPremium, ConnectionError and FrameworkError each open a fixed
        /// link id through LinkBuilder. UserSpecifiedError uses the id from SetData;
        /// ErrorServerAuthentication starts an external program; PolarBuyDevices opens a URL from
        /// the online settings. SQLException and NoErrSpecified do nothing.
        /// </summary>
        private void lnkSubscribe_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            //Go to the correct page according to the error type.
            LinkBuilder lb = LinkBuilder.GetInstance();
            switch (this._thisError)
            {
                case SimpleError.ErrorSubscription:
                    {
                        lb.GoLinkId(317);
                    }
                    break;

                case SimpleError.ErrorGoPremium:
                    {
                        lb.GoLinkId(301);
                    }
                    break;

                case SimpleError.ConnectionError:
                    {
                        lb.GoLinkId(334);
                    }
                    break;

                case SimpleError.UserSpecifiedError:
                    {
                        // Falls back to the same link as ConnectionError when SetData gave no
                        // specific id.
                        if (this._linkID == LinkBuilder.LINK_DALVONIA2_UNSPECIFIED)
                        {
                            lb.GoLinkId(334); //Default link...
                        }
                        else
                        {
                            lb.GoLinkId(this._linkID);
                        }
                    }
                    break;

                case SimpleError.FrameworkError:
                    {
                        lb.GoLinkId(335);
                    }
                    break;

                case SimpleError.ErrorServerAuthentication:
                    {
                        ShowServerAuthError();
                    }
                    break;

                case SimpleError.PolarBuyDevices:
                    lb.GoURL(Settings.GetInstance()._OnlineSettings.PolarStorageDevicesPurchaseURL);
                    break;
            }
        }

        /// <summary>
        /// Launches the program named by DalvoniaPWCheckAppName from the root directory through the
        /// shell, then closes this form whether the launch worked or not. When the earlier process
        /// is still running, it returns and leaves the form open. Start failures and exceptions are
        /// logged, not rethrown.
        /// </summary>
        private void ShowServerAuthError()
        {
            Settings setting = Settings.GetInstance();

            if (this.ProcServerError != null && !this.ProcServerError.HasExited)
            {
                if (this._logger != null)
                {
                    this._logger.LogToFile("Server authentication app already running");
                }
                return;
            }

            try
            {
                ProcessStartInfo info = new ProcessStartInfo();
                // The program path is the root directory passed through GHelper.AddBS with the
                // program name appended; the same root is the working directory.
                string app = GHelper.AddBS(setting._DalvoniaPaths.RootDirectory)
                    + setting.DalvoniaPWCheckAppName;
                if (this._logger != null)
                {
                    this._logger.LogToFile("Server Auth Path: " + app);
                }
                info.FileName = app;
                info.CreateNoWindow = false;
                info.UseShellExecute = true;
                info.WindowStyle = ProcessWindowStyle.Normal;
                info.WorkingDirectory = setting._DalvoniaPaths.RootDirectory;

                this.ProcServerError = Process.Start(info);
                // Process.Start can return null without throwing when no new process is started,
                // so that case is logged apart from the exception path.
                if (this.ProcServerError == null)
                {
                    if (this._logger != null)
                    {
                        this._logger.LogToFile("Failed to start Server Auth Path: " + app);
                    }
                }
            }
            catch (Exception ex)
            {
                if (this._logger != null)
                {
                    this._logger.LogException("Failed to start Server Auth app");
                    this._logger.LogException("Exception: ", ex);
                }
            }

            this.Close();
        }

        /// <summary>
        /// Blocking mode closes with DialogResult.OK. NonBlock mode raises OkEvent and leaves the
        /// form open, but falls back to closing with OK when there is no subscriber.
        /// </summary>
        private void btnOk_Click(object sender, EventArgs e)
        {
            switch (this._blockMode)
            {
                case BlockMode.Blocking:
                    {
                        this.DialogResult = System.Windows.Forms.DialogResult.OK;
                        this.Close();
                    }
                    break;

                case BlockMode.NonBlock:
                    {
                        if (this.OkEvent != null)
                        {
                            this.OkEvent();
                        }
                        else
                        {
                            this.DialogResult = System.Windows.Forms.DialogResult.OK;
                            this.Close();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Brings the window to the foreground, refreshes the data, then decides whether the link
        /// shows. The first matching rule wins: PolarBuyDevices under IsPolar shows it; a brand
        /// without links hides it; Business edition, or a UserSpecifiedError without a link id,
        /// hides it; otherwise it shows for every kind except SQLException.
        /// </summary>
        private void SimpleErrorMessage_Shown(object sender, EventArgs e)
        {
            GMessageBox.Win32.SetForegroundWindow(this.Handle);
            // Mono stacks the content panel over the buttons when a handle is recreated (ShowInTaskbar/ShowIcon set after ApplyTheme).
            this.pnlRetryCancel.BringToFront();
            this.UpdateData();

            Settings set = Settings.GetInstance();

            // This runs after UpdateData, so its decision overrides the one UpdateData made.
            // FixDimensions is not re-run here, so the layout stays as UpdateData left it.
            if ((Settings.GetInstance().IsPolar() && this._thisError == SimpleError.PolarBuyDevices))
            {
                lnkSubscribe.Visible = true;
                return;
            }
            else if (!Settings.GetInstance().IsShowLinkForBrand())
            {
                lnkSubscribe.Visible = false;
                return;
            }

            bool condFrameWorkOrConnectionError = 
                !Settings.GetInstance().IsShowLinkForBrand() && (this._linkID == 335 || this._linkID == 334);
            // The EditionMode setting is converted with Convert.ToInt32, which gives 0 for a null
            // string and throws FormatException for non-numeric text.
            if (((Convert.ToInt32((string)set.GetValue("AppConfig:EditionMode", Settings.SettingsType.Settings_File_Read_Only)) == (int)Policy.Edition.Business))
                || (this._thisError == SimpleError.UserSpecifiedError && this._linkID == LinkBuilder.LINK_DALVONIA2_UNSPECIFIED)
                || condFrameWorkOrConnectionError)
            {
                this.lnkSubscribe.Visible = false;
            }
            else
            {
                this.lnkSubscribe.Visible = (this._thisError != SimpleError.SQLException);
            }
        }

        /// <summary>
        /// Blocking mode closes with DialogResult.Retry; NonBlock mode invokes RetryEvent and
        /// leaves the form open.
        /// </summary>
        private void btnRetry_Click(object sender, EventArgs e)
        {
            switch (this._blockMode)
            {
                case BlockMode.Blocking:
                    {
                        this.DialogResult = System.Windows.Forms.DialogResult.Retry;
                        this.Close();
                    }
                    break;

                case BlockMode.NonBlock:
                    {
                        this.RetryEvent();
                    }
                    break;
            }
        }

        /// <summary>
        /// Blocking mode closes with DialogResult.Cancel; NonBlock mode invokes CancelEvent and
        /// leaves the form open.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            switch (this._blockMode)
            {
                case BlockMode.Blocking:
                    {
                        this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                        this.Close();
                    }
                    break;

                case BlockMode.NonBlock:
                    {
                        this.CancelEvent();
                    }
                    break;
            }
        }

        /// <summary>
        /// UpdateData is also wired to VisibleChanged, Activated and Shown, so the message is
        /// refreshed on each of these events.
        /// </summary>
        private void SimpleErrorMessage_Load(object sender, EventArgs e)
        {
            this.UpdateData();
        }

        private void SimpleErrorMessage_VisibleChanged(object sender, EventArgs e)
        {
            this.UpdateData();
        }

        /// <summary>
        /// Only UserSpecifiedError is handled here. The label shows the SetData message or the
        /// connection fallback. The link is hidden when the brand hides links or no link id was
        /// given; otherwise it shows the SetData text or the troubleshooting default. FixDimensions
        /// then resizes; since it moves Left only by a width change, repeated calls with unchanged
        /// content leave the form in place.
        /// </summary>
        private void UpdateData()
        {
            if (this._thisError == SimpleError.UserSpecifiedError)
            {
                if (string.IsNullOrEmpty(this._GeneralData))
                {
                    this.lblSubscribeInfo.Text = GHelper.GetResourceString("RESTORE_ERR_FAILED_CONNECTION", true);
                }
                else
                {
                    this.lblSubscribeInfo.Text = this._GeneralData;
                }
                if ((Settings.GetInstance().IsPolar() && this._thisError == SimpleError.PolarBuyDevices))
                {
                    lnkSubscribe.Visible = true;
                }
                else if (!Settings.GetInstance().IsShowLinkForBrand())
                {
                    lnkSubscribe.Visible = false;
                }
                else if (this._linkID == LinkBuilder.LINK_DALVONIA2_UNSPECIFIED)
                {
                    lnkSubscribe.Visible = false; //No specific link for this...
                }
                else
                {
                    // An empty link text falls back to the troubleshooting resource text.
                    if (string.IsNullOrEmpty(this._LinkText))
                    {
                        this.lnkSubscribe.Text = GHelper.GetResourceString("IDS_LNK_TROUBLESHOOT_CONNECTION", true);
                    }
                    else
                    {
                        this.lnkSubscribe.Text = this._LinkText;
                    }
                    this.lnkSubscribe.Visible = (this._thisError != SimpleError.SQLException);
                }
                this.FixDimensions();
            }
        }

        private void SimpleErrorMessage_Activated(object sender, EventArgs e)
        {
            this.UpdateData();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            // The theme handler is removed whatever the disposing flag is.
            ThemeLoader.ThemeChanged -= this.OnThemeChanged;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. The OK panel, link, warning image and label sit inside
        /// pnlSubscriptionError, while the Retry/Cancel panel and the selectable text box are
        /// direct children of the form, so their coordinates are relative to the form. The label
        /// and text box are limited to 520 pixels wide, which caps the widths FixDimensions
        /// measures.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SimpleErrorMessage));
            this.pnlSubscriptionError = new Panel();
            this.pnlOk = new Panel();
            this.btnOk = new Button();
            this.lnkSubscribe = new LinkLabel();
            this.ImgWarningSubscription = new PictureBox();
            this.lblSubscribeInfo = new Label();
            this.pnlRetryCancel = new Panel();
            this.btnCancel = new Button();
            this.btnRetry = new Button();
            this.txtErrorSelectable = new TextBox();
            this.pnlSubscriptionError.SuspendLayout();
            this.pnlOk.SuspendLayout();
            ((ISupportInitialize)(this.ImgWarningSubscription)).BeginInit();
            this.pnlRetryCancel.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlSubscriptionError
            // 
            this.pnlSubscriptionError.BackColor = Color.White;
            this.pnlSubscriptionError.Controls.Add(this.pnlOk);
            this.pnlSubscriptionError.Controls.Add(this.lnkSubscribe);
            this.pnlSubscriptionError.Controls.Add(this.ImgWarningSubscription);
            this.pnlSubscriptionError.Controls.Add(this.lblSubscribeInfo);
            this.pnlSubscriptionError.Location = new Point(64, 56);
            this.pnlSubscriptionError.Name = "pnlSubscriptionError";
            this.pnlSubscriptionError.Size = new Size(625, 190);
            this.pnlSubscriptionError.TabIndex = 1;
            // 
            // pnlOk
            // 
            this.pnlOk.Controls.Add(this.btnOk);
            this.pnlOk.Location = new Point(212, 130);
            this.pnlOk.Name = "pnlOk";
            this.pnlOk.Size = new Size(200, 50);
            this.pnlOk.TabIndex = 2;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = AnchorStyles.Bottom;
            this.btnOk.BackColor = Color.FromArgb(0, 114, 198);
            this.btnOk.Cursor = Cursors.Hand;
            this.btnOk.FlatAppearance.BorderSize = 0;
            this.btnOk.FlatAppearance.MouseDownBackColor = Color.FromArgb(0, 114, 198);
            this.btnOk.FlatAppearance.MouseOverBackColor = Color.FromArgb(43, 144, 219);
            this.btnOk.FlatStyle = FlatStyle.Flat;
            this.btnOk.Font = new Font("Arial", 10F);
            this.btnOk.ForeColor = Color.White;
            this.btnOk.Location = new Point(40, 5);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(130, 40);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "Ok";
            this.btnOk.UseVisualStyleBackColor = false;
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            // 
            // lnkSubscribe
            // 
            this.lnkSubscribe.ActiveLinkColor = Color.FromArgb(43, 144, 219);
            this.lnkSubscribe.AutoSize = true;
            this.lnkSubscribe.Font = new Font("Arial", 9F);
            this.lnkSubscribe.LinkBehavior = LinkBehavior.HoverUnderline;
            this.lnkSubscribe.LinkColor = Color.FromArgb(0, 114, 198);
            this.lnkSubscribe.Location = new Point(235, 96);
            this.lnkSubscribe.Name = "lnkSubscribe";
            this.lnkSubscribe.Size = new Size(133, 15);
            this.lnkSubscribe.TabIndex = 3;
            this.lnkSubscribe.TabStop = true;
            this.lnkSubscribe.Text = "Click here to subscribe";
            this.lnkSubscribe.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkSubscribe_LinkClicked);
            // 
            // ImgWarningSubscription
            // 
            this.ImgWarningSubscription.BackColor = Color.Transparent;
            this.ImgWarningSubscription.BackgroundImageLayout = ImageLayout.Center;
            this.ImgWarningSubscription.Location = new Point(20, 12);
            this.ImgWarningSubscription.Name = "ImgWarningSubscription";
            this.ImgWarningSubscription.Size = new Size(60, 60);
            this.ImgWarningSubscription.SizeMode = PictureBoxSizeMode.Zoom;
            this.ImgWarningSubscription.TabIndex = 1;
            this.ImgWarningSubscription.TabStop = false;
            // 
            // lblSubscribeInfo
            // 
            this.lblSubscribeInfo.AutoSize = true;
            this.lblSubscribeInfo.Font = new Font("Arial", 10F);
            this.lblSubscribeInfo.ForeColor = Color.FromArgb(51, 51, 51);
            this.lblSubscribeInfo.Location = new Point(88, 17);
            this.lblSubscribeInfo.MaximumSize = new Size(520, 0);
            this.lblSubscribeInfo.Name = "lblSubscribeInfo";
            this.lblSubscribeInfo.Size = new Size(518, 48);
            this.lblSubscribeInfo.TabIndex = 0;
            this.lblSubscribeInfo.Text = "Unfortunately, either your email is not registered on the Dalvonia free invitation list or your turn has not arrived yet.\r\nIf you haven't registered your email to our invitation list, please go to:";
            this.lblSubscribeInfo.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pnlRetryCancel
            // 
            this.pnlRetryCancel.BackColor = Color.White;
            this.pnlRetryCancel.Controls.Add(this.btnCancel);
            this.pnlRetryCancel.Controls.Add(this.btnRetry);
            this.pnlRetryCancel.Location = new Point(280, 312);
            this.pnlRetryCancel.Name = "pnlRetryCancel";
            this.pnlRetryCancel.Size = new Size(330, 50);
            this.pnlRetryCancel.TabIndex = 3;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = AnchorStyles.Bottom;
            this.btnCancel.BackColor = Color.FromArgb(0, 114, 198);
            this.btnCancel.Cursor = Cursors.Hand;
            this.btnCancel.FlatAppearance.BorderSize = 0;
            this.btnCancel.FlatAppearance.MouseDownBackColor = Color.FromArgb(0, 114, 198);
            this.btnCancel.FlatAppearance.MouseOverBackColor = Color.FromArgb(43, 144, 219);
            this.btnCancel.FlatStyle = FlatStyle.Flat;
            this.btnCancel.Font = new Font("Arial", 10F);
            this.btnCancel.ForeColor = Color.White;
            this.btnCancel.Location = new Point(180, 5);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(130, 40);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = false;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // btnRetry
            // 
            this.btnRetry.Anchor = AnchorStyles.Bottom;
            this.btnRetry.BackColor = Color.FromArgb(0, 114, 198);
            this.btnRetry.Cursor = Cursors.Hand;
            this.btnRetry.FlatAppearance.BorderSize = 0;
            this.btnRetry.FlatAppearance.MouseDownBackColor = Color.FromArgb(0, 114, 198);
            this.btnRetry.FlatAppearance.MouseOverBackColor = Color.FromArgb(43, 144, 219);
            this.btnRetry.FlatStyle = FlatStyle.Flat;
            this.btnRetry.Font = new Font("Arial", 10F);
            this.btnRetry.ForeColor = Color.White;
            this.btnRetry.Location = new Point(20, 5);
            this.btnRetry.Name = "btnRetry";
            this.btnRetry.Size = new Size(130, 40);
            this.btnRetry.TabIndex = 2;
            this.btnRetry.Text = "Retry";
            this.btnRetry.UseVisualStyleBackColor = false;
            this.btnRetry.Click += new EventHandler(this.btnRetry_Click);
            // 
            // txtErrorSelectable
            // 
            this.txtErrorSelectable.BorderStyle = BorderStyle.None;
            this.txtErrorSelectable.Font = new Font("Arial", 10F);
            this.txtErrorSelectable.Location = new Point(155, 380);
            this.txtErrorSelectable.MaximumSize = new Size(520, 0);
            this.txtErrorSelectable.Multiline = true;
            this.txtErrorSelectable.Name = "txtErrorSelectable";
            this.txtErrorSelectable.Size = new Size(520, 0);
            this.txtErrorSelectable.TabIndex = 4;
            this.txtErrorSelectable.Text = "Unfortunately, either your email is not registered on the Dalvonia free invitation list or your turn has not arrived yet.";
            // 
            // SimpleErrorMessage
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.ClientSize = new Size(781, 590);
            this.Controls.Add(this.txtErrorSelectable);
            this.Controls.Add(this.pnlRetryCancel);
            this.Controls.Add(this.pnlSubscriptionError);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SimpleErrorMessage";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "Dalvonia";
            this.Activated += new EventHandler(this.SimpleErrorMessage_Activated);
            this.Load += new EventHandler(this.SimpleErrorMessage_Load);
            this.Shown += new EventHandler(this.SimpleErrorMessage_Shown);
            this.VisibleChanged += new EventHandler(this.SimpleErrorMessage_VisibleChanged);
            this.pnlSubscriptionError.ResumeLayout(false);
            this.pnlSubscriptionError.PerformLayout();
            this.pnlOk.ResumeLayout(false);
            ((ISupportInitialize)(this.ImgWarningSubscription)).EndInit();
            this.pnlRetryCancel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
