/*
 * Declares plain data types for the program's settings: two enums, a large Configurations struct
 * of flags, timestamps, limits, extension lists and service addresses, a struct of per-error
 * timestamps, three small config structs and a struct of file and folder paths. None of them has
 * methods or logic, so reading, writing and checking these values happens in the code that uses
 * them. Because they are structs, assigning one copies every field, while a List field in the copy
 * still points to the same list object.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using ZetaLongPaths;
using System.Security;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Dalvonia
{
    /// <summary>
    /// The values are chosen so that InstantAndColdStorage (3) equals InstantStorage (1) |
    /// ColdStorage (2) numerically. Neither this enum nor BackupPowerActionsType has a member for
    /// 0, which is what an unset int or enum field holds.
    /// </summary>
    public enum StorageType { InstantStorage = 1, ColdStorage = 2, InstantAndColdStorage = 3 };
    public enum BackupPowerActionsType { Shutdown = 1, Restart = 2, Hibernate = 3, Logoff = 4 };

    /// <summary>
    /// Every field is public and mutable, and new Configurations() or default leaves each bool
    /// false, each number 0, each DateTime at DateTime.MinValue and each string and list null, so
    /// code reading a field must handle those defaults.
    /// </summary>
    public struct Configurations
    {
        public bool Compression;
        public bool Gamemode;
        /// <summary>
        /// DS select window hidden files mode enabled
        /// </summary>
        public bool ShowHiddenFiles;
        /// <summary>
        /// Backup hidden files configured/allowed
        /// </summary>
        public bool AllowHiddenFiles;
        public bool AllowBackupMarkers;
        public bool AllowBatteryMode;
        public bool EnableContextMenu;
        public bool ThrottleEnabled;
        public bool IsThrottleEnabledNow;
        public bool EnableTimedThrottling;

        public bool EnableBackupInterval;
        public bool EnableLog;
        public bool EnableAutoExclude;
        public bool EnableStream;

        public bool EnableColdStorage;
        public bool EnableRAWProcessing;
        public bool ShowCESNotification;

        public bool ShowExitMessage;
        public bool ShowBackgroundRunInfoBalloon;

        public bool EnableSSL;
        public bool EnableMultiThreadedUpload;

        public bool EnbaleHybridBackup;
        public bool LimitHybridBackupSize;
        public bool EnableHybridFilters;

        /// <summary>
        /// An unset DateTime holds DateTime.MinValue, so subtracting it from the current time gives
        /// a very large span rather than zero; the same holds for every Last... field in these
        /// structs.
        /// </summary>
        public DateTime LastTrialExpiredPopupShown;

        public bool IsColdSmartSelection;
        public bool ShowNoConfigToast;
        public bool AllowAllWifi;
        public bool IsOldVersion;

        public DateTime LastFailedClientAccess;
        public DateTime LastOldVersionFlagReceived;

        public bool IsDeploymentEmailVarified;
        public bool BackupOnMeteredConnection;
        public bool DontFollowJunctions;
        public bool EnabledHybridPasswordProtection;
        public bool ExcludeEmptyFolders;
        public DateTime LastUpdateCheck;
        public bool PostBackupPowerActions;
        public bool ForceClose;//on exit

        public DateTime LastForcedSSL;
        public DateTime LastForcedLogsSent;
        /// <summary>
        /// The date for the last successfully scanning job
        /// </summary>
        public DateTime LastSuccessScan;

        public ulong nUploadSpeedMax;
        public ulong thumbSizeBytes;

        public string NonCompArchives;
        public string NonCompDocuments;
        public string NonCompAudio;
        public string NonCompImages;
        public string NonCompVideo;
        public string ForceCompressFiles;

        public bool CreateShortcuts;
        
        public string RenameExclude;
        public string RenameExcludedExtensions;

        private List<string> _nonCompressionExtension;

        /// <summary>
        /// A copied Configurations shares this list object with the original, so adding to it
        /// through one copy shows up in the other.
        /// </summary>
        public List<string> BlockLevelFiles;

        public bool NotifyWithNotification;

        /// <summary>
        /// Declared inside Configurations, so outside code names it Configurations.UpdateLevel;
        /// Regular is 0, so updateLevel starts as Regular in a default struct.
        /// </summary>
        public enum UpdateLevel { Regular = 0, Urgent = 1, Mandatory = 2 }
        public UpdateLevel updateLevel;

        public DateTime LastBackupNotConfiguredNotificationDate;

        /// <summary>
        /// An int, so the largest value it can hold is 2,147,483,647; nUploadSpeedMax is a ulong
        /// instead.
        /// </summary>
        public int ThrottleSpeedBytes;
        public int ThrottleStartTime;
        public int ThrottleEndTime;

        public int ScheduleStartTime;
        public int ScheduleEndTime;
        public int BackupInterval;
        public int ScheduleDays;
        /// <summary>
        /// An int that shares its name with the StorageType enum; inside this struct the bare name
        /// means this field, so code here must write Dalvonia.StorageType to reach the enum. Its
        /// default 0 matches no enum member.
        /// </summary>
        public int StorageType;

        public int AllowedConnectionsTypes;

        public int FullScanInterval;//in hours
        public int HybridSizeinGB;
        public int DelayStartMinutes;
        public int BlockLevelInterval;//in hours
        /// <summary>
        /// Same name clash as StorageType: an int here, while the enum of the same name starts at
        /// 1, so the default 0 is no named action.
        /// </summary>
        public int BackupPowerActionsType;
        public bool EnablePassCode;
        public bool EnableSharing;
        public bool EnableUninstall;

        public bool EnableAddFiles;
        public bool EnableRemoveFiles;
        public bool EnablePause;
        public bool EnableRunBackupNow;
        public bool EnableAppExit;

        public string BlockLevelExt;
        public string ForcedVssExt;

        public string OnlineServiceURL;
        public string TempServiceURL;
        public string ExceptionsLogServiceURL;
        public string CacheFolder;
        public string HybridBackupFolder;
        public string LinkSourceID;
        public string PassCode;
        public string WifiSafelist;
        public string MandatoryUpdateVersionNumber;
        public string HybridPasswordProtectionUserName;
        public string HybridPasswordProtectionPassword;
        public string BrandUpgradeLink;
    }

    /// <summary>
    /// Holds one timestamp per error kind; each stays at DateTime.MinValue until set.
    /// </summary>
    public struct DalvoniaErrors
    {
        public DateTime LastAccountExpired;
        public DateTime LastAccountSuspended;
        public DateTime LastAccountQuotaExceeded;

        public DateTime LastUserSuspended;
        public DateTime LastInvalidUsername;
        public DateTime LastInvalidPassword;
        public DateTime LastUserQuotaExceeded;
        public DateTime LastMachineSuspended;
        public DateTime LastMachineArchived;
        public DateTime LastMachineDeleted;
        public DateTime LastColdStorageExceeded;
        public DateTime LastServerAuthCheck;
        public DateTime LastLowSpaceInstantError;
        public DateTime LastLowSpaceColdError;
        public DateTime LastCESDiskFull;
        public DateTime LastBackupDisabledError;
        public DateTime LastUnconfirmedEmail;

        public DateTime LastHomeDeletion;
    }

    public struct HybridConfig
    {
        public DateTime lastPurgeDate;
    }

    /// <summary>
    /// CESConfigured and CESEnabled are two independent bools, both false in a default CESConfig,
    /// while CESDrive and CESPass start null.
    /// </summary>
    public struct CESConfig
    {
        public bool CESConfigured;
        public bool CESEnabled;
        public string CESDrive;
        public string CESPass;
    }

    public struct ArchiveConfig
    {
        public DateTime lastArchiveUploadDate;
    }

    /// <summary>
    /// Only strings, each null until assigned; nothing here builds or checks a path, so callers
    /// must set every entry they read.
    /// </summary>
    public struct DalvoniaPaths
    {
        public string ConfigPath;
        public string UserInfoPath;
        public string UserInfoSecurePath;
        public string JobFolder;
        public string RootDirectory;
        public string LogsFolder;

        public string DataXMLPath;

        public string DBPath;
        public string FailedESDBPath;
        public string SQLBackupDBPath;
        public string PendingSQLBackupDBPath;
        public string BackupCacheDirectory;
        public string SQLBackupCacheDirectory;
        public string AutoExcludeXMLPath;
        public string AutoExcludeXMLPathEx;
        public string RenameAutoExclude;

        public string RulesXMLPath;
        public string PolicyXMLPath;

        public string InvisibleClientDataSelectionPath;
        public string InvisibleClientSettingsPath;
        public string InvisibleClientFiltersPath;
        public string TempCredentialsPath;

        public string MachineInfoPath;

         /// <summary>
        /// Smart Selection Configuration XML file path for protected version
        /// </summary>
        public string SmartSelectionXMLPath;
        /// <summary>
        /// Smart Selection Configuration XML file path for non protected version
        /// </summary>
        public string Editable_SmartSelectionXMLPath;

        /// <summary>
        /// File that contains all File Filter settings
        /// </summary>
        public string FiltersPath;

        public string DeDupTempFolderPath;
        public string FoldersTempFolderPath;
        public string OnlineTempPath;
        public string BackupRunSettingXMLFilePath;
        public string OnlinePurgeTemp;

        public string DataSelectionPath;
        public string DataSelectionFreePath;

        public string xDeltaTempFolder;
        public string xDeltaBlocksTemp;
        public string xDeltaExecPath;

        public string RSyncTempFolder;
        public string RSyncBlocksTemp;
        public string RSyncExecPath;

        public string ThumbsCacheFolderPath;

        public string DalvoniaErrorManagment;
        public string DataFolderPath;
        /// <summary>
        /// This files stores all the SQL backup settings info(used in backup and web interface)
        /// </summary>
        public string SQLJobSettingsPath;
        public string DalvoniaLauncherPath;
        /// <summary>
        /// This file is used to queue backup jobs before "Launching" them as web will not wait..
        /// </summary>
        public string QueueXMLPath;
        public string OvelayStateXMLPath;
        public string OldMachineGUIDRef;
        public string dcRawExePath;
        public string RAWImagesCach;
        public string DrivesInfoFilePath;

        public string DriveGUIDFileName;

        //ces
        public string CESConfigPath;
        public string CESTempFolder;
        public string CESSignTemp;
        //vss
        public string VSSCache;

        public string CSRestoreJobPath;

        //hybrid
        public string HybridDBPath;
        public string HybridConfigFile;
        public string HybridPasswordProtectionFilePath;
        public string HybridFiltersPath;

        //archives
        public string ArchiveConfigFile;
        public string ArchiveTempPath;

        //brand
        public string BrandFolder;

        public string LastCrashDate;

        public string BackupStatusReportsPath;


        //NetworkInfo
        public string NetworkInfoPath;

        //RemoteRestore
        public string RemoteRestoreInfoPath;

        //ForceSSL
        public string ForceSSLMarker;

        public string SQLServerAuthenticationXmlPath;

        //pause
        public string PauseStateFile;

        //network files
        public string MappedDrivesFile;

        public string NetworkCredsFile;

        public string SyncedFolderPath;

        public string SyncedExecPath;

        public string StatusFolder;
    }
}
