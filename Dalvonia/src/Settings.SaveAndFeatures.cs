/*
 * Turns the account details and client configuration held by Settings into XML and answers
 * feature-flag queries from an in-memory lookup. SaveUserInfo builds a UserInfo document from
 * _OnlineSettings while holding _userInfoLock and passes its markup to SaveSecureFile with _MK.
 * SaveConfig builds a Config document from _Configurations and passes it to SaveXml. Both work the
 * same way: create an element, set its text (booleans as "1"/"0", timestamps as file-time
 * numbers), append it to a root, and attach the root to the document last. The AppConfig accessors
 * read FeaturesSetting keys through GetValue, parse the text as an integer and return a fixed
 * default whenever any step throws.
 */
using System;
using System.Xml;
using Dalvonia;
using System.Security;
using ZetaLongPaths;
using System.Windows.Forms;
using System.Collections.Generic;

namespace Dalvonia
{
    public sealed partial class Settings
    {

        /// <summary>
        /// Writes the current account state to the user-info file, or only sets IsNeedUserInfo when
        /// there is nothing worth writing. Element order follows the order of the statements below.
        /// A loader looks elements up by the names passed to CreateElement, so renaming one changes
        /// the file format even where the property name stays the same.
        /// </summary>
        public void SaveUserInfo()
        {
            // Makes the emptiness check, the flag update and the whole build-and-save run for one
            // caller at a time. Any other code that locks _userInfoLock is excluded for the same
            // span.
            lock (_userInfoLock)
            {
                // All three conditions must hold to skip the write. Example: with
                // TotalColdStorageAccount 0, TotalSpaceAccount -1 and IsIntelli() false, only the
                // flag is set and no file is written. With TotalSpaceAccount 10, or with
                // IsIntelli() true even at zero totals, the else branch saves the file.
                if (_OnlineSettings.TotalColdStorageAccount <= 0 && _OnlineSettings.TotalSpaceAccount <= 0 && !IsIntelli())
                {
                    // The file on disk is not touched on this path, so whatever was saved earlier
                    // stays in place. The flag is the only trace that fresh user info is wanted.
                    _OnlineSettings.IsNeedUserInfo = true;
                }
                else
                {
                    // A new document on each call, so nothing from an earlier save carries over.
                    // The root is created here but joins the document only at the end, once every
                    // child is in place.
                    XmlDocument uinfo = new XmlDocument();
                    XmlNode root = uinfo.CreateElement("UserInfo");

                    XmlElement IsAdmin = uinfo.CreateElement("IsAdmin");
                    // Each flag below is stored as "1" for true and "0" for false, never as
                    // "True"/"False". Code reading these elements back must compare against those
                    // two strings or their integer values.
                    IsAdmin.InnerText = _OnlineSettings.IsAdmin ? "1" : "0";
                    root.AppendChild(IsAdmin);

                    XmlElement AllowNonLocalDrives = uinfo.CreateElement("AllowNonLocalDrives");
                    AllowNonLocalDrives.InnerText = _OnlineSettings.AllowNonLocalDrivesBackup ? "1" : "0";
                    root.AppendChild(AllowNonLocalDrives);

                    XmlElement AllowCustomEncryption = uinfo.CreateElement("AllowCustomEncryption");
                    AllowCustomEncryption.InnerText = _OnlineSettings.AllowCustomEncryption ? "1" : "0";
                    root.AppendChild(AllowCustomEncryption);

                    XmlElement PlanType = uinfo.CreateElement("PlanType");
                    PlanType.InnerText = _OnlineSettings.planType.ToString();
                    root.AppendChild(PlanType);

                    XmlElement IsTrial = uinfo.CreateElement("IsTrial");
                    IsTrial.InnerText = _OnlineSettings.IsTrial ? "1" : "0";
                    root.AppendChild(IsTrial);

                    XmlElement RegEndDate = uinfo.CreateElement("RegEndDate");
                    // Stored as a Windows file time: a 64-bit count of 100-nanosecond intervals in
                    // UTC, written as decimal text. ToFileTimeUtc throws
                    // ArgumentOutOfRangeException for dates before the file-time epoch. There is
                    // no MinValue check here, unlike the timestamps in SaveConfig.
                    RegEndDate.InnerText = _OnlineSettings.registrationEndDate.ToFileTimeUtc().ToString();
                    root.AppendChild(RegEndDate);

                    XmlElement IsFreeAccount = uinfo.CreateElement("IsFreeAccount");
                    IsFreeAccount.InnerText = _OnlineSettings.IsFreeAccount ? "1" : "0";
                    root.AppendChild(IsFreeAccount);

                    XmlElement IsPremium = uinfo.CreateElement("IsPremium");
                    IsPremium.InnerText = _OnlineSettings.IsPremiumAccount ? "1" : "0";
                    root.AppendChild(IsPremium);

                    XmlElement IsColdStorageShown = uinfo.CreateElement("IsColdStorageShown");
                    IsColdStorageShown.InnerText = _OnlineSettings.IsColdStorageShown ? "1" : "0";
                    root.AppendChild(IsColdStorageShown);

                    XmlElement TotalColdStorageMachine = uinfo.CreateElement("TotalColdStorageMachine");
                    TotalColdStorageMachine.InnerText = _OnlineSettings.TotalColdStorageMachine.ToString();
                    root.AppendChild(TotalColdStorageMachine);

                    XmlElement UsedColdStorageMachine = uinfo.CreateElement("UsedColdStorageMachine");
                    UsedColdStorageMachine.InnerText = _OnlineSettings.UsedColdStorageMachine.ToString();
                    root.AppendChild(UsedColdStorageMachine);

                    XmlElement TotalColdStorageUser = uinfo.CreateElement("TotalColdStorageUser");
                    TotalColdStorageUser.InnerText = _OnlineSettings.TotalColdStorageUser.ToString();
                    root.AppendChild(TotalColdStorageUser);

                    XmlElement UsedColdStorageUser = uinfo.CreateElement("UsedColdStorageUser");
                    UsedColdStorageUser.InnerText = _OnlineSettings.UsedColdStorageUser.ToString();
                    root.AppendChild(UsedColdStorageUser);

                    XmlElement TotalColdStorageAccount = uinfo.CreateElement("TotalColdStorageAccount");
                    TotalColdStorageAccount.InnerText = _OnlineSettings.TotalColdStorageAccount.ToString();
                    root.AppendChild(TotalColdStorageAccount);

                    XmlElement UsedColdStorageAccount = uinfo.CreateElement("UsedColdStorageAccount");
                    UsedColdStorageAccount.InnerText = _OnlineSettings.UsedColdStorageAccount.ToString();
                    root.AppendChild(UsedColdStorageAccount);

                    XmlElement TotalSpaceMachine = uinfo.CreateElement("TotalSpaceMachine");
                    TotalSpaceMachine.InnerText = _OnlineSettings.TotalSpaceMachine.ToString();
                    root.AppendChild(TotalSpaceMachine);

                    XmlElement UsedSpaceMachine = uinfo.CreateElement("UsedSpaceMachine");
                    UsedSpaceMachine.InnerText = _OnlineSettings.UsedSpaceMachine.ToString();
                    root.AppendChild(UsedSpaceMachine);

                    XmlElement TotalSpaceUser = uinfo.CreateElement("TotalSpaceUser");
                    TotalSpaceUser.InnerText = _OnlineSettings.TotalSpaceUser.ToString();
                    root.AppendChild(TotalSpaceUser);

                    XmlElement UsedSpaceUser = uinfo.CreateElement("UsedSpaceUser");
                    UsedSpaceUser.InnerText = _OnlineSettings.UsedSpaceUser.ToString();
                    root.AppendChild(UsedSpaceUser);

                    XmlElement TotalSpaceAccount = uinfo.CreateElement("TotalSpaceAccount");
                    TotalSpaceAccount.InnerText = _OnlineSettings.TotalSpaceAccount.ToString();
                    root.AppendChild(TotalSpaceAccount);

                    XmlElement UsedSpaceAccount = uinfo.CreateElement("UsedSpaceAccount");
                    UsedSpaceAccount.InnerText = _OnlineSettings.UsedSpaceAccount.ToString();
                    root.AppendChild(UsedSpaceAccount);

                    // Element names from here on are shorter than the properties they hold: "OCR"
                    // holds IsOCREnabled, "MSSQL" holds IsMSSQLEnabled, and "Cap" holds
                    // IsCappingEnabled.
                    XmlElement IsOCR = uinfo.CreateElement("OCR");
                    IsOCR.InnerText = _OnlineSettings.IsOCREnabled ? "1" : "0";
                    root.AppendChild(IsOCR);

                    XmlElement IsMSSQL = uinfo.CreateElement("MSSQL");
                    IsMSSQL.InnerText = _OnlineSettings.IsMSSQLEnabled ? "1" : "0";
                    root.AppendChild(IsMSSQL);

                    XmlElement IsCappingEnabled = uinfo.CreateElement("Cap");
                    IsCappingEnabled.InnerText = _OnlineSettings.IsCappingEnabled ? "1" : "0";
                    root.AppendChild(IsCappingEnabled);

                    XmlElement AccountFlags = uinfo.CreateElement("AccountFlags");
                    AccountFlags.InnerText = _OnlineSettings.AccountFlags.ToString();
                    root.AppendChild(AccountFlags);

                    XmlElement UserID = uinfo.CreateElement("UserID");
                    UserID.InnerText = _OnlineSettings.UserID.ToString();
                    root.AppendChild(UserID);

                    // The dictionary itself is the lock object, so enumeration cannot run while
                    // other code holding the same lock changes it. Locks are taken in the order
                    // _userInfoLock, then ForcedCaps, and any other code taking both must use the
                    // same order.
                    lock (_OnlineSettings.ForcedCaps)
                    {
                        XmlNode ForcedCaps = uinfo.CreateElement("ForceCaps");
                        // Child names are numbered from 1 in enumeration order. The key travels
                        // inside the text, not in the element name, so the same key can get a
                        // different CAPn name from one save to the next.
                        int iCounter = 1;
                        foreach (var pair in _OnlineSettings.ForcedCaps)
                        {
                            XmlElement cap = uinfo.CreateElement(string.Format("CAP{0}", iCounter));
                            // Key and value are joined with a single pipe. Example: pairs (A, 5)
                            // and (B, 7) become <CAP1>A|5</CAP1><CAP2>B|7</CAP2> inside
                            // <ForceCaps>. An empty dictionary still writes an empty ForceCaps
                            // element.
                            string strVal = string.Format("{0}|{1}", pair.Key, pair.Value);
                            cap.InnerText = strVal;
                            ForcedCaps.AppendChild(cap);
                            iCounter++;
                        }
                        root.AppendChild(ForcedCaps);
                    }

                    // These elements are written only when IsPolar() is true. Otherwise they are
                    // absent altogether, not written with empty values, so a loader must allow
                    // them to be missing.
                    if (IsPolar())
                    {
                        XmlElement PolarAvailableDisksSlots = uinfo.CreateElement("PolarAvailableDisksSlots");
                        PolarAvailableDisksSlots.InnerText = _OnlineSettings.PolarAvailableDisksSlots.ToString();
                        root.AppendChild(PolarAvailableDisksSlots);

                        XmlElement IsStorageDevicesLimited = uinfo.CreateElement("IsStorageDevicesLimited");
                        // Written with plain ToString(), not the "1"/"0" form used for the flags
                        // above. Its text therefore takes whatever form that type's ToString
                        // produces.
                        IsStorageDevicesLimited.InnerText = _OnlineSettings.IsStorageDevicesLimited.ToString();
                        root.AppendChild(IsStorageDevicesLimited);

                        XmlElement PolarStorageDevicesPurchaseURL = uinfo.CreateElement("PolarStorageDevicesPurchaseURL");
                        // Assigning null to InnerText leaves the element empty instead of
                        // throwing, so a missing value saves as <PolarStorageDevicesPurchaseURL/>.
                        PolarStorageDevicesPurchaseURL.InnerText = _OnlineSettings.PolarStorageDevicesPurchaseURL;
                        root.AppendChild(PolarStorageDevicesPurchaseURL);


                        XmlNode PolarAllowedDrives = uinfo.CreateElement("PolarAllowedDrives");
                        // Each entry becomes
                        // <Drive><SerialNumber>key</SerialNumber><VolumeInfo>value</VolumeInfo></Drive>,
                        // so serial and volume stay paired by nesting. The order follows the
                        // dictionary's enumeration.
                        foreach (KeyValuePair<string, string> pair in _OnlineSettings.PolarAllowedDrives)
                        {
                            XmlElement Drive = uinfo.CreateElement("Drive");
                            XmlElement SerialNo = uinfo.CreateElement("SerialNumber");
                            SerialNo.InnerText = pair.Key;
                            XmlElement VolumeInfo = uinfo.CreateElement("VolumeInfo");
                            VolumeInfo.InnerText = pair.Value;

                            Drive.AppendChild(SerialNo);
                            Drive.AppendChild(VolumeInfo);
                            PolarAllowedDrives.AppendChild(Drive);
                        }
                        root.AppendChild(PolarAllowedDrives);
                    }

                    // These last two elements come after the conditional block, so their position
                    // in the file depends on whether the Polar elements were written.
                    XmlElement MaximumFileSize = uinfo.CreateElement("MaximumFileSize");
                    MaximumFileSize.InnerText = _OnlineSettings.MaximumFileSize.ToString();
                    root.AppendChild(MaximumFileSize);

                    XmlElement Mobiles = uinfo.CreateElement("Mobiles");
                    Mobiles.InnerText = _OnlineSettings.Mobiles ? "1" : "0";
                    root.AppendChild(Mobiles);

                    // The root joins the document only now. InnerXml of an XmlDocument with no
                    // declaration node is just the UserInfo element and its children.
                    uinfo.AppendChild(root);
                    // The markup goes out as a string together with _MK and a null last argument.
                    // Writing it to UserInfoPath is left entirely to SaveSecureFile.
                    SaveSecureFile(_DalvoniaPaths.UserInfoPath, _MK, uinfo.InnerXml, null);
                }
            }
        }

        /// <summary>
        /// Saves every client configuration value to ConfigPath as one Config element with one
        /// child per value. Unlike SaveUserInfo, it takes no lock and has no condition that skips
        /// the save. Each call rebuilds the whole file from _Configurations as it stands, so values
        /// changed on another thread partway through may be saved in a mix of old and new.
        /// </summary>
        public void SaveConfig()
        {
            XmlDocument cfg = new XmlDocument();
            XmlNode root = cfg.CreateElement("Config");

            XmlElement Compression = cfg.CreateElement("Compression");
            Compression.InnerText = _Configurations.Compression ? "1" : "0";
            root.AppendChild(Compression);

            XmlElement Gamemode = cfg.CreateElement("GameMode");
            Gamemode.InnerText = _Configurations.Gamemode ? "1" : "0";
            root.AppendChild(Gamemode);

            XmlElement SSL = cfg.CreateElement("EnableSSL");
            SSL.InnerText = _Configurations.EnableSSL ? "1" : "0";
            root.AppendChild(SSL);

            XmlElement ShowExitMessage = cfg.CreateElement("ShowExitMessage");
            ShowExitMessage.InnerText = _Configurations.ShowExitMessage ? "1" : "0";
            root.AppendChild(ShowExitMessage);

            XmlElement ShowBackgroundRunInfoBalloon = cfg.CreateElement("ShowBackgroundRunInfoBalloon");
            ShowBackgroundRunInfoBalloon.InnerText = _Configurations.ShowBackgroundRunInfoBalloon ? "1" : "0";
            root.AppendChild(ShowBackgroundRunInfoBalloon);

            XmlElement EnableMultiThreadedUpload = cfg.CreateElement("EnableMultiThreadedUpload");
            EnableMultiThreadedUpload.InnerText = _Configurations.EnableMultiThreadedUpload ? "1" : "0";
            root.AppendChild(EnableMultiThreadedUpload);

            // The element name is spelled as the property is. A loader matches this exact string,
            // so correcting the spelling in only one place would stop the value being read back.
            XmlElement EnbaleHybridBackup = cfg.CreateElement("EnbaleHybridBackup");
            EnbaleHybridBackup.InnerText = _Configurations.EnbaleHybridBackup ? "1" : "0";
            root.AppendChild(EnbaleHybridBackup);

            XmlElement EnableHybridFilters = cfg.CreateElement("EnableHybridFilters");
            EnableHybridFilters.InnerText = _Configurations.EnableHybridFilters ? "1" : "0";
            root.AppendChild(EnableHybridFilters);

            XmlElement LimitHybridBackupSize = cfg.CreateElement("LimitHybridBackupSize");
            LimitHybridBackupSize.InnerText = _Configurations.LimitHybridBackupSize ? "1" : "0";
            root.AppendChild(LimitHybridBackupSize);

            XmlElement CDPMode = cfg.CreateElement("CDPMode");
            // Always written with empty text, whatever the configuration holds. The element exists
            // but carries no value.
            CDPMode.InnerText = "";
            root.AppendChild(CDPMode);

            XmlElement EnablePause = cfg.CreateElement("AllowPause");
            EnablePause.InnerText = _Configurations.EnablePause ? "1" : "0";
            root.AppendChild(EnablePause);

            XmlElement EnableAppExit = cfg.CreateElement("AllowAppExit");
            EnableAppExit.InnerText = _Configurations.EnableAppExit ? "1" : "0";
            root.AppendChild(EnableAppExit);

            XmlElement EnableLog = cfg.CreateElement("EnableLog");
            EnableLog.InnerText = _Configurations.EnableLog ? "1" : "0";
            root.AppendChild(EnableLog);

            XmlElement EnableAutoExclude = cfg.CreateElement("EnableAutoExclude");
            EnableAutoExclude.InnerText = _Configurations.EnableAutoExclude ? "1" : "0";
            root.AppendChild(EnableAutoExclude);

            XmlElement EnableStream = cfg.CreateElement("EnableStream");
            EnableStream.InnerText = _Configurations.EnableStream ? "1" : "0";
            root.AppendChild(EnableStream);

            XmlElement EnableColdStorage = cfg.CreateElement("EnableColdStorage");
            EnableColdStorage.InnerText = _Configurations.EnableColdStorage ? "1" : "0";
            root.AppendChild(EnableColdStorage);

            XmlElement StorageType = cfg.CreateElement("StorageType");
            StorageType.InnerText = _Configurations.StorageType.ToString();
            root.AppendChild(StorageType);

            XmlElement AllowHiddenFiles = cfg.CreateElement("AllowHiddenFiles");
            AllowHiddenFiles.InnerText = _Configurations.AllowHiddenFiles ? "1" : "0";
            root.AppendChild(AllowHiddenFiles);

            XmlElement ShowHiddenFiles = cfg.CreateElement("ShowHiddenFiles");
            ShowHiddenFiles.InnerText = _Configurations.ShowHiddenFiles ? "1" : "0";
            root.AppendChild(ShowHiddenFiles);

            XmlElement AllowBackupMarkers = cfg.CreateElement("AllowBackupMarkers");
            AllowBackupMarkers.InnerText = _Configurations.AllowBackupMarkers ? "1" : "0";
            root.AppendChild(AllowBackupMarkers);

            XmlElement AllowBatteryMode = cfg.CreateElement("AllowBatteryMode");
            AllowBatteryMode.InnerText = _Configurations.AllowBatteryMode ? "1" : "0";
            root.AppendChild(AllowBatteryMode);

            XmlElement EnableContextMenu = cfg.CreateElement("EnableContextMenu");
            EnableContextMenu.InnerText = _Configurations.EnableContextMenu ? "1" : "0";
            root.AppendChild(EnableContextMenu);

            // The element names here differ from the properties: EnableCMInclude holds
            // EnableAddFiles, EnableCMExclude holds EnableRemoveFiles, and RunBackupNow holds
            // EnableRunBackupNow.
            XmlElement EnableCMInclude = cfg.CreateElement("EnableCMInclude");
            EnableCMInclude.InnerText = _Configurations.EnableAddFiles ? "1" : "0";
            root.AppendChild(EnableCMInclude);

            XmlElement EnableCMExclude = cfg.CreateElement("EnableCMExclude");
            EnableCMExclude.InnerText = _Configurations.EnableRemoveFiles ? "1" : "0";
            root.AppendChild(EnableCMExclude);

            XmlElement RunBackupNow = cfg.CreateElement("RunBackupNow");
            RunBackupNow.InnerText = _Configurations.EnableRunBackupNow ? "1" : "0";
            root.AppendChild(RunBackupNow);

            XmlElement BlockLevelExt = cfg.CreateElement("BlockLevelExt");
            BlockLevelExt.InnerText = _Configurations.BlockLevelExt.ToString();
            root.AppendChild(BlockLevelExt);

            // A list, not a single value. Each path becomes <Item path="..."/>, and an empty list
            // still writes an empty BlockLevelFiles element. SetAttribute escapes characters such
            // as quotes and ampersands, so any path string can be stored.
            XmlElement BlockLevelFiles = cfg.CreateElement("BlockLevelFiles");
            foreach (var file in _Configurations.BlockLevelFiles)
            {
                // OwnerDocument is cfg, the document that created BlockLevelFiles. Nodes must be
                // created by the same document they are appended into, or AppendChild throws.
                XmlElement ItemElem = BlockLevelFiles.OwnerDocument.CreateElement("Item");
                ItemElem.SetAttribute("path", file);
                BlockLevelFiles.AppendChild(ItemElem);
            }
            root.AppendChild(BlockLevelFiles);

            XmlElement ForcedVssExt = cfg.CreateElement("ForcedVssExt");
            ForcedVssExt.InnerText = _Configurations.ForcedVssExt.ToString();
            root.AppendChild(ForcedVssExt);

            // The element name does not match the value: ServicePageName holds OnlineServiceURL.
            XmlElement ServicePageName = cfg.CreateElement("ServicePageName");
            ServicePageName.InnerText = _Configurations.OnlineServiceURL;
            root.AppendChild(ServicePageName);

            XmlElement ExceptionsLogServiceURL = cfg.CreateElement("ExceptionsLogServiceURL");
            ExceptionsLogServiceURL.InnerText = _Configurations.ExceptionsLogServiceURL;
            root.AppendChild(ExceptionsLogServiceURL);

            XmlElement CacheFolder = cfg.CreateElement("CacheFolder");
            CacheFolder.InnerText = _Configurations.CacheFolder;
            root.AppendChild(CacheFolder);

            XmlElement HybridFolder = cfg.CreateElement("HybridBackupFolder");
            HybridFolder.InnerText = _Configurations.HybridBackupFolder;
            root.AppendChild(HybridFolder);

            XmlElement LinkSourceID = cfg.CreateElement("LinkSourceID");
            LinkSourceID.InnerText = _Configurations.LinkSourceID;
            root.AppendChild(LinkSourceID);

            XmlElement WifiSafelist = cfg.CreateElement("WifiSafelist");
            WifiSafelist.InnerText = _Configurations.WifiSafelist;
            root.AppendChild(WifiSafelist);

            XmlElement MandatoryUpdateVersionNumber = cfg.CreateElement("MandatoryUpdateVersionNumber");
            MandatoryUpdateVersionNumber.InnerText = _Configurations.MandatoryUpdateVersionNumber;
            root.AppendChild(MandatoryUpdateVersionNumber);

            XmlElement IsDeploymentEmailVarified = cfg.CreateElement("IsDeploymentEmailVarified");
            IsDeploymentEmailVarified.InnerText = _Configurations.IsDeploymentEmailVarified ? "1" : "0";
            root.AppendChild(IsDeploymentEmailVarified);

            XmlElement IsOldVersion = cfg.CreateElement("IsOldVersion");
            IsOldVersion.InnerText = _Configurations.IsOldVersion ? "1" : "0";
            root.AppendChild(IsOldVersion);

            XmlElement AllowAllWifi = cfg.CreateElement("AllowAllWifi");
            AllowAllWifi.InnerText = _Configurations.AllowAllWifi ? "1" : "0";
            root.AppendChild(AllowAllWifi);

            XmlElement EnableThrottling = cfg.CreateElement("ThrottleEnabled");
            EnableThrottling.InnerText = _Configurations.ThrottleEnabled ? "1" : "0";
            root.AppendChild(EnableThrottling);

            XmlElement ThrottleEnabledNow = cfg.CreateElement("IsThrottleEnabledNow");
            ThrottleEnabledNow.InnerText = _Configurations.IsThrottleEnabledNow ? "1" : "0";
            root.AppendChild(ThrottleEnabledNow);

            XmlElement ThrottleValue = cfg.CreateElement("ThrottleSpeedBytes");
            ThrottleValue.InnerText = _Configurations.ThrottleSpeedBytes.ToString();
            root.AppendChild(ThrottleValue);

            XmlElement EnableTimedThrottling = cfg.CreateElement("EnableTimedThrottling");
            EnableTimedThrottling.InnerText = _Configurations.EnableTimedThrottling ? "1" : "0";
            root.AppendChild(EnableTimedThrottling);

            XmlElement ThrottleStartTime = cfg.CreateElement("ThrottleStartTime");
            ThrottleStartTime.InnerText = _Configurations.ThrottleStartTime.ToString();
            root.AppendChild(ThrottleStartTime);

            XmlElement ThrottleEndTime = cfg.CreateElement("ThrottleEndTime");
            ThrottleEndTime.InnerText = _Configurations.ThrottleEndTime.ToString();
            root.AppendChild(ThrottleEndTime);

            XmlElement EnableBackupInterval = cfg.CreateElement("EnableBackupInterval");
            EnableBackupInterval.InnerText = _Configurations.EnableBackupInterval ? "1" : "0";
            root.AppendChild(EnableBackupInterval);

            XmlElement BackupInterval = cfg.CreateElement("BackupInterval");
            BackupInterval.InnerText = _Configurations.BackupInterval.ToString();
            root.AppendChild(BackupInterval);

            XmlElement ScheduleStartTime = cfg.CreateElement("ScheduleStartTime");
            ScheduleStartTime.InnerText = _Configurations.ScheduleStartTime.ToString();
            root.AppendChild(ScheduleStartTime);

            XmlElement ScheduleEndTime = cfg.CreateElement("ScheduleEndTime");
            ScheduleEndTime.InnerText = _Configurations.ScheduleEndTime.ToString();
            root.AppendChild(ScheduleEndTime);

            XmlElement ScheduleDays = cfg.CreateElement("ScheduleDays");
            ScheduleDays.InnerText = _Configurations.ScheduleDays.ToString();
            root.AppendChild(ScheduleDays);

            XmlElement BlockLevelInterval = cfg.CreateElement("BlockLevelInterval");
            BlockLevelInterval.InnerText = _Configurations.BlockLevelInterval.ToString();
            root.AppendChild(BlockLevelInterval);

            XmlElement AllowedConnectionsTypes = cfg.CreateElement("AllowedConnectionsTypes");
            AllowedConnectionsTypes.InnerText = _Configurations.AllowedConnectionsTypes.ToString();
            root.AppendChild(AllowedConnectionsTypes);

            XmlElement FullScanInterval = cfg.CreateElement("FullScanInterval");
            FullScanInterval.InnerText = _Configurations.FullScanInterval.ToString();
            root.AppendChild(FullScanInterval);

            // Names differ again: MaxThumbImageBytes holds thumbSizeBytes and HybridSizeinGB holds
            // HybridSizeinGB.
            XmlElement thumbSize = cfg.CreateElement("MaxThumbImageBytes");
            thumbSize.InnerText = _Configurations.thumbSizeBytes.ToString();
            root.AppendChild(thumbSize);

            XmlElement HybridSize = cfg.CreateElement("HybridSizeinGB");
            HybridSize.InnerText = _Configurations.HybridSizeinGB.ToString();
            root.AppendChild(HybridSize);

            XmlElement DelayStartMinutes = cfg.CreateElement("DelayStartMinutes");
            DelayStartMinutes.InnerText = _Configurations.DelayStartMinutes.ToString();
            root.AppendChild(DelayStartMinutes);

            XmlElement EnableRAWProcessing = cfg.CreateElement("EnableRAWProcessing");
            EnableRAWProcessing.InnerText = _Configurations.EnableRAWProcessing ? "1" : "0";
            root.AppendChild(EnableRAWProcessing);

            XmlElement IsColdSmartSelection = cfg.CreateElement("IsColdSmartSelection");
            IsColdSmartSelection.InnerText = _Configurations.IsColdSmartSelection ? "1" : "0";
            root.AppendChild(IsColdSmartSelection);

            XmlElement ShowNoConfigToast = cfg.CreateElement("ShowNoConfigToast");
            ShowNoConfigToast.InnerText = _Configurations.ShowNoConfigToast ? "1" : "0";
            root.AppendChild(ShowNoConfigToast);

            XmlElement LastTrialExpiredPopupShown = cfg.CreateElement("LastTrialExpiredPopupShown");
            // DateTime.MinValue means the popup was never shown and is stored as "0". The check is
            // required because MinValue is earlier than the file-time epoch and ToFileTimeUtc
            // would throw for it. Any other date is stored as its UTC file time.
            LastTrialExpiredPopupShown.InnerText = _Configurations.LastTrialExpiredPopupShown != DateTime.MinValue ? _Configurations.LastTrialExpiredPopupShown.ToFileTimeUtc().ToString() : 0.ToString();
            root.AppendChild(LastTrialExpiredPopupShown);

            XmlElement LastBackupNotConfiguredNotificationDate = cfg.CreateElement("LastBackupNotConfiguredNotificationDate");
            LastBackupNotConfiguredNotificationDate.InnerText = _Configurations.LastBackupNotConfiguredNotificationDate != DateTime.MinValue ? _Configurations.LastBackupNotConfiguredNotificationDate.ToFileTimeUtc().ToString() : 0.ToString();
            root.AppendChild(LastBackupNotConfiguredNotificationDate);

            XmlElement updateLevel = cfg.CreateElement("UpdateLevel");
            // The cast writes the enum's numeric value, not its name. Example: an updateLevel
            // whose underlying value is 2 is saved as "2", where ToString() alone would save the
            // member name.
            updateLevel.InnerText = ((int)_Configurations.updateLevel).ToString();
            root.AppendChild(updateLevel);

            // Short element names hold longer properties: LSCA is LastFailedClientAccess, LSOVR is
            // LastOldVersionFlagReceived, LSUC is LastUpdateCheck and LSSSLF is LastForcedSSL.
            // Each uses the same MinValue-to-"0" rule.
            XmlElement LSCA = cfg.CreateElement("LSCA");
            LSCA.InnerText = _Configurations.LastFailedClientAccess != DateTime.MinValue ? _Configurations.LastFailedClientAccess.ToFileTimeUtc().ToString() : 0.ToString();
            root.AppendChild(LSCA);

            XmlElement LASV = cfg.CreateElement("LSOVR");
            LASV.InnerText = _Configurations.LastOldVersionFlagReceived != DateTime.MinValue ? _Configurations.LastOldVersionFlagReceived.ToFileTimeUtc().ToString() : 0.ToString();
            root.AppendChild(LASV);

            XmlElement LSUC = cfg.CreateElement("LSUC");
            LSUC.InnerText = _Configurations.LastUpdateCheck != DateTime.MinValue ? _Configurations.LastUpdateCheck.ToFileTimeUtc().ToString() : 0.ToString();
            root.AppendChild(LSUC);

            XmlElement LastForcedSSL = cfg.CreateElement("LSSSLF");
            LastForcedSSL.InnerText = _Configurations.LastForcedSSL != DateTime.MinValue ? _Configurations.LastForcedSSL.ToFileTimeUtc().ToString() : 0.ToString();
            root.AppendChild(LastForcedSSL);

            XmlElement LastForcedLogs = cfg.CreateElement("LastForcedLogsSent");
            LastForcedLogs.InnerText = _Configurations.LastForcedLogsSent != DateTime.MinValue ? _Configurations.LastForcedLogsSent.ToFileTimeUtc().ToString() : 0.ToString();
            root.AppendChild(LastForcedLogs);

            XmlElement LastSuccessfullScan = cfg.CreateElement("LastSuccessScan");
            // This timestamp alone uses -1, not 0, for "never". A scan that has never succeeded
            // saves as "-1", so a reader can tell it apart from the 0 used by the other unset
            // timestamps.
            LastSuccessfullScan.InnerText = _Configurations.LastSuccessScan != DateTime.MinValue ? _Configurations.LastSuccessScan.ToFileTimeUtc().ToString() : (-1).ToString();
            root.AppendChild(LastSuccessfullScan);

            XmlElement ShowCESNotification = cfg.CreateElement("ShowCESNotification");
            ShowCESNotification.InnerText = _Configurations.ShowCESNotification ? "1" : "0";
            root.AppendChild(ShowCESNotification);

            // The element name differs from the property: MaxSpeedBytes holds nUploadSpeedMax.
            XmlElement MaxSpeedBytes = cfg.CreateElement("MaxSpeedBytes");
            MaxSpeedBytes.InnerText = _Configurations.nUploadSpeedMax.ToString();
            root.AppendChild(MaxSpeedBytes);

            // The pass-code flag is saved as EPC and the pass-code text itself, a few elements
            // below, as PC.
            XmlElement EnablePassCode = cfg.CreateElement("EPC");
            EnablePassCode.InnerText = _Configurations.EnablePassCode ? "1" : "0";
            root.AppendChild(EnablePassCode);

            XmlElement EnableSharing = cfg.CreateElement("EnableSharing");
            EnableSharing.InnerText = _Configurations.EnableSharing ? "1" : "0";
            root.AppendChild(EnableSharing);

            XmlElement EnableUninstall = cfg.CreateElement("EnableUninstall");
            EnableUninstall.InnerText = _Configurations.EnableUninstall ? "1" : "0";
            root.AppendChild(EnableUninstall);

            XmlElement RenameExcludedExtensions = cfg.CreateElement("RenameExcludedExtensions");
            RenameExcludedExtensions.InnerText = _Configurations.RenameExcludedExtensions;
            root.AppendChild(RenameExcludedExtensions);

            XmlElement RenameExclude = cfg.CreateElement("RenameExclude");
            RenameExclude.InnerText = _Configurations.RenameExclude;
            root.AppendChild(RenameExclude);

            XmlElement NonCompArchives = cfg.CreateElement("NonCompArchives");
            NonCompArchives.InnerText = _Configurations.NonCompArchives;
            root.AppendChild(NonCompArchives);

            XmlElement NonCompAudio = cfg.CreateElement("NonCompAudio");
            NonCompAudio.InnerText = _Configurations.NonCompAudio;
            root.AppendChild(NonCompAudio);

            XmlElement NonCompDocuments = cfg.CreateElement("NonCompDocuments");
            NonCompDocuments.InnerText = _Configurations.NonCompDocuments;
            root.AppendChild(NonCompDocuments);

            XmlElement NonCompImages = cfg.CreateElement("NonCompImages");
            NonCompImages.InnerText = _Configurations.NonCompImages;
            root.AppendChild(NonCompImages);

            XmlElement NonCompVideo = cfg.CreateElement("NonCompVideo");
            NonCompVideo.InnerText = _Configurations.NonCompVideo;
            root.AppendChild(NonCompVideo);

            XmlElement ForceCompressFiles = cfg.CreateElement("ForceCompressFiles");
            ForceCompressFiles.InnerText = _Configurations.ForceCompressFiles;
            root.AppendChild(ForceCompressFiles);

            XmlElement DontFollowJunctions = cfg.CreateElement("DontFollowJunctions");
            DontFollowJunctions.InnerText = _Configurations.DontFollowJunctions ? "1" : "0";
            root.AppendChild(DontFollowJunctions);

            XmlElement BackupOnMeteredConnection = cfg.CreateElement("BackupOnMeteredConnection");
            BackupOnMeteredConnection.InnerText = _Configurations.BackupOnMeteredConnection ? "1" : "0";
            root.AppendChild(BackupOnMeteredConnection);

            // Saved as the plain string held in _Configurations. The document goes to SaveXml with
            // no key argument.
            XmlElement PassCode = cfg.CreateElement("PC");
            PassCode.InnerText = _Configurations.PassCode;
            root.AppendChild(PassCode);

            XmlElement BrandUpgradeLink = cfg.CreateElement("BrandUpgradeLink");
            BrandUpgradeLink.InnerText = _Configurations.BrandUpgradeLink;
            root.AppendChild(BrandUpgradeLink);

            XmlElement ExcludeEmptyFolders = cfg.CreateElement("ExcludeEmptyFolders");
            ExcludeEmptyFolders.InnerText = _Configurations.ExcludeEmptyFolders ? "1" : "0";
            root.AppendChild(ExcludeEmptyFolders);


            XmlElement PostBackupPowerActions = cfg.CreateElement("PostBackupPowerActions");
            PostBackupPowerActions.InnerText = _Configurations.PostBackupPowerActions ? "1" : "0";
            root.AppendChild(PostBackupPowerActions);

            XmlElement BackupPowerActionsType = cfg.CreateElement("BackupPowerActionsType");
            BackupPowerActionsType.InnerText = _Configurations.BackupPowerActionsType.ToString();
            root.AppendChild(BackupPowerActionsType);

            XmlElement ForceClose = cfg.CreateElement("ForceClose");
            ForceClose.InnerText = _Configurations.ForceClose ? "1" : "0";
            root.AppendChild(ForceClose);

            XmlElement CreateShortcuts = cfg.CreateElement("CreateShortcuts");
            CreateShortcuts.InnerText = _Configurations.CreateShortcuts ? "1" : "0";
            root.AppendChild(CreateShortcuts);

            XmlElement NotifyWithNotification = cfg.CreateElement("NotifyWithNotification");
            NotifyWithNotification.InnerText = _Configurations.NotifyWithNotification ? "1" : "0";
            root.AppendChild(NotifyWithNotification);

            // As in SaveUserInfo, the root is attached only after all its children have been
            // appended.
            cfg.AppendChild(root);
            // The whole document is handed to SaveXml for ConfigPath. How it is written is up to
            // SaveXml.
            SaveXml(cfg, _DalvoniaPaths.ConfigPath);
        }


        #region Appconfig vars
        /// <summary>
        /// Reads AppConfig:InvisibleClient. It is true only when the value parses to exactly 1.
        /// Missing, empty, non-numeric or non-string values all give false.
        /// </summary>
        public bool IsInvisible()
        {
            bool res = false;

            try
            {
                // GetValue returns string.Empty for a missing key, and Convert.ToInt32 throws
                // FormatException on an empty string. That exception lands in the catch below. A
                // non-string stored value makes the cast throw InvalidCastException, which is
                // caught the same way.
                res = Convert.ToInt32((string)GetValue("AppConfig:InvisibleClient", SettingsType.FeaturesSetting)) == 1;
            }
            catch (Exception) { res = false; }

            return res;
        }

        /// <summary>
        /// Reads AppConfig:ForceAnimation with the same rule: "1" gives true, and anything
        /// unparsable gives false.
        /// </summary>
        public bool IsForceAnimation()
        {
            bool res = false;

            try
            {
                res = Convert.ToInt32((string)GetValue("AppConfig:ForceAnimation", SettingsType.FeaturesSetting)) == 1;
            }
            catch (Exception) { res = false; }

            return res;
        }

        /// <summary>
        /// Reads AppConfig:EnableRestComm. "1" gives true, other integers give false, and any
        /// exception also gives false.
        /// </summary>
        public bool IsRestful()
        {
            bool res = false;

            try { res = Convert.ToInt32((string)GetValue("AppConfig:EnableRestComm", SettingsType.FeaturesSetting)) == 1; }
            catch (Exception) { res = false; }

            return res;
        }

        /// <summary>
        /// Reads AppConfig:ADDeployment by exact string comparison instead of parsing. Example: "1"
        /// gives true, but "01", which parses to 1 in the accessors above, gives false here.
        /// </summary>
        public bool IsDeployment()
        {
            bool res = false;
            try
            {
                // A non-string value makes the cast throw, and the empty catch leaves res at
                // false. A null value compares unequal to "1" and also gives false.
                res = (string)GetValue("AppConfig:ADDeployment", SettingsType.FeaturesSetting) == "1" ? true : false;
            }
            catch (Exception) { }
            return res;
        }

        /// <summary>
        /// Unlike the other accessors, the fallback here is true. A missing or unparsable
        /// AllowRestoreFromDifferentAccount entry permits the restore. Only a value that parses to
        /// a number other than 1 returns false.
        /// </summary>
        public bool AllowRestoreFromDifferentAccount()
        {
            try
            {
                return Convert.ToInt32((string)GetValue("AppConfig:AllowRestoreFromDifferentAccount", SettingsType.FeaturesSetting)) == 1;
            }
            catch (Exception) { return true; }
        }

        /// <summary>
        /// Reads AppConfig:DisplayMobileApps, giving true only for a value that parses to 1 and
        /// false otherwise.
        /// </summary>
        public bool IsShowMobileApps()
        {
            bool res = false;
            try { res = Convert.ToInt32((string)GetValue("AppConfig:DisplayMobileApps", SettingsType.FeaturesSetting)) == 1; }
            catch (Exception) { res = false; }

            return res;
        }

        /// <summary>
        /// Returns the parsed AppConfig:MinutesToKeepForcedLogs value, or 0 when it is missing or
        /// not an integer. Any integer, including a negative one, is returned as it is, so callers
        /// must treat 0 and below as they see fit.
        /// </summary>
        public int ForcedLogsKeepSpanInMinutes()
        {
            int SettingsValue;
            try { SettingsValue = Convert.ToInt32((string)GetValue("AppConfig:MinutesToKeepForcedLogs", SettingsType.FeaturesSetting)); }
            catch (Exception) { SettingsValue = 0; }

            return SettingsValue;
        }

        /// <summary>
        /// Returns the parsed AppConfig:SendLogsEveryMinutes value with the same rule: an
        /// unreadable entry gives 0, and any integer is returned unchanged.
        /// </summary>
        public int ForcedLogsSendSpanInMinutes()
        {
            int SettingsValue;
            try { SettingsValue = Convert.ToInt32((string)GetValue("AppConfig:SendLogsEveryMinutes", SettingsType.FeaturesSetting)); }
            catch (Exception) { SettingsValue = 0; }

            return SettingsValue;
        }
        #endregion

        #region Setup

        /// <summary>
        /// Looks up Key in one of two stores chosen by settingType. For a named kind, a failed
        /// lookup returns string.Empty, not an exception. A value outside the declared enum
        /// members, such as (SettingsType)99, matches no case and returns null.
        /// </summary>
        public object GetValue(string Key, SettingsType settingType)
        {
            switch (settingType)
            {
                case SettingsType.OnlineSetup:
                    // OnlineSetup values always come back as strings through ToString(). A null
                    // stored value makes ToString throw NullReferenceException, which the catch
                    // turns into string.Empty, as it does with any other lookup failure.
                    try { return _OnlineSetup[Key].ToString(); }
                    catch { return string.Empty; }

                case SettingsType.FeaturesSetting:
                case SettingsType.REGISTRY:
                case SettingsType.String:
                case SettingsType.Settings_File_Read_Only:
                case SettingsType.APP_SETTINGS:
                case SettingsType.Configuration:
                    // All six remaining kinds share this one lookup. The stored object is returned
                    // as is, not converted to a string, so the accessors above depend on it being
                    // a string for their casts to succeed.
                    try { return _FeaturesSetting[Key]; }
                    catch { return string.Empty; }
            }
            return null;
        }

        /// <summary>
        /// Seven kinds, but GetValue treats only OnlineSetup differently. The other six all read
        /// the same _FeaturesSetting store, so choosing among them does not change the result.
        /// </summary>
        public enum SettingsType
        {
            OnlineSetup,
            FeaturesSetting,
            REGISTRY,
            String,
            Settings_File_Read_Only,
            APP_SETTINGS,
            Configuration
        }

        public void SetValue(string Key, string Value, SettingsType settingType)
        {

        }


        #endregion
    }
}
