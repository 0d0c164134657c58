/*
 * Gathers, on a background thread, the items a restore will work on, behind a form that hides
 * itself. StartPopulating runs StartPopulation, which does one of two things. It either reloads a
 * resumed job's state from the restore worker's database, or it starts a files or database list
 * manager, plus a versions manager when a date range is on. Those managers' events feed
 * PopulationComplete, PopulationProgress and ListDownloadError. Success sets bIsDone and closes
 * the form through BeginInvoke, and errors set Failed and FailReason. The Cancel button, a
 * confirmed close request and AbortJob mark the run aborted and can abort the thread, and callers
 * poll IsRunning, then read GetExitCode and GetFinishedWorker.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;
using System.Linq;
 

namespace Dalvonia
{
    public partial class PopulateFiles : Form
    {
        /// <summary>
        /// Result handed to callers by GetExitCode; this form only ever writes ExitError, to
        /// ErrSuccess on completion or ErrAborted on cancel.
        /// </summary>
        public class ExitCode
        {
            private DalvoniaSharedLib.DalvoniaErrorCodes _OnlineCode;
            private PopulationError         _ExitErr;
            
            public DalvoniaSharedLib.DalvoniaErrorCodes OnlineCode            { get { return _OnlineCode; }         set { _OnlineCode = value;}}
            public PopulationError ExitError                    { get { return _ExitErr; }         set { _ExitErr = value;}}

            public ExitCode() { }
        }

        /// <summary>
        /// Items for a files restore, keyed by string; replaced by SetFilesToPopulate, passed by
        /// ref to the files manager so it may swap in another dictionary, and then handed to the
        /// versions manager.
        /// </summary>
        private Dictionary<string, RestoreWorkers.RestoreMachineItemInfo> _itemsToPopulate = new Dictionary<string, RestoreWorkers.RestoreMachineItemInfo>();
        /// <summary>
        /// Database counterpart of _itemsToPopulate, replaced by SetSQLFilesToPopulate and passed
        /// by ref to GetDBBackupForDownload.
        /// </summary>
        private Dictionary<string, RestoreWorkers.RestoreMachineSQLItemInfo> _SQLitemsToPopulate = new Dictionary<string, RestoreWorkers.RestoreMachineSQLItemInfo>();

        /// <summary>
        /// GetRestoreItems returns this same list instance, so callers see any later changes to it.
        /// </summary>
        private readonly List<RestoreFileInfoItem> _DownloadItems = new List<RestoreFileInfoItem>();

        /// <summary>
        /// Worker given to the constructor; on success PopulationComplete replaces it with the
        /// worker that event carries, which GetFinishedWorker then returns.
        /// </summary>
        private RestoreWorkers       _RestoreWorker   = null;
        /// <summary>
        /// Set by StartPopulating; every abort path checks IsAlive before calling ClearWorker and
        /// Abort on it.
        /// </summary>
        private Thread               _threadPopulate  = null;

        /// <summary>
        /// Supplies the account name, password, GUID and server URL for StartPopulation, so
        /// SetUserInfo must come before StartPopulating or a fresh UserInfo's values are used.
        /// </summary>
        private GetFilesAndFolders.UserInfo userInfo = new GetFilesAndFolders.UserInfo();

        /// <summary>
        /// Fixed in the constructor; true makes StartPopulation reload state from the restore
        /// database instead of asking a list manager.
        /// </summary>
        private readonly bool         _bContinueOldRestore = false;

        /// <summary>
        /// Set when a resumed job's database state cannot be read; from then on ErrorHandler sends
        /// errors to the cancel flow instead of recording them.
        /// </summary>
        bool _bFailIntegrity = false;

        /// <summary>
        /// ExitError starts at the enum's zero value, ErrSuccess, and an error path leaves it
        /// there, so callers learn of errors from Failed and FailReason.
        /// </summary>
        private readonly ExitCode     _ReturnCode      = new ExitCode();
 
        /// <summary>
        /// Set before a deliberate close so PopulateFiles_FormClosing does not ask for confirmation
        /// a second time.
        /// </summary>
        private bool _bAborted = false;
        /// <summary>
        /// Cleared by StartPopulating and set by ErrorHandler.
        /// </summary>
        public bool Failed = false;
        public DalvoniaSharedLib.DalvoniaErrorCodes FailReason;

        /// <summary>
        /// Created only for a files restore, and the only manager that AbortJob tells to stop.
        /// </summary>
        private ListFilesForDownload populationManager;
        private ListDBForDownload DBpopulationManager;
        private ListVersionsForDownload versionsPopulationManager;

        /// <summary>
        /// Fonts and texts are set before LoadColors, and the ThemeChanged subscription made here
        /// is removed in Dispose so the static event does not keep calling a disposed form.
        /// </summary>
        public PopulateFiles(RestoreWorkers worker, bool bContinueOldRestore = false)
        {           
            InitializeComponent();
            InitFormFonts();
            InitView();
            LoadColors();

            _RestoreWorker                  = worker;
            _bContinueOldRestore           = bContinueOldRestore;

            FormBorderHelper.ApplyTheme(this,
                Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.Background),
                Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.Foreground),
                Policy.IsLightTheme() ? 0 : 1);

            StartPosition = FormStartPosition.CenterParent;

            Dalvonia.Theme.ThemeLoader.ThemeChanged += OnThemeChanged;
        }

        /// <summary>
        /// Reapplies the border theme and all control colors whenever the theme changes, so a form
        /// already open follows the new palette.
        /// </summary>
        private void OnThemeChanged(object sender, EventArgs e)
        {
            FormBorderHelper.ApplyTheme(this,
                Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.Background),
                Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.Foreground),
                Policy.IsLightTheme() ? 0 : 1);
            LoadColors();
        }

        /// <summary>
        /// Overrides the designer's fixed colors: form and labels take the main background and
        /// foreground, the Cancel button the secondary set, including its hover and pressed colors.
        /// </summary>
        private void LoadColors()
        {
            this.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.Background);
            this.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.Foreground);

            lblInfo.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.Background);
            lblInfo.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.Foreground);
            lblProgress.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.Background);
            lblProgress.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.Foreground);

            btnCancel.BackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.SecondaryBackground);
            btnCancel.ForeColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.SecondaryForeground);
            btnCancel.FlatAppearance.MouseOverBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.SecondaryHover);
            btnCancel.FlatAppearance.MouseDownBackColor = Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.SecondaryPressedBackground);
        }

        /// <summary>
        /// Init user interface of the front
        /// </summary>
        private void InitView()
        {
            lblProgress.Visible = true;
            lblInfo.Visible = true;

            Icon = (Icon)GHelper.GetResourceImage("ICO_RESTORE_MAIN",this);

            Text = GHelper.GetResourceString("IDS_RESTORE_APP_TITLE", true);
            lblInfo.Text = GHelper.GetResourceString("RESTORE_POPULATE_INFO", true);
            // Centers lblInfo across the client area with integer division; with the designer's
            // 394-pixel width and a 265-pixel label, Left = 197 - 132 = 65.
            lblInfo.Left = this.ClientRectangle.Width / 2 - lblInfo.Width / 2;
            // IDS_FILES_COUNT is filled with one argument here and again by ProgressUpdate, so the
            // label shows a zero count until progress arrives.
            lblProgress.Text = String.Format(GHelper.GetResourceString("IDS_FILES_COUNT", true), "0");
            btnCancel.Text = GHelper.GetResourceString("ID_CANCEL", true);   
        }
        /// <summary>
        /// Init fonts
        /// </summary>
        private void InitFormFonts()
        {
            // Replaces the designer's Arial with the font family from GHelper, in point units for
            // all three controls.
            string fontName = GHelper.GetFont();
            this.lblInfo.Font = new Font(fontName, 10F, FontStyle.Regular, GraphicsUnit.Point);
            this.lblProgress.Font = new Font(fontName, 9F, FontStyle.Regular, GraphicsUnit.Point);
            this.btnCancel.Font = new Font(fontName, 10F, FontStyle.Regular, GraphicsUnit.Point, 0);
        }

        /// <summary>
        /// Runs on the population thread. Resume mode reads the saved job state and calls
        /// PopulationComplete itself; otherwise the list managers report through the events wired
        /// below.
        /// </summary>
        public void StartPopulation(RestoreWorkers ResWrk, bool bCancelPreviousCSJobs = false)
        {
            // An empty culture name gives the invariant culture, so formatting on this thread does
            // not depend on the user's regional settings.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(String.Empty);
            bool bResult = false;

            if (_bContinueOldRestore)
            {
                CommonTypes.CoreStaticMembers.ologger.LogToFile("Continue old CS restore");
                bResult = true;

                // Opens the restore database only when the worker is not already connected; a
                // failed open skips every read below.
                if (!_RestoreWorker.IsDBConnected)
                {
                    if (!_RestoreWorker.InitCSRestoreJob(false))
                    {
                        CommonTypes.CoreStaticMembers.ologger.LogError("Failed to open restore database");
                        bResult = false;
                    }
                }

                if (bResult)
                {
                    // Hooked before the reads so their progress counts reach the form.
                    _RestoreWorker.DBFileInfoProgressCbk += PopulationProgress;

                    CommonTypes.CoreStaticMembers.ologger.LogToFile("Reading fileInfo from DB");
                    // Each read runs only if the one before succeeded, so the first failure leaves
                    // bResult false and skips the rest.
                    bResult = _RestoreWorker.ReadFileInfoFromDB();

                    if (bResult)
                    {
                        CommonTypes.CoreStaticMembers.ologger.LogToFile("Reading Delta items from DB");
                        bResult = _RestoreWorker.ReadDeltaItemsFromDB();
                        if (bResult)
                        {
                            CommonTypes.CoreStaticMembers.ologger.LogToFile("Reading Chinks info from DB");
                            bResult = _RestoreWorker.ReadChunksItemsFromDB();
                            if (bResult)
                            {
                                CommonTypes.CoreStaticMembers.ologger.LogToFile("Reading Finished items from DB");
                                bResult = _RestoreWorker.ReadFinishedItemsFromDB();
                                if (bResult)
                                {
                                    CommonTypes.CoreStaticMembers.ologger.LogToFile("Reading Last ready items from DB");
                                    bResult = _RestoreWorker.ReadLastReadyItems();
                                }
                            }
                        }
                    }
                }

                if (!bResult)
                {
                    // The message box is shown only in an interactive session; the flag below is
                    // set either way.
                    if (Environment.UserInteractive)
                    {
                        GHelper.GMessageBox(GHelper.GetResourceString("IDS_ERR_RESTORE_INTEGRITY", true),
                            GHelper.GetResourceString("APP_TITLE", true),
                                                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    }

                    // Set before PopulationComplete so the ERR_RESTORE_INTEGRITY it receives goes
                    // through ErrorHandler to the cancel flow rather than just setting Failed.
                    _bFailIntegrity = true;
                }

                CommonTypes.CoreStaticMembers.ologger.LogToFile("Population from DB completed successfully: " + bResult);

                // Called directly on this thread. Success closes the form, since pendingVersions
                // is not set on this path, while failure follows ListDownloadError to
                // ErrorHandler, which invokes btnCancel_Click on the UI thread.
                PopulationComplete(bResult ? DalvoniaSharedLib.DalvoniaErrorCodes.ERR_SUCCESS : DalvoniaSharedLib.DalvoniaErrorCodes.ERR_RESTORE_INTEGRITY, _RestoreWorker);
            }
            else
            {
                // Credentials and GUID come from SetUserInfo.
                CommonTypes.MachineInfo machineInfo = new CommonTypes.MachineInfo
                {  
                    AccountEmail = userInfo.UserName,     
                    AccountPassWord = userInfo.Password,  
                    MachineGUID = userInfo.GUID           
                };

                // The shared Settings instance is loaded with these credentials and given
                // userInfo.Server as TempServiceURL before each manager receives it.
                Settings settingsInstance = Settings.GetInstance();
                settingsInstance.LoadOnlineSettings(machineInfo.AccountEmail, machineInfo.AccountPassWord, machineInfo.MachineGUID,
                                                    string.Empty, string.Empty, string.Empty, string.Empty);

                // Raised before any manager starts, so PopulationComplete ignores the first pass's
                // success until the versions pass finishes and PopulateVersionsComplete clears it.
                if (_RestoreWorker.EnableDateRange)
                {
                    pendingVersions = true;
                }

                // RestoreForm.FilesRestore picks a files list over a database list.
                if (RestoreForm.FilesRestore)
                {
                    // Totals are reset before a new listing; the database branch also resets
                    // nTotalDBRestoreSize.
                    _RestoreWorker.nTotalCopySize = 0;
                    _RestoreWorker.nTotalDownloadSize = 0;

                    populationManager = new ListFilesForDownload();
                    settingsInstance._Configurations.TempServiceURL = userInfo.Server;
                    populationManager.SetSettings(settingsInstance);
                    populationManager.ForceResetCSJobs = bCancelPreviousCSJobs;
                    // Handlers are attached before GetFilesList so events raised during that call
                    // are not missed.
                    populationManager.eventDownloadListFilesComplete += PopulationComplete;
                    populationManager.eventDownloadListFilesProgress += PopulationProgress;
                    populationManager.eventDownloadListFilesError += ListDownloadError;
                    // The last argument is false when a date range is on, the case where a
                    // versions pass follows.
                    populationManager.GetFilesList(machineInfo, ref _itemsToPopulate, ResWrk, !_RestoreWorker.EnableDateRange);

                }
                else
                {
                    _RestoreWorker.nTotalCopySize = 0;
                    _RestoreWorker.nTotalDownloadSize = 0;
                    _RestoreWorker.nTotalDBRestoreSize = 0;
                    DBpopulationManager = new ListDBForDownload();
                    settingsInstance._Configurations.TempServiceURL = userInfo.Server;
                    DBpopulationManager.SetSettings(settingsInstance);
                    DBpopulationManager.ForceResetCSJobs = bCancelPreviousCSJobs;
                    DBpopulationManager.eventDownloadListFilesComplete += PopulationComplete;
                    DBpopulationManager.eventDownloadListFilesProgress += PopulationProgress;
                    DBpopulationManager.eventDownloadListFilesError += ListDownloadError;
                    // Same wiring as the files branch, with _SQLitemsToPopulate passed by ref.
                    DBpopulationManager.GetDBBackupForDownload(machineInfo, ref _SQLitemsToPopulate, ResWrk, !_RestoreWorker.EnableDateRange);
                }

                // Reads the abort list from populationManager, which is created only in the files
                // branch; a database restore with a date range has no files to look up again.
                if (_RestoreWorker.EnableDateRange)
                {
                    List<string> abortList = populationManager != null ? populationManager.GetAbortList() : new List<string>();

                    pendingVersions = true;
                    versionsPopulationManager = new ListVersionsForDownload();
                    settingsInstance._Configurations.TempServiceURL = userInfo.Server;
                    versionsPopulationManager.SetSettings(settingsInstance);
                    versionsPopulationManager.SetAbortList(abortList);
                    // The versions pass always gets ForceResetCSJobs false, regardless of
                    // bCancelPreviousCSJobs.
                    versionsPopulationManager.ForceResetCSJobs = false;
                    // Completion goes to PopulateVersionsComplete so pendingVersions is cleared
                    // before the shared completion logic runs.
                    versionsPopulationManager.eventDownloadListFilesComplete += PopulateVersionsComplete;
                    versionsPopulationManager.eventDownloadListFilesProgress += PopulationProgress;
                    versionsPopulationManager.eventDownloadListFilesError += ListDownloadError;
                    // Reads _itemsToPopulate after GetFilesList, so it sees whatever dictionary
                    // that call left in the field.
                    versionsPopulationManager.GetVersionsList(machineInfo, _itemsToPopulate, ResWrk);
                }
            }
        }

        /// <summary>
        /// True once a resumed job's saved state failed to load.
        /// </summary>
        public bool IsFailIntegrity()
        {
            return _bFailIntegrity;
        }
         
        /// <summary>
        /// Must be called before StartPopulating; StartPopulation reads these values.
        /// </summary>
        public void SetUserInfo(GetFilesAndFolders.UserInfo info)
        {
            userInfo = info;
        }

        
        public List<RestoreFileInfoItem> GetRestoreItems()
        {
            return _DownloadItems;
        }

        /// <summary>
        /// Replaces the dictionary outright; the caller's instance is what the files manager
        /// receives.
        /// </summary>
        public void SetFilesToPopulate(Dictionary<string, RestoreWorkers.RestoreMachineItemInfo> items)
        {
            _itemsToPopulate = items;
        }

        public void SetSQLFilesToPopulate(Dictionary<string, RestoreWorkers.RestoreMachineSQLItemInfo> items)
        {
            _SQLitemsToPopulate = items;
        }

        /// <summary>
        /// Starts StartPopulation on a new thread and returns once that thread is alive or
        /// population is already done, checking every 500 ms. Failed is reset but bIsDone is not,
        /// so a form whose population already finished still reports done.
        /// </summary>
        public void StartPopulating(bool bCacncelPreviousCSJobs = false)
        {
            Failed = false;
            _threadPopulate = new Thread(() => { StartPopulation(_RestoreWorker, bCacncelPreviousCSJobs); });            
            _threadPopulate.Start();
            while (!_threadPopulate.IsAlive && !bIsDone)
            {
                Thread.Sleep(500);
            }
        }

        /// <summary>
        /// Reports running until bIsDone is set, which happens on successful completion or when the
        /// form closes; an error alone leaves it running.
        /// </summary>
        public bool IsRunning()
        {
            CommonTypes.CoreStaticMembers.ologger.LogToFile("Is Populating: " + !bIsDone);
            CommonTypes.CoreStaticMembers.ologger.LogToFile("Is Done: " + bIsDone);
            return !bIsDone;
        }
 
        /// <summary>
        /// args[0] must be a boxed DalvoniaErrorCodes. Only the restore limit error shows a
        /// message here; other codes only set Failed and FailReason for the caller.
        /// </summary>
        private void ErrorHandler(Object[] args)
        {
            // ListDownloadError always passes a one-element array.
            if (args != null)
            {
                // Normal path: the error is recorded but the form stays open and bIsDone is
                // unchanged, so IsRunning keeps returning true until the form closes.
                if (!_bFailIntegrity)
                {
                    DalvoniaSharedLib.DalvoniaErrorCodes err = (DalvoniaSharedLib.DalvoniaErrorCodes)args[0];
                    FailReason = err;
                    Failed = true;

                    if (err == DalvoniaSharedLib.DalvoniaErrorCodes.ERR_RESTORE_LIMIT_EXCEEDED)
                    {
                        GHelper.GMessageBox(GetRestoreErrorString(err), 
                            GHelper.GetResourceString("APP_TITLE", true),
                                                MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

                    }
                }
                else
                {
                    // After a resume integrity failure, an error goes to the same
                    // confirm-and-cancel flow as the Cancel button, on the UI thread, since it
                    // stops the population thread that reports here.
                    Invoke(new EventHandler(btnCancel_Click), null, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Maps an error code to a resource string; several codes share one string, and any code
        /// not listed gets IDS_ERR_GENERAL. In this form only ERR_RESTORE_LIMIT_EXCEEDED reaches
        /// it.
        /// </summary>
        private string GetRestoreErrorString(DalvoniaSharedLib.DalvoniaErrorCodes code)
        {
            switch (code)
            {
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_ACTIVE:
                    return GHelper.GetResourceString("IDS_ERR_ACCOUNT_EXPIRED_CONTACT", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_EXPIRED:
                    return GHelper.GetResourceString("IDS_ERR_ACCOUNT_SUSPENDED", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_PASTDUE:
                    return GHelper.GetResourceString("IDS_ERR_ACCOUNT_SUSPENDED", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_AUTHENTICATION_FAILED:
                    return GHelper.GetResourceString("ERR_ONLINE_AUTHENTICATION", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_WRONG_GUID:
                    return GHelper.GetResourceString("ERR_ONLINE_AUTHENTICATION", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_WRONG_PASS:
                    return GHelper.GetResourceString("ERR_ONLINE_AUTHENTICATION", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_ARCHIVED:
                    return GHelper.GetResourceString("ERR_ONLINE_ACCOUNT_ARCHIVED", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_DELETED:
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_USER_IS_NOT_ACTIVE:
                    return GHelper.GetResourceString("ERR_ONLINE_ACCOUNT_DELETED", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_EMAIL_IS_NOT_CONFIRMED:
                    return GHelper.GetResourceString("IDS_CONFIRM_EMAIL_STATUS", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_ONLINE_ACCOUNT_SUSPENDED:
                    return GHelper.GetResourceString("IDS_ERR_USER_SUSPENDED", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_RESTORE_EXPIRED:
                    return GHelper.GetResourceString("RESTORE_ERR_FAILED_CONNECTION", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_SEARCH_ONLY_USER:
                    return GHelper.GetResourceString("IDS_SEARCH_ONLY_USER_ERROR", true);
                case DalvoniaSharedLib.DalvoniaErrorCodes.ERR_RESTORE_LIMIT_EXCEEDED:
                    return GHelper.GetResourceString("IDS_ACCOUNT_RESTORE_LIMIT_EXCEEDED", true);
                default:
                    return GHelper.GetResourceString("IDS_ERR_GENERAL", true);
            }
        }

        /// <summary>
        /// Boxes the code into the one-element array ErrorHandler expects; every list manager is
        /// given this as its error handler.
        /// </summary>
        private void ListDownloadError(DalvoniaSharedLib.DalvoniaErrorCodes code)
        {
            Object[] args = new Object[1]; args[0] = code;
            ErrorHandler(args);
        }

        /// <summary>
        /// True while a versions pass is still due; PopulationComplete ignores success while it is
        /// set.
        /// </summary>
        bool pendingVersions = false;

        /// <summary>
        /// Clears pendingVersions first so the forwarded success is not ignored.
        /// </summary>
        private void PopulateVersionsComplete(DalvoniaSharedLib.DalvoniaErrorCodes code, RestoreWorkers worker)
        {
            pendingVersions = false;
            PopulationComplete(code, worker);
        }

        /// <summary>
        /// Shared completion for all paths. Take a files restore with a date range: the files
        /// manager's ERR_SUCCESS arrives with pendingVersions true and returns at once. The
        /// versions manager's ERR_SUCCESS then arrives through PopulateVersionsComplete with the
        /// flag cleared and finishes. Any other code goes to ListDownloadError and returns without
        /// setting bIsDone.
        /// </summary>
        private void PopulationComplete(DalvoniaSharedLib.DalvoniaErrorCodes ErrCode, RestoreWorkers worker)
        {
            CommonTypes.CoreStaticMembers.ologger.LogToFile("PopulationComplete -- ErrCode: " + ErrCode);
            CommonTypes.CoreStaticMembers.ologger.LogToFile("PopulationComplete -- PendingVersions: " + pendingVersions);

            if (ErrCode == DalvoniaSharedLib.DalvoniaErrorCodes.ERR_SUCCESS)
            {
                if (pendingVersions)
                    return;

                CommonTypes.CoreStaticMembers.ologger.LogToFile("Setting return code = Success");
                _ReturnCode.ExitError = PopulationError.ErrSuccess;
                CommonTypes.CoreStaticMembers.ologger.LogToFile("Setting Population complete flag");
                _RestoreWorker = worker;

                // Set before the close is posted so PopulateFiles_FormClosing sees a completed run
                // and closes without a prompt.
                bPopulationCompleted = true;
            }
            else
            {
                ListDownloadError(ErrCode);

                return;
            }
            
            CommonTypes.CoreStaticMembers.ologger.LogToFile("Closing populate hidden window");

            // Set before posting the close, so IsRunning turns false even before the form has
            // closed.
            bIsDone = true;
            CommonTypes.CoreStaticMembers.ologger.LogToFile("IsDone: " + bIsDone);

            CloseWindowDelegate deleg = CloseWindow;
            // BeginInvoke posts the close to the UI thread without waiting, since this may run on
            // the population thread.
            this.BeginInvoke(deleg, null);
        }

        /// <summary>
        /// Read by PopulateFiles_FormClosing to skip the abort prompt.
        /// </summary>
        bool bPopulationCompleted = false;
        /// <summary>
        /// Set by successful completion or by any close that goes through; read by IsRunning and by
        /// the wait in StartPopulating.
        /// </summary>
        bool bIsDone = false;

        private void CloseWindow()
        {
            Close();
        }

        /// <summary>
        /// Delegate type for the BeginInvoke in PopulationComplete.
        /// </summary>
        private delegate void CloseWindowDelegate();

        /// <summary>
        /// Hides the form as soon as it is shown and reapplies the border theme; with
        /// PopulateFiles_Load and the minimized window state this keeps the form out of view.
        /// </summary>
        private void FormShown(object sender, EventArgs e)
        {           
            Visible = false;

            FormBorderHelper.ApplyTheme(this,
                Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.Background),
                Dalvonia.Theme.ThemeLoader.GetColor(Dalvonia.Theme.ColorIds.Foreground),
                Policy.IsLightTheme() ? 0 : 1);

            StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// Returns the worker stored at construction or, after success, the one PopulationComplete
        /// received.
        /// </summary>
        public RestoreWorkers GetFinishedWorker()
        {
            return _RestoreWorker;
        }

        /// <summary>
        /// Aborts without asking. The aborted flags are always set, but the files manager, worker
        /// and thread are touched only while the thread is alive.
        /// </summary>
        public void AbortJob()
        {
            _bAborted = true;
            _ReturnCode.ExitError = PopulationError.ErrAborted;

            if ((_threadPopulate != null) && _threadPopulate.IsAlive)
            {
                if (populationManager != null)
                {
                    // The manager is told to stop before the worker is cleared and the thread
                    // aborted.
                    populationManager.AbortPopulation();
                }
                
                _RestoreWorker.ClearWorker();
                _threadPopulate.Abort();
            }
        }

        /// <summary>
        /// A No answer returns and leaves population running. With Yes, _bAborted is set before
        /// Close so FormClosing does not ask again; this is also the cancel flow ErrorHandler
        /// invokes after a resume integrity failure.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (DialogResult.No == GHelper.GMessageBox(
                    GHelper.GetResourceString("RESTORE_ABORT_WARNING", true),
                          GHelper.GetResourceString("APP_TITLE", true),
                                  MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1))
            {
                return;
            }


            _bAborted = true;

            // Only a restore flagged bIsColdStorageRestore with at least one job ID goes through
            // AbortColdStorageJob.
            if (_RestoreWorker.bIsColdStorageRestore && _RestoreWorker.sColdStorageJobIDs.Any())
            {
                AbortColdStorageJob();
            }


            _ReturnCode.ExitError = PopulationError.ErrAborted;
            if ((_threadPopulate != null) && _threadPopulate.IsAlive)
            {
                _RestoreWorker.ClearWorker();
                _threadPopulate.Abort();
            }

            Close();
        }

        /// <summary>
        /// Returns the live object, so a caller holding it sees later changes to ExitError.
        /// </summary>
        public ExitCode GetExitCode()
        {
            return _ReturnCode;
        }

        /// <summary>
        /// Updates only while the form is visible; Invoke blocks the reporting thread until the UI
        /// thread has set the label.
        /// </summary>
        private void PopulationProgress(Int64 Count)
        {
            if (Visible)
            {
                PopulationProgressUpdateDelegate procDel = ProgressUpdate;
                object[] args = new object[] { Count };
                // The array is cast to object so Invoke passes it as the delegate's single
                // Object[] parameter rather than spreading it as its params argument list.
                Invoke(procDel, (Object)args);
            }
        }

        private delegate void PopulationProgressUpdateDelegate(Object[] args);
        
        /// <summary>
        /// Expects args[0] to hold a boxed Int64, as PopulationProgress sends; a count of 1500 is
        /// formatted into IDS_FILES_COUNT's first placeholder.
        /// </summary>
        private void ProgressUpdate(Object[] args)
        {
            if (args == null)
            {
                return;
            }

            Int64 Count = (Int64)args[0];
            lblProgress.Text = String.Format(GHelper.GetResourceString("IDS_FILES_COUNT", true), Count);
        }

        /// <summary>
        /// ErrSuccess is 0, so it is also the value of an ExitError that was never set.
        /// </summary>
        public enum PopulationError
        {
            ErrSuccess = 0,
            ErrFailedOnline,
            ErrInvalidArgs,
            ErrAborted
        }

        /// <summary>
        /// Re-enters itself on the UI thread when called from another one, since it shows a dialog.
        /// It clears the chunk cache, shows AbortCSJob modally with this worker, then removes the
        /// job directory named in Settings if it exists.
        /// </summary>
        private void AbortColdStorageJob()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new AbortCSJobDelegate(AbortColdStorageJob));
                return;
            }

            _RestoreWorker.ClearChunkCache();


            AbortCSJob jobForm = new AbortCSJob();
            jobForm.SetWorker(_RestoreWorker);
            jobForm.StartPosition = FormStartPosition.CenterParent;
            jobForm.ShowDialog();

            Settings set = Settings.GetInstance();
            if (ZetaLongPaths.ZlpIOHelper.DirectoryExists(set._DalvoniaPaths.CSRestoreJobPath))
            {
                // Up to five attempts with no delay between them; each exception is logged and
                // counted, so after five failures the directory may remain.
                int attemptsCnt = 0;
                bool deleted = false;

                do
                {
                    try
                    {
                        // The directory is emptied first, then deleted itself.
                        DalvoniaSharedLib.PathHelper.EmptyDirectory(set._DalvoniaPaths.CSRestoreJobPath);
                        ZetaLongPaths.ZlpIOHelper.DeleteDirectory(set._DalvoniaPaths.CSRestoreJobPath, false);
                        deleted = true;

                        try
                        {
                            // Written only after a successful delete; a failure here is logged,
                            // and since deleted is already true it does not cause another attempt.
                            Policy.WriteRestoreRunCommandInRegistry(true);
                        }
                        catch (Exception exReg)
                        {
                            CommonTypes.CoreStaticMembers.ologger.LogToFile("Failed writing restore run command in registry: " + exReg.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        CommonTypes.CoreStaticMembers.ologger.LogException("Exception deleting CS job directory");
                        CommonTypes.CoreStaticMembers.ologger.LogException("Exception: ", ex);
                        attemptsCnt++;
                    }

                } while ((attemptsCnt < 5) && !deleted);
            }
        }

        /// <summary>
        /// Every close passes here, including CloseWindow and btnCancel_Click. A close that is
        /// neither completed nor aborted asks for confirmation: No cancels the close and leaves
        /// bIsDone unchanged, while Yes runs the Cancel button's abort steps without setting
        /// _bAborted.
        /// </summary>
        private void PopulateFiles_FormClosing(object sender, FormClosingEventArgs e)
        {
            CommonTypes.CoreStaticMembers.ologger.LogToFile("Hidden population window. CLOSING");
            CommonTypes.CoreStaticMembers.ologger.LogToFile("PopulationComplete: " + bPopulationCompleted);
            CommonTypes.CoreStaticMembers.ologger.LogToFile("PopulationAborted: " + _bAborted);
            
            if (!bPopulationCompleted && !_bAborted)
            {
                if (DialogResult.No == GHelper.GMessageBox(
                        GHelper.GetResourceString("RESTORE_ABORT_WARNING", true),
                              GHelper.GetResourceString("APP_TITLE", true),
                                      MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1))
                {
                    e.Cancel = true;
                    return;
                }

                if (_RestoreWorker.bIsColdStorageRestore && _RestoreWorker.sColdStorageJobIDs.Any())
                {
                    AbortColdStorageJob();
                }


                _ReturnCode.ExitError = PopulationError.ErrAborted;

                if ((_threadPopulate != null) && _threadPopulate.IsAlive)
                {
                    _RestoreWorker.ClearWorker();
                    _threadPopulate.Abort();
                }
            }
            
            // Any close that is not cancelled marks the run done, so polling through IsRunning
            // stops even after an error.
            bIsDone = true;
        }

        /// <summary>
        /// Hides the form before it is first shown.
        /// </summary>
        private void PopulateFiles_Load(object sender, EventArgs e)
        {
            Visible = false;
        }

        /// <summary>
        /// Lets AbortColdStorageJob invoke itself on the UI thread.
        /// </summary>
        private delegate void AbortCSJobDelegate();
    }
}
