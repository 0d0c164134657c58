/*
 * Holds the state and theming code for a multi-page restore window: a sign-in page, a file
 * browser, restore options, progress and finish pages, and SQL database restore pages. The fields
 * link these pages together. They hold worker threads and placeholder threads, delegates for
 * moving between working and idle states, timers, countdown and reset events, unsigned progress
 * counters, and the WinForms controls of each page. Win32 imports support DPI awareness, bringing
 * the window to the front and dragging it by its top region. The two colour methods read theme
 * colours from ThemeLoader and set them on controls that must already exist when they run.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using QuavaNix;
using System.Runtime.InteropServices;
using ZetaLongPaths;
using Dalvonia.Theme;

#pragma warning disable 612
#pragma warning disable 618
namespace Dalvonia
{
    public partial class RestoreForm : Form
    {
 

        #region Delegate declaration

        SwitchToAuthenticationWorkingStateDelegate _delSwichAuthWork;
        SwitchToAuthenticationIdleStateDelegate _delSwichAuthIdle;

        #endregion

        #region Declarations

        /// <summary>
        /// Starts as a new MachineItem rather than null, so code that reads the current machine
        /// before one is chosen gets an empty item instead of a NullReferenceException.
        /// </summary>
        private Restore.BrowserManage.MachineItem _CurrentMachine = new Restore.BrowserManage.MachineItem();
        private bool ManualCheck = false;
        bool wait = true;
        bool AutoCheck = false;
        /// <summary>
        /// SortOrder.None is the WinForms value for "no sort", so the list begins in the order its
        /// items were added.
        /// </summary>
        SortOrder sorting = SortOrder.None;

        /// <summary>
        /// Both flags start false. Deleted items stay hidden until _bShowDeleted is set, and the
        /// current path is not treated as cold storage until _bIsColdStorageCurrentPath is set.
        /// </summary>
        bool _bIsColdStorageCurrentPath = false;

        bool _bShowDeleted = false;

        #region Threads

        Thread _FetchFilesthread;
        Thread _GetMachinesThread;
        Thread _ServerURLThread;
        Thread _tsortThread;
        #endregion Threads
        SetBrowserWorkingStateDelegate _delSetBrowseWork;
        SetBrowseIdleStateDelegate _delSetBrowseIdel;

        JalteTra.Logger _RestoreLogger;

        /// <summary>
        /// Static, so GetNodes.GetSettings() runs once when the type is initialised and every
        /// RestoreForm shares the result. If that call throws, the runtime wraps it in a
        /// TypeInitializationException and the type can no longer be used.
        /// </summary>
        private static Settings _settingsObj = GetNodes.GetSettings();

        /// <summary>
        /// Static initialisers run before instance field initialisers, so _settingsObj is already
        /// set when this reads it. The bool is copied once per instance, and a later change to
        /// EnableLanManualPath does not reach a form that already exists.
        /// </summary>
        bool sRestoreHybridCredentialsEnabled = _settingsObj.Nodes.EnableLanManualPath;


        /// <summary>
        /// Starts false. As a plain bool it carries no pause state from earlier restores into a new
        /// form.
        /// </summary>
        bool _bIsBackupPausedByRestore = false;
        RestoreForm _ThisForm;

        RefreshStateDelegate _delRefresh;

        bool _bIsNetBookMode = false;

        RestorePreset _backupContinueOpts;
        int LastValue = 0;
        /// <summary>
        /// Public static, so every RestoreForm and any other class share this one Size. A value
        /// written by one instance is seen by all the others.
        /// </summary>
        public static Size newArea;
        /// <summary>
        /// The scroll bar flags and the two adjusted flags below all start false. The ScrollBar
        /// fields stay null until something assigns them.
        /// </summary>
        bool _bVScrollBarAdded = false;
        bool _bHScrollBarAdded = false;

        ScrollBar vScrollBarMain;
        ScrollBar hScrollBarMain;

        private bool _FormHeightAdjusted = false;
        private bool _FormWidthAdjusted = false;

        /// <summary>
        /// Null until a timer is created. Code that stops or disposes it has to handle the case
        /// where it was never made.
        /// </summary>
        System.Timers.Timer _tWorkingAreaCheck = null;

        /// <summary>
        /// 0x000F is the Win32 WM_PAINT message number. Window procedure code compares incoming
        /// message ids against it.
        /// </summary>
        const int WmPaint = 0x000F;

        #region Restore files - local variables
        GetFilesAndFolders.UserInfo _UserInfo;       


        Pages _CurrentPage;

        bool bIsRemoteRestore = false;

        int _breadCrumbSpeed;


        /// <summary>
        /// Component container in the WinForms designer style; the fields after it are the controls
        /// of all the pages that this partial class switches between.
        /// </summary>
        private IContainer components;
        ColumnHeader _Name;
        ColumnHeader Date;
        ColumnHeader _Size;
        ImageList CheckStates;
        DalvoniaListViewLib.MyListView myListView1;
        ComboBox MachinesCBox;
        Panel panelAuth;
        Label lblRestoreTitleAuth;
        Panel panelBrowse;
        Button btnRefresh;
        Panel panelNavServer;
        TextBox txtPassword;
        Label lblPassword;
        TextBox txtUserName;
        Label lblUserName;
        Button btnLogin;
        Button btnSignInDiff;
        Panel panelOptions;
        Panel panelResOptReplaceExpandable;
        Label LblRestoreOptions;
        Panel panelRestoreOptionsLocation;
        Label lblRestoreLocation;
        Button btnBrowse;
        TextBox txtBoxAlteranteLoc;
        RadioButton rbRestoreOriginal;
        RadioButton rbRestoreAlternateLocation;
        Label lblReplaceOptions;
        RadioButton rbAlwaysReplace;
        RadioButton rbDontReplace;
        RadioButton rbNewOnly;
        Label lblReplaceFileInfo;
        Button btnRestoreViewNext;
        Panel pnlBrowseFooter;
        Panel pnlBrowseHeader;
        Panel pnlOptionsFooter;
        Button btnRestoreOptionsBack;
        Button btnRestoreOptionsNext;
        FolderBrowserDialog folderBrowserDialog1;
        Panel pnlAuthFooter;
        Panel pnlAuthHeader;
        Panel panelRestoreProgress;
        Button btnAbortRestore;
        Panel panelProgressContainer;
        Panel panelProgressBarInner;
        Panel panelProgressBar;
        Panel panelAuthControls;
        Panel ColorBandAuth;
        Button btnAuthBack;
        Label lblSignIn;
        TransparentLabel lblRestoreProgress;
        Label lblComputerName;
        Panel pnlBrowseAccent;
        Label lblRestoreTitleBrowse;
        Panel pnlOptionsHeader;
        Label lblRestoreOptionsTitle;
        Panel pnlOptionsAccent;
        Label lblNoItems;
        Panel panel9;
        Label lblFailedCount;
        Label lblFailedCountTitle;
        Label lblRestoreSpeed;
        Label lblRestoreSpeedTitle;
        Label lblRestoreSize;
        Label lblRestoreSizeTitle;
        Label lblRestoredFilesCount;
        Label lblRestoredCountTitle;
        Label lblFileNameStatus;
        Label lblRestoreStatusTitle;
        Panel pnlProgressFooter;
        Panel pnlProgressHeader;
        Label lblPanelProgressRestoreTitle;
        Panel pnlProgressAccent;
        Panel panelRestoreFinished;
        Panel panel14;
        Label lblRestoreFinishedFailed;
        Label lblRestoreFinishedFailedTitle;
        Label lblRestoreFinishedSpeed;
        Label lblRestoreFinishedSpeedTitle;
        Label lblRestoreFinishedSize;
        Label lblRestoreFinishedSizeTitle;
        Label lblRestoreFinishedRestored;
        Label lblRestoreFinishedRestoredTitle;
        Label lblRestoreFinishedState;
        Label lblRestoreFinishedStatusTitle;
        Panel pnlFinishFooter;
        Panel pnlFinishHeader;
        Label lblRestoreFinishedPanelTitle;
        Panel pnlFinishAccent;
        Panel panel18;
        Panel panalFinishProgBarContainer;
        TransparentLabel lblFinishProgressPercent;
        Panel panelFinishProgBar;
        ToolTip RestoreTip;
        Button btnRestoreOptionExpand;
        Button btnFinish;
        LinkLabel lnkSelectAll;
        LinkLabel lnkClearAll;
        Panel pnlNavContainer;
        Panel pnlRight;
        Panel pnlLeft;
        Button btnBrowserClose;
        Button btnShowLog;
        PictureBox ImgRightBar;
        PictureBox imgLeftCrumb;
        CheckBox ckbShowDeleted;
        PictureBox ImgRunningLoader;
        ColumnHeader _versions;
        Panel panel19;
        DateTimePicker dateTimePickTo;
        DateTimePicker dateTimePickFrom;
        CheckBox ckbEnableDateRange;
        Label lblDateRangeTitle;
        CheckBox ckbRangeTo;
        CheckBox ckbRangeFrom;
        CheckBox ckbMultiThread;
        Button btnHybridChange;
        CheckBox ckbResOptHybrid;
        RadioButton rdbUseLastBackupDate;
        RadioButton rdbUseLastModDate;
        Panel pnlSettingsLoader;
        Panel panel13;
        PictureBox ImgLoader;
        Panel pnlRestoreType;
        Panel pnlRestoreTypeHeader;
        Panel ColorBandRestoreType;
        Label lblRestoreTypeTitle;
        Panel pnlRestoreTypeFooter;
        Button btnRestoreTypeClose;
        Button btnRestoreTypeSQL;
        Button btnRestoreTypeFiles;
        Label lblRestoreType;
        Panel pnlSQLRestore;
        Panel pnlSQLRestoreFooter;
        Panel pnlSQLRestoreHeader;
        Panel ColorBandSQLRestore;
        Label lblSQLRestoreTitle;
        DataGridView dgvDatabases;
        Button btnSQLRestoreNext;
        Button btnSQLRestoreBack;
        TextBox lblSQLDBTitle;
        Button btnRefresh2;
        Label lblPCName;
        ComboBox cmbMachines;
        Panel pnlSQLLoader;
        Panel panel1;
        PictureBox imgSQLLoader;
        Panel pnlSQLRestoreOptions;
        Panel pnlSQLRestoreOptionsFooter;
        Button btnSQLRestoreOptionsBack;
        Button btnSQLRestoreOptionsDone;
        Panel pnlSQLRestoreOptionsHeader;
        Panel ColorBandSQLRestoreOptions;
        Label lblSQLRestoreOptionsTitle;
        Button btnBrowseStandbyFile;
        TextBox txtBoxStandbyFile;
        Label lblStandby;
        ComboBox cmbRecoveryState;
        Label lblRecoveryState;
        CheckBox ckbSQLRestrict;
        CheckBox ckbSQLPreserve;
        CheckBox ckbSQLOverwrite;
        Label lblSQLRestoreOptions;
        Button btnBrowseBackupFile;
        TextBox txtBoxBackupFile;
        Label lblBackupFile;
        CheckBox ckbTaillogNoRecovery;
        CheckBox ckbTaillogRestore;
        Label lblTaillogBackup;
        Label label1;
        Label lblDLocation;
        CheckBox ckbDeleteAfterRestore;
        Label lblSeparator;
        ComboBox cmbLocalDrivesRestore;
        Panel pnlSQLOptionsLoader;
        Panel panel2;
        PictureBox pictureBox1;
        Label lblOR;
        LinkLabel lnkForgetPasswordRestore;
        PictureBox ImgSignInLoaderRestore;
        Button btnGoogleSignin;
        Button btnFacebook;
        Panel pnlSocialMediaRestore;
        Label lblSocialMediaRestore;
        Label lblManualPathRestore;
        TextBox txtManualPathRestore;
        RadioButton rbManualPathRestore;
        RadioButton rbLocalPathRestore;
        TextBox txtResOptHybridPath;
        Button btnRemoveItemSelected;
        Button btnAddItemSelected;
        DalvoniaListViewLib.MyListView myListView2;
        ColumnHeader Path;
        Label lblSelectedNoItems;
        Panel panel3;
        /// <summary>
        /// Both flags start false. A new form therefore reports neither a successful
        /// restore-and-continue nor a version restore until code sets them.
        /// </summary>
        RestoreWorkers _restoreWorker;
        bool _restoreAndContinueSuccess = false;
        bool IsVersionRestore = false;
        FileVersion _fileVersion;
        /// <summary>
        /// Default tint for the options expand button when nothing else has been assigned.
        /// </summary>
        Color _expandButtonColor = Color.LightGray;

        #endregion

        #region Delegate declaration

        ShowOriginalDestinationRootErrorDelegate _delRootError;

        #endregion

        #region The Threads

        //Main thread that will call the population functions
        //and finalize the restore
        Thread _startPopulationThread = new Thread(new ThreadStart(DummyFunction));
        //Our download feeder thread
        Thread _downloadFeederThread = new Thread(new ThreadStart(DummyFunction));

        //thread to check cold storage list
        Thread _csListCheckThread = new Thread(new ThreadStart(DummyFunction));
        Thread _SQLRestoreThread = new Thread(new ThreadStart(DummyFunction));

        //Events that block the downloaders and the feeder
        GCountdownEvent _downloadBatchEvent = new GCountdownEvent(0);
        GCountdownEvent _restoreFinishEvent = new GCountdownEvent(0);
        /// <summary>
        /// Created non-signalled, so any thread that calls WaitOne blocks until Set is called. It
        /// stays signalled after that until Reset.
        /// </summary>
        ManualResetEvent _sendCompleteResponse = new ManualResetEvent(false);

        DownloadHandler _downloadHandler;
        ColdStorageListCompleteHandler _csListCompHandler;

        /// <summary>
        /// Starts false, which means the form is not closing.
        /// </summary>
        bool _bFormClosing = false;
        /// <summary>
        /// Same unstarted placeholder pattern as the threads above.
        /// </summary>
        Thread _startRestoreThread = new Thread(new ThreadStart(DummyFunction));

        /// <summary>
        /// Unsigned 64-bit byte counters that start at zero. The unsigned type keeps large restore
        /// sizes in range but cannot hold negative values.
        /// </summary>
        ulong _currentDownloadBytes;
        ulong _currentCopyBytes;
        ulong _currentDBRestoredBytes;

        //restore progress values
        ulong _totalItemsFinished = 0;
        ulong _totalSizeProcessed = 0;
        ulong _totalFailedCount = 0;
        ulong _totalFilesCount = 0;
        ulong _totalRestoreSize = 0;
        ulong _downloadSpeed = 0;

        RestoreProgress _progressSet;
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread when no SynchronizingObject
        /// is set. Handlers for these three timers must marshal to the UI thread before they touch
        /// controls.
        /// </summary>
        System.Timers.Timer _coldStorageListCheckTimer;

        System.Timers.Timer _retryTimer;

        System.Timers.Timer _abortFilesTimer;

        /// <summary>
        /// Both report flags start false, so neither a start report nor a stop report counts as
        /// sent for a new form.
        /// </summary>
        bool _startReportSent;
        bool _stopReportSent;

        /// <summary>
        /// Left null until assigned, unlike the placeholder threads above.
        /// </summary>
        Thread _statusReportThread;

        /// <summary>
        /// Starts false, so the cold storage job does not count as aborted yet.
        /// </summary>
        bool _bIsCSJobAlreadyAborted = false;
        #endregion

        /// <summary>
        /// isPopulating starts false and _nLastCount starts at 0 before any population runs.
        /// </summary>
        private bool isPopulating = false;
        private int _nLastCount = 0;

        //Safe error
        Forms.SimpleErrorMessage _simpleMsg = null;
        /// <summary>
        /// Both message form fields start null. Code that shows or closes them must create them
        /// first or test for null.
        /// </summary>
        Forms.SimpleErrorMessage _RstMsg = null;

        //NonBlockDel
        ShowNonBlockDel _nonBlockDel;

        HideNonBlock _nonBlockHideDel;

        /// <summary>
        /// Cold storage state starts as not idle, with no consecutive list retries and no items
        /// received.
        /// </summary>
        bool _isColdStorageIdle = false;

        int _nConsecutiveListRetries = 0;

        /// <summary>
        /// Signed 64-bit count that starts at zero.
        /// </summary>
        long _ncdownloadCount = 0;

        bool _isAnyCSItemReceived = false;

        /// <summary>
        /// Unstarted placeholder, like the other DummyFunction threads.
        /// </summary>
        Thread _downloadThread = new Thread(new ThreadStart(DummyFunction));

        //Delegate
        ShowLogDelegate _delShowLog;

        /// <summary>
        /// Starts false, so population does not count as aborted.
        /// </summary>
        bool _bPopulationAborted = false;

        FinalizeRestoreDelegate _delFinalize;

        /// <summary>
        /// Start at zero. As long values they can hold counts and byte sizes past the int range.
        /// </summary>
        long _stopReportCount = 0;
        long _stopReportSize = 0;

        /// <summary>
        /// Null until created, like the other timers in this class.
        /// </summary>
        System.Timers.Timer _finTimer;

        //Force close delegate
        public ForceCloseUIDel DelForceClose;

        bool IsLocal;
        #endregion Declarations

        #region

        #region SQLRestore Declarations

        /// <summary>
        /// An empty array rather than null, so Length is 0 and a foreach over it does nothing
        /// before any server names are loaded.
        /// </summary>
        private string[] sqlServerNames = new string[0];

        #region Delegate declaration

        SetSQLOptionsBrowserWorkingStateDelegate _delSetSQLOptionsBrowseWork;
        SetSQLOptionsBrowseIdleStateDelegate _delSetSQLOptionsBrowseIdel;


        #endregion

        /// <summary>
        /// Form for enabling / disabling authentication, which registers SQL Server Instance from the source machine.
        /// </summary>
        protected Forms.SQLRunNow.ServerAuthentication dlgAuthentication = null;
        /// <summary>
        /// Holds the default DialogResult.None until the authentication dialog returns a result.
        /// </summary>
        System.Windows.Forms.DialogResult authDialogResult;

        #region Threads


        Thread _GetSQLMachinesThread;
        Thread _SQLServerURLThread;

        #endregion Threads


        /// <summary>
        /// The SQL pages use a separate current machine from the file browser's _CurrentMachine. It
        /// also starts as a new item rather than null.
        /// </summary>
        Restore.SQLBrowserManager.MachineItem _SQLCurrentMachine = new Restore.SQLBrowserManager.MachineItem();

        SetSQLBrowserWorkingStateDelegate _delSetSQLBrowseWork;
        SetSQLBrowseIdleStateDelegate _delSetSQLBrowseIdel;


        Thread _FetchDatabasesThread;
        Thread _FetchBackupTypesThread;


        /// <summary>
        /// Starts false, so the SQL path is not treated as cold storage until it is set.
        /// </summary>
        bool _bSQLIsColdStorageCurrentPath = false;



        /// <summary>
        /// Column objects for dgvDatabases. The Select column holds a checkbox per database row and
        /// Timeline holds a link cell per row.
        /// </summary>
        DataGridViewCheckBoxColumn Select;
        DataGridViewTextBoxColumn DatabaseName;
        DataGridViewTextBoxColumn LastBackup;
        DataGridViewTextBoxColumn SelectedTime;
        DataGridViewLinkColumn Timeline;
        DataGridViewTextBoxColumn JobID;
        DataGridViewTextBoxColumn Index;

        /// <summary>
        /// Public static, so every RestoreForm and any other class share one selected database name
        /// and index. A second form overwrites the values the first one set.
        /// </summary>
        public static string dbName;
        public static int DBIndex;

        /// <summary>
        /// Static DateTime fields start at DateTime.MinValue until a backup date is assigned.
        /// </summary>
        public static DateTime lastBackupDate;
        public static DateTime selectedBackupDate;

        /// <summary>
        /// Nullable, so null marks that no timeline index has been chosen. A plain int could only
        /// use 0 as the unset value, and 0 can be a real index.
        /// </summary>
        public int? TimeLineIndex;

        #endregion
        #endregion


        #region Live Notification Popup Click
        /// <summary>
        /// Fields for tracking a mouse drag on the notification popup. _beginTrace starts false and
        /// the three Y positions start at 0.
        /// </summary>
        bool _beginTrace = false;

        int nLastY = 0, nFirstY = 0, nFirstMouseY = 0;
        #endregion Live Notification Popup Click

        #region SetDPI Aware
        /// <summary>
        /// Sets the process dpi aware for high dpi displays.
        /// </summary>
        /// <returns>bool.</returns>
        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        /// <summary>
        /// Safely setting the process DPI awareness of the client for newer window versions as well as compatibility for older ones.
        /// </summary>
        /// <param name="value">The DPI supporting value of the client</param>
        /// <returns>boolean</returns>
        [DllImport("shcore.dll")]
        private static extern int SetProcessDpiAwareness(ProcessDPIAwareness value);
        #endregion SetDPI Aware

        #region SetWinForegrownd

        /// <summary>
        /// Win32 call that asks Windows to bring the given window to the foreground and activate
        /// it. Windows can refuse the request, and then the call returns false.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);


        #endregion SetWinForeground

        #region Draggable via top bar

        /// <summary>
        /// Default window procedure. Passing it a message makes Windows handle that message in the
        /// default way.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr DefWindowProc(IntPtr hWnd, uint uMsg, UIntPtr wParam, IntPtr lParam);

        /// <summary>
        /// 0x0112 is the Win32 WM_SYSCOMMAND message. Windows treats its command argument as a
        /// system menu action on the window.
        /// </summary>
        private const uint WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// Command value sent with WM_SYSCOMMAND for dragging the window.
        /// </summary>
        private const uint MOUSE_MOVE = 0xF012;

        //to drag the window when you click on the top region (not the control bar)
        [DllImport("user32.dll")]
        private static extern bool ReleaseCapture(IntPtr hwnd);

        /// <summary>
        /// Win32 SendMessage does not return until the target window has processed the message.
        /// </summary>
        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        public static extern int SendMessage(IntPtr hwnd, uint Msg, int wParam, int lParam);

        /// <summary>
        /// WM_NCLBUTTONDOWN (0xA1) reports a left-button press in the non-client area. Sending it
        /// with HT_CAPTION (2) makes Windows act as if the title bar was pressed and start a normal
        /// window move. Mouse capture is usually released first so Windows can take over the drag.
        /// </summary>
        private const int WM_NCLBUTTONDOWN = 0xA1;
        public const int HT_CAPTION = 0x02;

        #endregion Draggable via top bar
        #region Restore files - local variables

        #region RestoreFiles_LoadColor

        /// <summary>
        /// Looks up each colour through ThemeLoader.GetColor by ColorIds and sets it on the sign-in
        /// page controls. It must run after the controls are created, because any control field
        /// that is still null throws a NullReferenceException here. Each assignment is a separate
        /// GetColor call, so the page shows whatever the theme returns at that moment. Calling it
        /// again after a theme change simply overwrites the old colours.
        /// </summary>
        void LoadAuthenticationColors()
        {
            // The pane and the labels on it get the same GroupPaneBackgroundColor and
            // PaneFontColor, so the labels blend into the pane behind them.
            panelAuth.BackColor = ThemeLoader.GetColor(ColorIds.GroupPaneBackgroundColor);
            panelAuth.ForeColor = ThemeLoader.GetColor(ColorIds.PaneFontColor);
            lblSignIn.BackColor = ThemeLoader.GetColor(ColorIds.GroupPaneBackgroundColor);
            lblSignIn.ForeColor = ThemeLoader.GetColor(ColorIds.PaneFontColor);
            panelAuthControls.BackColor = ThemeLoader.GetColor(ColorIds.GroupPaneBackgroundColor);
            panelAuthControls.ForeColor = ThemeLoader.GetColor(ColorIds.PaneFontColor);
            lblUserName.BackColor = ThemeLoader.GetColor(ColorIds.GroupPaneBackgroundColor);
            lblUserName.ForeColor = ThemeLoader.GetColor(ColorIds.PaneFontColor);
            lblPassword.BackColor = ThemeLoader.GetColor(ColorIds.GroupPaneBackgroundColor);
            lblPassword.ForeColor = ThemeLoader.GetColor(ColorIds.PaneFontColor);

            pnlSocialMediaRestore.BackColor = ThemeLoader.GetColor(ColorIds.GroupPaneBackgroundColor);
            pnlSocialMediaRestore.ForeColor = ThemeLoader.GetColor(ColorIds.PaneFontColor);
            lblSocialMediaRestore.BackColor = ThemeLoader.GetColor(ColorIds.GroupPaneBackgroundColor);
            lblSocialMediaRestore.ForeColor = ThemeLoader.GetColor(ColorIds.PaneFontColor);

            pnlAuthHeader.BackColor = ThemeLoader.GetColor(ColorIds.AuthHeaderColor);
            lblRestoreTitleAuth.ForeColor = ThemeLoader.GetColor(ColorIds.CaptionFontColor);
            ColorBandAuth.BackColor = ThemeLoader.GetColor(ColorIds.RestoreBackupBar);
            // FlatAppearance colours only show when the button's FlatStyle is Flat. This code does
            // not set FlatStyle, so the hover and press colours depend on how the buttons were set
            // up elsewhere.
            btnLogin.BackColor = ThemeLoader.GetColor(ColorIds.ButtonNormalColor);
            btnLogin.ForeColor = ThemeLoader.GetColor(ColorIds.ButtonForeColor);
            btnLogin.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.RestoreBtnMouseOver);
            btnLogin.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.RestoreBtnMouseDown);
            pnlAuthFooter.BackColor = ThemeLoader.GetColor(ColorIds.RestoreFooterPane);
            // The back button's press colour equals the footer's own RestoreFooterPane colour. For
            // example, when the footer is dark grey, pressing the button shows dark grey, so while
            // held the button blends into the footer instead of showing a separate highlight.
            btnAuthBack.ForeColor = ThemeLoader.GetColor(ColorIds.CFontColorPathDate);
            btnAuthBack.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.BackupBtnOver);
            btnAuthBack.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.RestoreFooterPane);

        }

        /// <summary>
        /// Applies theme colours to the browse page header, footer, machine picker, navigation
        /// panels and both list views. The controls must already exist, as in
        /// LoadAuthenticationColors. This method also sets MachinesCBox.FlatStyle, so the combo box
        /// draws flat with the themed colours.
        /// </summary>
        void LoadBrowseColors()
        {
            pnlBrowseHeader.BackColor = ThemeLoader.GetColor(ColorIds.AuthHeaderColor);
            lblRestoreTitleBrowse.ForeColor = ThemeLoader.GetColor(ColorIds.CaptionFontColor);
            pnlBrowseAccent.BackColor = ThemeLoader.GetColor(ColorIds.RestoreBackupBar);
            // The settings loader panel takes the accent bar colour instead of the pane colour, so
            // it stands out from the page like the header accent does.
            pnlSettingsLoader.BackColor = ThemeLoader.GetColor(ColorIds.RestoreBackupBar);

            btnSignInDiff.BackColor = ThemeLoader.GetColor(ColorIds.ButtonNormalColor);
            btnSignInDiff.ForeColor = ThemeLoader.GetColor(ColorIds.ButtonForeColor);
            btnSignInDiff.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.RestoreBtnMouseOver);
            btnSignInDiff.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.RestoreBtnMouseDown);
            // The close and next buttons follow the same footer pattern as the sign-in back
            // button: their press colour equals the footer colour, so they blend into it while
            // pressed.
            pnlBrowseFooter.BackColor = ThemeLoader.GetColor(ColorIds.RestoreFooterPane);
            btnBrowserClose.ForeColor = ThemeLoader.GetColor(ColorIds.CFontColorPathDate);
            btnBrowserClose.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.BackupBtnOver);
            btnBrowserClose.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.RestoreFooterPane);
            btnRestoreViewNext.ForeColor = ThemeLoader.GetColor(ColorIds.CFontColorPathDate);
            btnRestoreViewNext.FlatAppearance.MouseOverBackColor = ThemeLoader.GetColor(ColorIds.BackupBtnOver);
            btnRestoreViewNext.FlatAppearance.MouseDownBackColor = ThemeLoader.GetColor(ColorIds.RestoreFooterPane);

            panelBrowse.BackColor = ThemeLoader.GetColor(ColorIds.GroupPaneBackgroundColor);
            panelBrowse.ForeColor = ThemeLoader.GetColor(ColorIds.PaneFontColor);
            lblComputerName.BackColor = ThemeLoader.GetColor(ColorIds.GroupPaneBackgroundColor);
            lblComputerName.ForeColor = ThemeLoader.GetColor(ColorIds.PaneFontColor);
            // The machine picker uses TextBoxBackgroundColor with MainCaptionOver text, not the
            // pane colours used by the labels around it.
            MachinesCBox.BackColor = ThemeLoader.GetColor(ColorIds.TextBoxBackgroundColor);
            MachinesCBox.ForeColor = ThemeLoader.GetColor(ColorIds.MainCaptionOver);
            MachinesCBox.FlatStyle = FlatStyle.Flat;
            panelNavServer.BackColor = ThemeLoader.GetColor(ColorIds.GroupPaneBackgroundColor);
            panelNavServer.ForeColor = ThemeLoader.GetColor(ColorIds.PaneFontColor);
            pnlLeft.BackColor = ThemeLoader.GetColor(ColorIds.GroupPaneBackgroundColor);
            pnlLeft.ForeColor = ThemeLoader.GetColor(ColorIds.PaneFontColor);
            panel13.BackColor = ThemeLoader.GetColor(ColorIds.GroupPaneBackgroundColor);
            panel13.ForeColor = ThemeLoader.GetColor(ColorIds.PaneFontColor);
            // The empty-list labels get the same ListBackgroundColor and ListHeaderForeColor as
            // the list views below. Shown over an empty list, a label reads as part of the list.
            lblNoItems.BackColor = ThemeLoader.GetColor(ColorIds.ListBackgroundColor);
            lblNoItems.ForeColor = ThemeLoader.GetColor(ColorIds.ListHeaderForeColor);
            lblSelectedNoItems.BackColor = ThemeLoader.GetColor(ColorIds.ListBackgroundColor);
            lblSelectedNoItems.ForeColor = ThemeLoader.GetColor(ColorIds.ListHeaderForeColor);
            myListView1.BackColor = ThemeLoader.GetColor(ColorIds.ListBackgroundColor);
            myListView1.ForeColor = ThemeLoader.GetColor(ColorIds.ListHeaderForeColor);
            myListView2.BackColor = ThemeLoader.GetColor(ColorIds.ListBackgroundColor);
            myListView2.ForeColor = ThemeLoader.GetColor(ColorIds.ListHeaderForeColor);
        }

        #endregion
        #endregion
    }
}
