using System;
using System.Collections.Generic;

namespace Dalvonia
{
    /// <summary>
    /// The account's state and plan as the server reports them.
    /// </summary>
    public class OnlineSettings
    {
        public bool IsAdmin;
        public bool AllowNonLocalDrivesBackup;
        public bool AllowCustomEncryption;
        public bool IsTrial;
        public bool IsFreeAccount;
        public bool IsPremiumAccount;
        public bool IsColdStorageShown;
        public bool IsOCREnabled;
        public bool IsMSSQLEnabled;
        public bool IsCappingEnabled;
        public bool IsStorageDevicesLimited;
        public bool Mobiles;
        public bool IsNeedUserInfo;
        public int planType;
        public ulong AccountFlags;
        public DateTime registrationEndDate = DateTime.FromFileTimeUtc(0);
        public long UserID;
        public long TotalColdStorageMachine;
        public long UsedColdStorageMachine;
        public long TotalColdStorageUser;
        public long UsedColdStorageUser;
        public long TotalColdStorageAccount;
        public long UsedColdStorageAccount;
        public long TotalSpaceMachine;
        public long UsedSpaceMachine;
        public long TotalSpaceUser;
        public long UsedSpaceUser;
        public long TotalSpaceAccount;
        public long UsedSpaceAccount;
        public long MaximumFileSize;
        public int PolarAvailableDisksSlots;
        public string PolarStorageDevicesPurchaseURL = string.Empty;
        public Dictionary<string, string> ForcedCaps = new Dictionary<string, string>();
        public Dictionary<string, string> PolarAllowedDrives = new Dictionary<string, string>();

        /// <summary>
        /// The account's plan includes SQL (database) backup.
        /// </summary>
        public bool IsDBBackupEnabled()
        {
            return IsMSSQLEnabled;
        }
    }
}
