/*
 * Fills the shared _Configurations object from one of three sources and then persists it. When a
 * config file exists at _DalvoniaPaths.ConfigPath and neither isForceFromXML nor bResetSettings is
 * set, values are read from that file's Config element. Otherwise, when XML is empty, they come
 * from the features settings through GetValue; otherwise they are parsed from the Settings element
 * of the XML string. Most fields are read in their own try/catch with a per-field fallback, while
 * unguarded reads let an exception reach one outer handler, which logs and, unless already
 * resetting, calls LoadConfigXML again with bResetSettings set. Each branch ends with SaveConfig,
 * and UpdatePaths runs afterwards whenever CacheFolder is non-empty.
 */
using System;
using System.IO;
using ZetaLongPaths;
using System.Xml;
using System.Security.Cryptography;
using System.Text;
using DalvoniaSharedLib;
using System.Collections.Generic;

namespace Dalvonia
{
    public sealed partial class Settings
    {
        /// <summary>
        /// Returns true when no exception escapes the chosen branch and the UpdatePaths step;
        /// otherwise it returns the result of a single reset retry. isForceFromXML only serves to
        /// skip the config file, and isKitting is read only in the XML branch, as the fallback for
        /// EnableColdStorage. The retry passes bResetSettings as true and isKitting as false, so
        /// recursion goes at most one level deep: a reset that fails returns false straight away.
        /// </summary>
        public bool LoadConfigXML(string XML, bool isForceFromXML = false, bool bResetSettings = false, bool isKitting = false)
        {
            try
            {
                WriteLog("Loading config.xml");
                // This existence check is only logged; the branch test below repeats it. Whichever
                // branch runs, every exception that is not caught locally ends in the single catch
                // at the end of the method.
                WriteLog($"Config file exists: {ZlpIOHelper.FileExists(_DalvoniaPaths.ConfigPath)} at location: {_DalvoniaPaths.ConfigPath}");
                WriteLog($"Force from XML: {isForceFromXML}");
                WriteLog($"Reset: {bResetSettings}");
                // Branch selection: the file on disk wins only when it exists and neither flag is
                // set. A reset therefore never reads this file. With XML empty it takes the
                // features branch, and with XML text it takes the XML branch.
                if (ZlpIOHelper.FileExists(_DalvoniaPaths.ConfigPath) && !isForceFromXML && !bResetSettings)
                {

                    WriteLog("Reading config from file");

                    // Load throws on malformed XML or on a read failure, and nothing in this
                    // branch catches it. A corrupt config file therefore goes straight to the
                    // outer handler, which reloads from features with bResetSettings set.
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.Load(_DalvoniaPaths.ConfigPath);
                    try
                    {
                        // Unlike most flags below, an empty element is mapped to "0" first and so
                        // reads as false. A missing element makes SelectSingleNode return null,
                        // InnerText throws, and the catch also gives false. Example: an empty
                        // NotifyWithNotification element gives false, while "1" or "yes" gives
                        // true.
                        _Configurations.NotifyWithNotification = (string.IsNullOrEmpty(xmlDocument.SelectSingleNode("Config/NotifyWithNotification").InnerText) ? "0" : xmlDocument.SelectSingleNode("Config/NotifyWithNotification").InnerText) != "0";
                    }
                    catch (Exception) { _Configurations.NotifyWithNotification = false; }

                    try
                    {
                        // Same empty-means-false handling as NotifyWithNotification, with false as
                        // the fallback when the element is missing.
                        _Configurations.CreateShortcuts = (string.IsNullOrEmpty(xmlDocument.SelectSingleNode("Config/CreateShortcuts").InnerText) ? "0" : xmlDocument.SelectSingleNode("Config/CreateShortcuts").InnerText) != "0";
                    }
                    catch (Exception) { _Configurations.CreateShortcuts = false; }

                  

                    // Flags written as InnerText != "0" are true for any text other than exactly
                    // "0", so an empty element, "false" or "2" all read as true. Only a missing
                    // element, whose null node throws on InnerText, reaches the catch and its
                    // default, which for Compression is true.
                    try
                    {
                        _Configurations.Compression = xmlDocument.SelectSingleNode("Config/Compression").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.Compression = true;
                    }
                    // No try/catch here. If GameMode is missing, the NullReferenceException leaves
                    // the branch, SaveConfig is skipped, and the outer handler reloads with a
                    // reset. Every other unguarded read in this branch behaves the same way.
                    _Configurations.Gamemode = xmlDocument.SelectSingleNode("Config/GameMode").InnerText != "0";

                    try
                    {
                        // A missing AllowPause element gives true, so pausing stays allowed when
                        // the file predates the element.
                        _Configurations.EnablePause = xmlDocument.SelectSingleNode("Config/AllowPause").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.EnablePause = true;
                    }

                    try
                    {
                        // A missing EnableSSL element gives false. The value read here later
                        // decides whether the service URLs are rewritten to https or to http.
                        _Configurations.EnableSSL = xmlDocument.SelectSingleNode("Config/EnableSSL").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.EnableSSL = false;
                    }

                    try
                    {
                        // This read checks the node for null itself instead of relying on the
                        // exception, so a missing MaxSpeedBytes takes the else path and gives 0.
                        // Non-numeric text still throws and the catch also gives 0.
                        XmlNode nUploadSpeedMax = xmlDocument.SelectSingleNode("Config/MaxSpeedBytes");
                        if (nUploadSpeedMax != null)
                            _Configurations.nUploadSpeedMax = (ulong)Convert.ToInt64(nUploadSpeedMax.InnerText);
                        else
                        {
                            _Configurations.nUploadSpeedMax = 0;
                        }
                    }
                    catch
                    {
                        _Configurations.nUploadSpeedMax = 0;
                    }

                    try
                    {
                        // ShowExitMessage and ShowBackgroundRunInfoBalloon both fall back to true
                        // when their element is missing.
                        _Configurations.ShowExitMessage = xmlDocument.SelectSingleNode("Config/ShowExitMessage").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.ShowExitMessage = true;
                    }

                    try
                    {
                        _Configurations.ShowBackgroundRunInfoBalloon = xmlDocument.SelectSingleNode("Config/ShowBackgroundRunInfoBalloon").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.ShowBackgroundRunInfoBalloon = true;
                    }




                    try
                    {
                        // EnableMultiThreadedUpload and the hybrid flags that follow fall back to
                        // false when missing.
                        _Configurations.EnableMultiThreadedUpload = xmlDocument.SelectSingleNode("Config/EnableMultiThreadedUpload").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.EnableMultiThreadedUpload = false;
                    }

                    try
                    {
                        // A false value here also clears the three hybrid password protection
                        // fields near the end of this branch, before SaveConfig runs.
                        _Configurations.EnbaleHybridBackup = xmlDocument.SelectSingleNode("Config/EnbaleHybridBackup").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.EnbaleHybridBackup = false;
                    }

                    try
                    {
                        _Configurations.EnableHybridFilters = xmlDocument.SelectSingleNode("Config/EnableHybridFilters").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.EnableHybridFilters = false;
                    }

                    try
                    {
                        _Configurations.LimitHybridBackupSize = xmlDocument.SelectSingleNode("Config/LimitHybridBackupSize").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.LimitHybridBackupSize = false;
                    }

                    try
                    {
                        // The AllowAppExit element feeds EnableAppExit, and a missing element
                        // gives true.
                        _Configurations.EnableAppExit = xmlDocument.SelectSingleNode("Config/AllowAppExit").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.EnableAppExit = true;
                    }

                    try
                    {
                        // The catch is empty, so a missing AllowHiddenFiles keeps whatever value
                        // _Configurations already held rather than a fixed default.
                        // ShowHiddenFiles below behaves the same way.
                        _Configurations.AllowHiddenFiles = xmlDocument.SelectSingleNode("Config/AllowHiddenFiles").InnerText != "0";
                    }
                    catch
                    {
                    }


                    try
                    {
                        _Configurations.ShowHiddenFiles = xmlDocument.SelectSingleNode("Config/ShowHiddenFiles").InnerText != "0";
                    }
                    catch
                    {
                    }

                    try
                    {
                        // A missing AllowBackupMarkers element gives false.
                        _Configurations.AllowBackupMarkers = xmlDocument.SelectSingleNode("Config/AllowBackupMarkers").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.AllowBackupMarkers = false;
                    }

                    // Unguarded like GameMode, so a missing AllowBatteryMode element aborts this
                    // branch and leads to the reset path.
                    _Configurations.AllowBatteryMode = xmlDocument.SelectSingleNode("Config/AllowBatteryMode").InnerText != "0";

                    try
                    {
                        // A missing EnableContextMenu element falls through to the catch, which
                        // reads DisableContextMenu instead.
                        _Configurations.EnableContextMenu = xmlDocument.SelectSingleNode("Config/EnableContextMenu").InnerText != "0";
                    }
                    catch
                    {
                        // DisableContextMenu is inverted: "0" there means the context menu is
                        // enabled. If that element is also missing, the exception thrown inside
                        // the catch is not handled here and reaches the outer handler.
                        _Configurations.EnableContextMenu = !(xmlDocument.SelectSingleNode("Config/DisableContextMenu").InnerText != "0");
                    }


                    try
                    {
                        // Element EnableCMInclude feeds EnableAddFiles, and EnableCMExclude
                        // further down feeds EnableRemoveFiles. Both default to false.
                        _Configurations.EnableAddFiles = xmlDocument.SelectSingleNode("Config/EnableCMInclude").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.EnableAddFiles = false;
                    }

                    try
                    {
                        // Element EPC feeds EnablePassCode and element PC feeds PassCode. Both are
                        // off or empty when missing.
                        _Configurations.EnablePassCode = xmlDocument.SelectSingleNode("Config/EPC").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.EnablePassCode = false;
                    }

                    try
                    {
                        // EnableSharing and EnableUninstall default to true when their elements
                        // are missing.
                        _Configurations.EnableSharing = xmlDocument.SelectSingleNode("Config/EnableSharing").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.EnableSharing = true;
                    }

                    try
                    {
                        _Configurations.EnableUninstall = xmlDocument.SelectSingleNode("Config/EnableUninstall").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.EnableUninstall = true;
                    }

                    try
                    {
                        // PassCode is copied as stored, with no GetSHA call. Only the XML branch
                        // applies GetSHA to an incoming passcode.
                        _Configurations.PassCode = xmlDocument.SelectSingleNode("Config/PC").InnerText;
                    }
                    catch (Exception)
                    {
                        _Configurations.PassCode = "";
                    }

                    try
                    {
                        _Configurations.EnableRemoveFiles = xmlDocument.SelectSingleNode("Config/EnableCMExclude").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.EnableRemoveFiles = false;
                    }

                    try
                    {
                        // The RunBackupNow element feeds EnableRunBackupNow and defaults to true
                        // here, while the XML branch defaults the same field to false.
                        _Configurations.EnableRunBackupNow = xmlDocument.SelectSingleNode("Config/RunBackupNow").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.EnableRunBackupNow = true;
                    }


                    // These flags and the throttle and block-level values below have no catch, so
                    // a missing element aborts the branch and causes a reset. Unlike the other two
                    // branches, IsThrottleEnabledNow is read directly here rather than derived
                    // from ThrottleEnabled and EnableTimedThrottling.
                    _Configurations.ThrottleEnabled = xmlDocument.SelectSingleNode("Config/ThrottleEnabled").InnerText != "0";
                    _Configurations.IsThrottleEnabledNow = xmlDocument.SelectSingleNode("Config/IsThrottleEnabledNow").InnerText != "0";
                    _Configurations.EnableTimedThrottling = xmlDocument.SelectSingleNode("Config/EnableTimedThrottling").InnerText != "0";
                    _Configurations.EnableLog = xmlDocument.SelectSingleNode("Config/EnableLog").InnerText != "0";

                    _Configurations.EnableAutoExclude = xmlDocument.SelectSingleNode("Config/EnableAutoExclude").InnerText != "0";
                    _Configurations.EnableStream = xmlDocument.SelectSingleNode("Config/EnableStream").InnerText != "0";
                    _Configurations.EnableColdStorage = xmlDocument.SelectSingleNode("Config/EnableColdStorage").InnerText != "0";

                    // int.Parse rejects empty text, decimals and values beyond Int32 range by
                    // throwing FormatException or OverflowException. Any of those ends this
                    // branch.
                    _Configurations.ThrottleSpeedBytes = int.Parse(xmlDocument.SelectSingleNode("Config/ThrottleSpeedBytes").InnerText);
                    _Configurations.ThrottleStartTime = int.Parse(xmlDocument.SelectSingleNode("Config/ThrottleStartTime").InnerText);
                    _Configurations.ThrottleEndTime = int.Parse(xmlDocument.SelectSingleNode("Config/ThrottleEndTime").InnerText);
                    _Configurations.BlockLevelExt = xmlDocument.SelectSingleNode("Config/BlockLevelExt").InnerText;
                    try
                    {
                        // Each Item child under BlockLevelFiles contributes its path attribute.
                        // The list is rebuilt from scratch before the loop, so entries from an
                        // earlier load never carry over.
                        XmlNodeList BlockLevelFiles = xmlDocument.SelectNodes("Config/BlockLevelFiles/Item");
                        _Configurations.BlockLevelFiles = new List<string>();
                        if (BlockLevelFiles != null)
                        {
                            foreach (XmlNode node in BlockLevelFiles)
                            {

                                // For the element nodes that SelectNodes returns here, Attributes
                                // is never null. An Item without a path attribute makes the
                                // indexer return null and InnerText throw, and the catch then
                                // replaces the list with an empty one, discarding items already
                                // added.
                                if (node.Attributes != null)
                                {
                                    string file = node.Attributes["path"].InnerText;
                                    _Configurations.BlockLevelFiles.Add(file);
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        _Configurations.BlockLevelFiles = new List<string>();
                    }

                    // This is logged after both the success and the catch path, so a count of 0
                    // can mean either no items or a failed parse.
                    WriteLog("_Configurations.BlockLevelFiles Count is: " + _Configurations.BlockLevelFiles.Count);
                    try
                    {
                        // A missing ForcedVssExt element gives an empty string.
                        _Configurations.ForcedVssExt = xmlDocument.SelectSingleNode("Config/ForcedVssExt").InnerText;
                    }
                    catch (Exception)
                    {
                        _Configurations.ForcedVssExt = "";
                    }

                    // The outer condition already requires bResetSettings to be false, so this
                    // block runs on every load through this branch.
                    if (!bResetSettings)
                    {
                        try
                        {
                            // An empty ServicePageName falls back first to the reseller URL, when
                            // branding is on and supplies one, and otherwise to the ServerPageName
                            // features value.
                            _Configurations.OnlineServiceURL = xmlDocument.SelectSingleNode("Config/ServicePageName").InnerText;
                            if(string.IsNullOrEmpty(_Configurations.OnlineServiceURL))
                            {
                                if(_brandingVars.IsBranded && !string.IsNullOrEmpty(_brandingVars.ResellerServiceURL))
                                {
                                    _Configurations.OnlineServiceURL = _brandingVars.ResellerServiceURL;
                                }
                                else
                                {
                                    _Configurations.OnlineServiceURL = GetValue("AppConfig:ServerPageName", Settings.SettingsType.FeaturesSetting).ToString();
                                }
                            }
                        }
                        catch
                        {
                            // A missing ServicePageName element skips the branding check and goes
                            // straight to the features value. If GetValue returned null, ToString
                            // would throw out of this catch into the outer handler.
                            _Configurations.OnlineServiceURL = GetValue("AppConfig:ServerPageName", Settings.SettingsType.FeaturesSetting).ToString();
                        }

                        try
                        {
                            // ExceptionsLogServiceURL has no branding step: empty or missing text
                            // is always replaced by the features value.
                            _Configurations.ExceptionsLogServiceURL = xmlDocument.SelectSingleNode("Config/ExceptionsLogServiceURL").InnerText;
                            if(string.IsNullOrEmpty( _Configurations.ExceptionsLogServiceURL))
                            {
                                _Configurations.ExceptionsLogServiceURL = GetValue("AppConfig:ExceptionsLogServiceURL", Settings.SettingsType.FeaturesSetting).ToString();
                            }
                        }
                        catch
                        {
                            _Configurations.ExceptionsLogServiceURL = GetValue("AppConfig:ExceptionsLogServiceURL", Settings.SettingsType.FeaturesSetting).ToString();
                        }
                        
                    }

                    try
                    {
                        // CacheFolder decides whether UpdatePaths runs at the end of the method.
                        // An empty or missing element leaves it empty, so that call is skipped.
                        _Configurations.CacheFolder = xmlDocument.SelectSingleNode("Config/CacheFolder").InnerText;
                        if (string.IsNullOrEmpty(_Configurations.CacheFolder))
                        {
                            _Configurations.CacheFolder = "";
                        }
                    }
                    catch
                    {
                        _Configurations.CacheFolder = "";
                    }

                    try
                    {
                        // An empty or missing HybridBackupFolder stays empty. The XML branch later
                        // compares against this value when it decides whether to rebuild the
                        // hybrid folder.
                        _Configurations.HybridBackupFolder = xmlDocument.SelectSingleNode("Config/HybridBackupFolder").InnerText;
                        if(string.IsNullOrEmpty(_Configurations.HybridBackupFolder))
                        {
                            _Configurations.HybridBackupFolder = "";
                        }
                    }
                    catch
                    {
                        _Configurations.HybridBackupFolder = "";
                    }

                    try
                    {
                        _Configurations.LinkSourceID = xmlDocument.SelectSingleNode("Config/LinkSourceID").InnerText;
                        if (string.IsNullOrEmpty(_Configurations.LinkSourceID))
                        {
                            // The cast to string passes null through unchanged, but it throws
                            // InvalidCastException if GetValue returns another type. Inside the
                            // catch below, that exception would reach the outer handler.
                            _Configurations.LinkSourceID = (string)GetValue("AppConfig:LinkSourceID", Settings.SettingsType.FeaturesSetting);
                        }
                    }
                    catch
                    {
                        _Configurations.LinkSourceID = (string)GetValue("AppConfig:LinkSourceID", Settings.SettingsType.FeaturesSetting);
                    }

                    try
                    {
                        // AllowAllWifi defaults to true. The WifiSafelist read further down can
                        // still force it to true.
                        _Configurations.AllowAllWifi = xmlDocument.SelectSingleNode("Config/AllowAllWifi").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.AllowAllWifi = true;
                    }

                    try
                    {
                        // IsOldVersion and IsDeploymentEmailVarified default to false when their
                        // elements are missing.
                        _Configurations.IsOldVersion = xmlDocument.SelectSingleNode("Config/IsOldVersion").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.IsOldVersion = false;
                    }

                    try
                    {
                        _Configurations.IsDeploymentEmailVarified = xmlDocument.SelectSingleNode("Config/IsDeploymentEmailVarified").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.IsDeploymentEmailVarified = false;
                    }

                    try
                    {
                        // BackupOnMeteredConnection is read only from the file when present. When
                        // missing, it defaults to false on Windows 10 and to true elsewhere, as
                        // reported by OSInfo.IsWin10.
                        _Configurations.BackupOnMeteredConnection = xmlDocument.SelectSingleNode("Config/BackupOnMeteredConnection").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.BackupOnMeteredConnection = (OSInfo.IsWin10) ? false : true;
                    }

                    try
                    {
                        // A missing DontFollowJunctions element gives false.
                        _Configurations.DontFollowJunctions = xmlDocument.SelectSingleNode("Config/DontFollowJunctions").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.DontFollowJunctions = false;
                    }

                    try
                    {
                        // An empty safelist forces AllowAllWifi to true even if the AllowAllWifi
                        // element said "0". This read must therefore come after that one for the
                        // override to hold.
                        _Configurations.WifiSafelist = xmlDocument.SelectSingleNode("Config/WifiSafelist").InnerText;
                        if (string.IsNullOrEmpty(_Configurations.WifiSafelist))
                        {
                            _Configurations.AllowAllWifi = true;
                        }
                    }
                    catch
                    {
                        _Configurations.WifiSafelist = string.Empty;
                        _Configurations.AllowAllWifi = true;
                    }

                    try
                    {
                        // MandatoryUpdateVersionNumber is kept as raw text, and a missing element
                        // gives an empty string.
                        _Configurations.MandatoryUpdateVersionNumber = xmlDocument.SelectSingleNode("Config/MandatoryUpdateVersionNumber").InnerText;
                    }
                    catch
                    {
                        _Configurations.MandatoryUpdateVersionNumber = string.Empty;
                    }


                    // This check sits after both URL reads, so an empty server URL at this point
                    // aborts the branch and lets the reset path supply one from branding or
                    // features.
                    if (string.IsNullOrEmpty(_Configurations.OnlineServiceURL))
                    {
                        throw new Exception("Failed reading server URL");
                    }

                    // EnableBackupInterval and BackupInterval are unguarded. The schedule fields
                    // are read only when interval mode is off. In interval mode the schedule
                    // times, days and power-action fields keep whatever values they already held.
                    _Configurations.EnableBackupInterval = xmlDocument.SelectSingleNode("Config/EnableBackupInterval").InnerText != "0";
                    _Configurations.BackupInterval = int.Parse(xmlDocument.SelectSingleNode("Config/BackupInterval").InnerText);
                    if (!_Configurations.EnableBackupInterval)
                    {
                        // ScheduleStartTime, ScheduleEndTime and ScheduleDays are unguarded, so a
                        // missing element here ends the branch, but only when interval mode is
                        // off.
                        _Configurations.ScheduleStartTime = int.Parse(xmlDocument.SelectSingleNode("Config/ScheduleStartTime").InnerText);
                        _Configurations.ScheduleEndTime = int.Parse(xmlDocument.SelectSingleNode("Config/ScheduleEndTime").InnerText);
                        _Configurations.ScheduleDays = int.Parse(xmlDocument.SelectSingleNode("Config/ScheduleDays").InnerText);


                        try
                        {
                            // The power-action fields fall back to false, 0 and false when their
                            // elements are missing.
                            _Configurations.PostBackupPowerActions = xmlDocument.SelectSingleNode("Config/PostBackupPowerActions").InnerText != "0";
                        }
                        catch (Exception)
                        {
                            _Configurations.PostBackupPowerActions = false;
                        }

                        try
                        {
                            _Configurations.BackupPowerActionsType = int.Parse(xmlDocument.SelectSingleNode("Config/BackupPowerActionsType").InnerText);
                        }
                        catch (Exception)
                        {
                            _Configurations.BackupPowerActionsType = 0;
                        }

                        try
                        {
                            _Configurations.ForceClose = xmlDocument.SelectSingleNode("Config/ForceClose").InnerText != "0";
                        }
                        catch (Exception)
                        {
                            _Configurations.ForceClose = false;
                        }


                    }

                    try
                    {
                        // A missing or non-integer BlockLevelInterval falls back to 1440.
                        _Configurations.BlockLevelInterval = int.Parse(xmlDocument.SelectSingleNode("Config/BlockLevelInterval").InnerText);
                    }
                    catch
                    {
                        _Configurations.BlockLevelInterval = 1440;
                    }


                    try
                    {
                        // A stored 0 is treated like a missing element and replaced with 7, so
                        // this field is never left at 0.
                        _Configurations.AllowedConnectionsTypes = int.Parse(xmlDocument.SelectSingleNode("Config/AllowedConnectionsTypes").InnerText);
                        if (_Configurations.AllowedConnectionsTypes == 0)
                            _Configurations.AllowedConnectionsTypes = 7;
                    }
                    catch
                    {
                        _Configurations.AllowedConnectionsTypes = 7;
                    }


                    try
                    {
                        // A missing or non-integer FullScanInterval falls back to 1440. Unlike the
                        // XML branch, a zero or negative value is kept here.
                        _Configurations.FullScanInterval = int.Parse(xmlDocument.SelectSingleNode("Config/FullScanInterval").InnerText);
                    }
                    catch
                    {
                        _Configurations.FullScanInterval = 1440;
                    }

                    try
                    {
                        // MaxThumbImageBytes is parsed as a ulong, so a negative value throws. The
                        // fallback is 1024 * 1024 * 40 = 41,943,040 bytes.
                        _Configurations.thumbSizeBytes = ulong.Parse(xmlDocument.SelectSingleNode("Config/MaxThumbImageBytes").InnerText);
                    }
                    catch (Exception)
                    {
                        _Configurations.thumbSizeBytes = 1024 * 1024 * 40;
                    }

                    try
                    {
                        // HybridSizeinGB falls back to 100 and DelayStartMinutes to 5 when missing
                        // or non-numeric.
                        _Configurations.HybridSizeinGB = int.Parse(xmlDocument.SelectSingleNode("Config/HybridSizeinGB").InnerText);
                    }
                    catch
                    {
                        _Configurations.HybridSizeinGB = 100;
                    }


                    try
                    {
                        _Configurations.DelayStartMinutes = int.Parse(xmlDocument.SelectSingleNode("Config/DelayStartMinutes").InnerText);
                    }
                    catch
                    {
                        _Configurations.DelayStartMinutes = 5;
                    }

                    try
                    {
                        // EnableRAWProcessing and ShowNoConfigToast default to true, and
                        // IsColdSmartSelection defaults to false.
                        _Configurations.EnableRAWProcessing = xmlDocument.SelectSingleNode("Config/EnableRAWProcessing").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.EnableRAWProcessing = true;
                    }



                    try
                    {
                        _Configurations.IsColdSmartSelection = xmlDocument.SelectSingleNode("Config/IsColdSmartSelection").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.IsColdSmartSelection = false;
                    }

                    try
                    {
                        _Configurations.ShowNoConfigToast = xmlDocument.SelectSingleNode("Config/ShowNoConfigToast").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.ShowNoConfigToast = true;
                    }

                    try
                    {
                        // Timestamps are stored as Windows file-time ticks. A missing node yields
                        // DateTime.MinValue directly. Non-numeric text makes Convert throw, and a
                        // negative number makes FromFileTimeUtc throw, so the catch also yields
                        // MinValue. The timestamps read under the element names LSCA, LSOVR, LSUC
                        // and LSSSLF, and LastForcedLogsSent, follow the same pattern.
                        XmlNode nLastTrialExpiredPopupShown = xmlDocument.SelectSingleNode("Config/LastTrialExpiredPopupShown");
                        _Configurations.LastTrialExpiredPopupShown = nLastTrialExpiredPopupShown != null ? DateTime.FromFileTimeUtc(Convert.ToInt64(nLastTrialExpiredPopupShown.InnerText)) : DateTime.MinValue;
                    }
                    catch
                    {
                        _Configurations.LastTrialExpiredPopupShown = DateTime.MinValue;
                    }




                    try
                    {
                        // Same file-time pattern, with DateTime.MinValue when the element is
                        // missing or unreadable.
                        XmlNode nLastBackupNotConfiguredNotificationDate = xmlDocument.SelectSingleNode("Config/LastBackupNotConfiguredNotificationDate");
                        _Configurations.LastBackupNotConfiguredNotificationDate = nLastBackupNotConfiguredNotificationDate != null ? DateTime.FromFileTimeUtc(Convert.ToInt64(nLastBackupNotConfiguredNotificationDate.InnerText)) : DateTime.MinValue;
                    }
                    catch
                    {
                        _Configurations.LastBackupNotConfiguredNotificationDate = DateTime.MinValue;
                    }

                    try
                    {
                        XmlNode updateLevelNode = xmlDocument.SelectSingleNode("Config/UpdateLevel");
                        // Any integer text is cast to UpdateLevel, including values that have no
                        // named member. A missing node gives Regular without an exception, and
                        // non-numeric text gives Regular through the catch.
                        _Configurations.updateLevel = (Configurations.UpdateLevel)(updateLevelNode != null ? Convert.ToInt32(updateLevelNode.InnerText) : (int)Configurations.UpdateLevel.Regular);
                    }
                    catch
                    {
                        _Configurations.updateLevel = Configurations.UpdateLevel.Regular;
                    }

                    try
                    {
                        // The element name LSCA feeds LastFailedClientAccess, following the same
                        // file-time pattern as the dates above.
                        XmlNode nLastFailedClientAccess = xmlDocument.SelectSingleNode("Config/LSCA");
                        _Configurations.LastFailedClientAccess = nLastFailedClientAccess != null ? DateTime.FromFileTimeUtc(Convert.ToInt64(nLastFailedClientAccess.InnerText)) : DateTime.MinValue;
                    }
                    catch
                    {
                        _Configurations.LastFailedClientAccess = DateTime.MinValue;
                    }

                    try
                    {
                        // The element name LSOVR feeds LastOldVersionFlagReceived.
                        XmlNode nLastOldVersionFlagReceived = xmlDocument.SelectSingleNode("Config/LSOVR");
                        _Configurations.LastOldVersionFlagReceived = nLastOldVersionFlagReceived != null ? DateTime.FromFileTimeUtc(Convert.ToInt64(nLastOldVersionFlagReceived.InnerText)) : DateTime.MinValue;
                    }
                    catch
                    {
                        _Configurations.LastOldVersionFlagReceived = DateTime.MinValue;
                    }

                    try
                    {
                        // The element name LSUC feeds LastUpdateCheck.
                        XmlNode nLastUpdateCheck = xmlDocument.SelectSingleNode("Config/LSUC");
                        _Configurations.LastUpdateCheck = nLastUpdateCheck != null ? DateTime.FromFileTimeUtc(Convert.ToInt64(nLastUpdateCheck.InnerText)) : DateTime.MinValue;
                    }
                    catch
                    {
                        _Configurations.LastUpdateCheck = DateTime.MinValue;
                    }

                    try
                    {
                        // The element name LSSSLF feeds LastForcedSSL.
                        XmlNode nLastForcedSSL = xmlDocument.SelectSingleNode("Config/LSSSLF");
                        _Configurations.LastForcedSSL = nLastForcedSSL != null ? DateTime.FromFileTimeUtc(Convert.ToInt64(nLastForcedSSL.InnerText)) : DateTime.MinValue;
                    }
                    catch
                    {
                        _Configurations.LastForcedSSL = DateTime.MinValue;
                    }

                    try
                    {
                        XmlNode nLastForcedLogsSent = xmlDocument.SelectSingleNode("Config/LastForcedLogsSent");
                        _Configurations.LastForcedLogsSent = nLastForcedLogsSent != null ? DateTime.FromFileTimeUtc(Convert.ToInt64(nLastForcedLogsSent.InnerText)) : DateTime.MinValue;
                    }
                    catch
                    {
                        _Configurations.LastForcedLogsSent = DateTime.MinValue;
                    }

                    try
                    {
                        XmlNode nLastSuccessScan = xmlDocument.SelectSingleNode("Config/LastSuccessScan");
                        // A stored 0 is rewritten to -1, so FromFileTimeUtc throws
                        // ArgumentOutOfRangeException and the catch sets MinValue. Passing 0
                        // through would give the file-time epoch instead. Example: "0" becomes
                        // "-1", the call throws, and the result is MinValue; a positive tick count
                        // gives a real UTC time.
                        string sLastSuccessScan = "-1";
                        if (nLastSuccessScan != null)
                        {
                            sLastSuccessScan = nLastSuccessScan.InnerText;
                            if (sLastSuccessScan == "0") // Invalid date
                                sLastSuccessScan = "-1";
                        }
                        _Configurations.LastSuccessScan = nLastSuccessScan != null ? DateTime.FromFileTimeUtc(Convert.ToInt64(sLastSuccessScan)) : DateTime.MinValue;
                    }
                    catch
                    {
                        _Configurations.LastSuccessScan = DateTime.MinValue;
                    }

                    try
                    {
                        // When StorageType is stored, it is taken as is and never checked against
                        // the account totals.
                        _Configurations.StorageType = int.Parse(xmlDocument.SelectSingleNode("Config/StorageType").InnerText);
                    }
                    catch
                    {
                        // When StorageType is missing or unparsable, it is inferred from
                        // _OnlineSettings: instant space plus cold storage gives
                        // InstantAndColdStorage, instant only gives InstantStorage, and cold only
                        // gives ColdStorage. If TotalSpaceAccount is 0 or less and
                        // TotalColdStorageAccount is 0, no case matches and the previous
                        // StorageType remains.
                        if (_OnlineSettings.TotalSpaceAccount > 0 && _OnlineSettings.TotalColdStorageAccount != 0)
                            _Configurations.StorageType = (int)StorageType.InstantAndColdStorage;
                        else if (_OnlineSettings.TotalSpaceAccount > 0 && _OnlineSettings.TotalColdStorageAccount == 0)
                            _Configurations.StorageType = (int)StorageType.InstantStorage;
                        else if (_OnlineSettings.TotalSpaceAccount <= 0 && _OnlineSettings.TotalColdStorageAccount != 0)
                            _Configurations.StorageType = (int)StorageType.ColdStorage;
                    }

                    try
                    {
                        // ShowCESNotification is parsed as an integer and is true only when
                        // greater than 0. "0" and negative values read false, while non-numeric
                        // text reads true through the catch.
                        _Configurations.ShowCESNotification = int.Parse(xmlDocument.SelectSingleNode("Config/ShowCESNotification").InnerText) > 0;
                    }
                    catch (Exception)
                    {
                        _Configurations.ShowCESNotification = true;
                    }
                    try
                    {
                        // The NonComp lists, ForceCompressFiles and the rename exclusions are
                        // copied as raw text with no splitting. Each becomes empty when its
                        // element is missing.
                        _Configurations.NonCompArchives = (xmlDocument.SelectSingleNode("Config/NonCompArchives").InnerText);
                    }
                    catch (Exception)
                    {
                        _Configurations.NonCompArchives = string.Empty;
                    }
                    try
                    {
                        _Configurations.NonCompAudio = (xmlDocument.SelectSingleNode("Config/NonCompAudio").InnerText);
                    }
                    catch (Exception)
                    {
                        _Configurations.NonCompAudio = string.Empty;
                    }
                    try
                    {
                        _Configurations.NonCompDocuments = (xmlDocument.SelectSingleNode("Config/NonCompDocuments").InnerText);
                    }
                    catch (Exception)
                    {
                        _Configurations.NonCompDocuments = string.Empty;
                    }
                    try
                    {
                        _Configurations.NonCompImages = (xmlDocument.SelectSingleNode("Config/NonCompImages").InnerText);
                    }
                    catch (Exception)
                    {
                        _Configurations.NonCompImages = string.Empty;
                    }
                    try
                    {
                        _Configurations.NonCompVideo = (xmlDocument.SelectSingleNode("Config/NonCompVideo").InnerText);
                    }
                    catch (Exception)
                    {
                        _Configurations.NonCompVideo = string.Empty;
                    }
                    try
                    {
                        _Configurations.ForceCompressFiles = (xmlDocument.SelectSingleNode("Config/ForceCompressFiles").InnerText);
                    }
                    catch (Exception)
                    {
                        _Configurations.ForceCompressFiles = string.Empty;
                    }
                    try
                    {
                        _Configurations.RenameExclude = (xmlDocument.SelectSingleNode("Config/RenameExclude").InnerText);
                    }
                    catch (Exception)
                    {
                        _Configurations.RenameExclude = string.Empty;
                    }
                    try
                    {
                        _Configurations.RenameExcludedExtensions = (xmlDocument.SelectSingleNode("Config/RenameExcludedExtensions").InnerText);
                    }
                    catch (Exception)
                    {
                        _Configurations.RenameExcludedExtensions = string.Empty;
                    }
                    if (!bResetSettings)
                    {
                        _Configurations.OnlineServiceURL = _Configurations.EnableSSL ? _Configurations.OnlineServiceURL.Replace("http://", "https://") : _Configurations.OnlineServiceURL.Replace("https://", "http://");
                        _Configurations.ExceptionsLogServiceURL = _Configurations.EnableSSL ? _Configurations.ExceptionsLogServiceURL.Replace("http://", "https://") : _Configurations.ExceptionsLogServiceURL.Replace("https://", "http://");
                    }

                    try
                    {
                        _Configurations.BrandUpgradeLink = (xmlDocument.SelectSingleNode("Config/BrandUpgradeLink").InnerText);
                    }
                    catch (Exception)
                    {
                        _Configurations.BrandUpgradeLink = string.Empty;
                    }

                    try
                    {
                        // A missing ExcludeEmptyFolders element gives false.
                        _Configurations.ExcludeEmptyFolders = xmlDocument.SelectSingleNode("Config/ExcludeEmptyFolders").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.ExcludeEmptyFolders = false;
                    }

                    // With hybrid backup off, the password protection flag, user name and password
                    // are emptied, so they are already cleared when SaveConfig runs.
                    if (_Configurations.EnbaleHybridBackup == false)
                    {
                        _Configurations.EnabledHybridPasswordProtection = false;
                        _Configurations.HybridPasswordProtectionUserName = string.Empty;
                        _Configurations.HybridPasswordProtectionPassword = string.Empty;
                    }

                    // SaveConfig is reached only after every unguarded read above has succeeded.
                    // An exception earlier skips it and leads to the reset path instead.
                    SaveConfig();

                    try
                    {
                        // Unlike the other two branches, this one loads the hybrid password
                        // protection file rather than saving it. Failures here are ignored and
                        // leave the current values in place.
                        LoadHybridPasswordProtectionFile();
                    }
                    catch (Exception)
                    {
                    }
                    
                }
                else if (string.IsNullOrEmpty(XML))
                {
                    // Reached when the file branch was skipped and XML is empty, which is also the
                    // branch every reset takes.
                    WriteLog("Reading config from provided XML");

                    string DalvoniaPath = AppDomain.CurrentDomain.BaseDirectory;
                    string _FeaturesPlain = string.Empty;
                    // The encrypted features file in the application folder is tried first.
                    // LoadSecureFile runs under _featuresLock, which serializes this call with any
                    // other code that holds the same lock.
                    bool bIsloadInFeaturesSecure = false;
                    lock (_featuresLock)
                    {
                        bIsloadInFeaturesSecure = LoadSecureFile(DalvoniaPath + OSSepChar + FeaturesNameEnc, _FK, ref _FeaturesPlain);
                    }

                    XmlDocument featuresDoc = new XmlDocument();


                    // When LoadSecureFile returns false, the plain features file is loaded
                    // instead. If that file is missing or malformed, Load throws, and during a
                    // reset the method then returns false.
                    if (bIsloadInFeaturesSecure)
                    {
                        featuresDoc.LoadXml(_FeaturesPlain);
                    }
                    else
                    {
                        featuresDoc.Load(DalvoniaPath + OSSepChar + FeaturesName);
                    }

                    // Values here come from GetValue with FeaturesSetting rather than from XML
                    // nodes. Calls outside a try/catch abort the branch if GetValue throws or
                    // returns null, since ToString is called on the result.
                    _Configurations.Compression = GetValue("AppConfig:Compression", SettingsType.FeaturesSetting).ToString() != "0";
                    _Configurations.Gamemode = GetValue("AppConfig:GameMode", SettingsType.FeaturesSetting).ToString() != "0";


                    _Configurations.EnablePause = GetValue("AppConfig:AllowPause", SettingsType.FeaturesSetting).ToString() != "0";
                    _Configurations.AllowHiddenFiles = GetValue("AppConfig:AllowHiddenFiles", SettingsType.FeaturesSetting).ToString() != "0";
                    _Configurations.ShowHiddenFiles = GetValue("AppConfig:ShowHiddenFiles", SettingsType.FeaturesSetting).ToString() != "0";
                    _Configurations.AllowBackupMarkers = GetValue("AppConfig:AllowBackupMarkers", SettingsType.FeaturesSetting).ToString() != "0";
                    _Configurations.AllowBatteryMode = GetValue("AppConfig:AllowBatteryMode", SettingsType.FeaturesSetting).ToString() != "0";

                    try
                    {
                        // Same empty-means-false rule as the file branch, with GetValue called
                        // twice for the same key.
                        _Configurations.CreateShortcuts = (string.IsNullOrEmpty(GetValue("AppConfig:CreateShortcuts", SettingsType.FeaturesSetting).ToString()) ? "0" : GetValue("AppConfig:CreateShortcuts", SettingsType.FeaturesSetting).ToString()) != "0";
                    }
                    catch (Exception) { _Configurations.CreateShortcuts = false; }




                    try
                    {
                        // Flags compared with == "1" need exactly "1", so "2" or "true" gives
                        // false. The != "0" flags would read true for those same values.
                        _Configurations.EnableSSL = GetValue("AppConfig:EnableSSL", SettingsType.FeaturesSetting).ToString() == "1";
                    }
                    catch
                    {
                        _Configurations.EnableSSL = false;
                    }

                    try
                    {
                        _Configurations.EnableMultiThreadedUpload = GetValue("AppConfig:EnableMultiThreadedUpload", SettingsType.FeaturesSetting).ToString() == "1";
                    }
                    catch
                    {
                        _Configurations.EnableMultiThreadedUpload = false;
                    }

                    try
                    {
                        _Configurations.EnbaleHybridBackup = GetValue("AppConfig:EnbaleHybridBackup", SettingsType.FeaturesSetting).ToString() == "1";
                    }
                    catch
                    {
                        _Configurations.EnbaleHybridBackup = false;
                    }

                    // Hybrid filters are always off when building from features, whatever the
                    // features file holds.
                    _Configurations.EnableHybridFilters = false;

                    try
                    {
                        _Configurations.LimitHybridBackupSize = GetValue("AppConfig:LimitHybridBackupSize", SettingsType.FeaturesSetting).ToString() == "1";
                    }
                    catch
                    {
                        _Configurations.LimitHybridBackupSize = false;
                    }

                    try
                    {
                        // AllowAppExit gives true for any value other than "0", and also gives
                        // true when GetValue throws.
                        _Configurations.EnableAppExit = GetValue("AppConfig:AllowAppExit", SettingsType.FeaturesSetting).ToString() != "0";
                    }
                    catch
                    {
                        _Configurations.EnableAppExit = true;
                    }


                    try
                    {
                        _Configurations.EnableContextMenu = GetValue("AppConfig:EnableContextMenu", SettingsType.FeaturesSetting).ToString() != "0";
                    }
                    catch
                    {
                        // If EnableContextMenu cannot be read, DisableContextMenu decides instead,
                        // and "0" there means enabled. An exception in this fallback is not caught
                        // locally.
                        _Configurations.EnableContextMenu = GetValue("AppConfig:DisableContextMenu", SettingsType.FeaturesSetting).ToString() == "0";
                    }

                    // EnableCMInclude, EnableCMExclude and RunBackupNow have no fallback here, so
                    // a failing GetValue on any of them aborts the branch.
                    _Configurations.EnableAddFiles = GetValue("AppConfig:EnableCMInclude", SettingsType.FeaturesSetting).ToString() != "0";
                    _Configurations.EnableRemoveFiles = GetValue("AppConfig:EnableCMExclude", SettingsType.FeaturesSetting).ToString() != "0";
                    _Configurations.EnableRunBackupNow = GetValue("AppConfig:RunBackupNow", SettingsType.FeaturesSetting).ToString() != "0";
                    _Configurations.ThrottleEnabled = GetValue("AppConfig:ThrottleEnabled", SettingsType.FeaturesSetting).ToString() != "0";
                    _Configurations.EnableTimedThrottling = GetValue("AppConfig:EnableTimedThrottling", SettingsType.FeaturesSetting).ToString() != "0";
                    // IsThrottleEnabledNow is derived rather than read: it is true only when
                    // throttling is on and not timed. Throttling on and timed gives false, and
                    // throttling off also gives false.
                    if (_Configurations.ThrottleEnabled)
                    {
                        if (_Configurations.EnableTimedThrottling)
                        {
                            _Configurations.IsThrottleEnabledNow = false;
                        }
                        else
                            _Configurations.IsThrottleEnabledNow = true;
                    }
                    else
                    {
                        _Configurations.IsThrottleEnabledNow = false;
                    }

                    try
                    {
                        // EnableLog, EnableAutoExclude, EnableStream and EnableColdStorage each
                        // fall back to false when GetValue throws.
                        _Configurations.EnableLog = GetValue("AppConfig:EnableLog", SettingsType.FeaturesSetting).ToString() != "0";
                    }
                    catch
                    {
                        _Configurations.EnableLog = false;
                    }


                    try
                    {
                        _Configurations.EnableAutoExclude = GetValue("AppConfig:EnableAutoExclude", SettingsType.FeaturesSetting).ToString() != "0";
                    }
                    catch
                    {
                        _Configurations.EnableAutoExclude = false;
                    }

                    try
                    {
                        _Configurations.EnableStream = GetValue("AppConfig:EnableStream", SettingsType.FeaturesSetting).ToString() != "0";
                    }
                    catch
                    {
                        _Configurations.EnableStream = false;
                    }

                    try
                    {
                        _Configurations.EnableColdStorage = GetValue("AppConfig:EnableColdStorage", SettingsType.FeaturesSetting).ToString() != "0";
                    }
                    catch
                    {
                        _Configurations.EnableColdStorage = false;
                    }



                    // The throttle values are parsed without a catch, so a non-integer features
                    // value ends the branch. During a reset, the method then returns false.
                    _Configurations.ThrottleSpeedBytes = int.Parse(GetValue("AppConfig:ThrottleSpeedBytes", SettingsType.FeaturesSetting).ToString());
                    _Configurations.ThrottleStartTime = int.Parse(GetValue("AppConfig:ThrottleStartTime", SettingsType.FeaturesSetting).ToString());
                    _Configurations.ThrottleEndTime = int.Parse(GetValue("AppConfig:ThrottleEndTime", SettingsType.FeaturesSetting).ToString());
                    _Configurations.BlockLevelExt = GetValue("AppConfig:BlockLevelExt", SettingsType.FeaturesSetting).ToString();
                    // Block-level files are never taken from features; the list always starts
                    // empty here.
                    _Configurations.BlockLevelFiles = new List<string>();
                    try
                    {
                        _Configurations.ForcedVssExt = GetValue("AppConfig:ForcedVssExt", SettingsType.FeaturesSetting).ToString();
                    }
                    catch (Exception)
                    {
                        _Configurations.ForcedVssExt = "";
                    }
                    // With bResetSettings set, the service URLs are not assigned here and keep
                    // whatever values _Configurations already held. The SSL rewrite further down
                    // then acts on those earlier values.
                    if (!bResetSettings)
                    {
                        //location of server page this one needs local branding
                        if(_brandingVars.IsBranded && !string.IsNullOrEmpty(_brandingVars.ResellerServiceURL))
                        {
                            // A reseller URL from branding takes precedence over the
                            // ServerPageName features value whenever it is non-empty.
                            _Configurations.OnlineServiceURL = _brandingVars.ResellerServiceURL;
                        }
                        else
                        {
                            _Configurations.OnlineServiceURL = GetValue("AppConfig:ServerPageName", SettingsType.FeaturesSetting).ToString();
                        }
                        
                        // The exceptions log URL always comes from features, with no branding
                        // step.
                        _Configurations.ExceptionsLogServiceURL = GetValue("AppConfig:ExceptionsLogServiceURL", SettingsType.FeaturesSetting).ToString();
                    }

                    // These are fixed values for a fresh configuration: an empty safelist with all
                    // Wi-Fi allowed, and both IsOldVersion and IsDeploymentEmailVarified set to
                    // false.
                    _Configurations.LinkSourceID = (string)GetValue("AppConfig:LinkSourceID", SettingsType.FeaturesSetting);
                    _Configurations.WifiSafelist = "";
                    _Configurations.AllowAllWifi = true;
                    _Configurations.IsOldVersion = false;
                    _Configurations.IsDeploymentEmailVarified = false;

                    // Outside Windows 10 metered backup is always allowed. On Windows 10 it is
                    // allowed only when the features value is exactly "1".
                    if (!OSInfo.IsWin10)
                    {
                        _Configurations.BackupOnMeteredConnection = true;
                    }
                    else
                    {
                        _Configurations.BackupOnMeteredConnection = (GetValue("AppConfig:BackupOnMeteredConnection", SettingsType.FeaturesSetting).ToString() == "1") ? true : false;
                    }
                    _Configurations.DontFollowJunctions = false;
                    // CacheFolder is left empty here, so UpdatePaths is not called after this
                    // branch.
                    _Configurations.CacheFolder = string.Empty;
                    _Configurations.HybridBackupFolder = string.Empty;

                    // During a reset the URL is not refreshed, so an empty prior value throws
                    // here. The outer handler then returns false, because bResetSettings is
                    // already set.
                    if (string.IsNullOrEmpty(_Configurations.OnlineServiceURL))
                    {
                        throw new Exception("Failed reading server URL");
                    }

                    // Interval mode decides whether the schedule and power-action values are read
                    // at all. In interval mode they keep whatever values they already held.
                    _Configurations.EnableBackupInterval = GetValue("AppConfig:EnableBackupInterval", SettingsType.FeaturesSetting).ToString() != "0";
                    _Configurations.BackupInterval = int.Parse(GetValue("AppConfig:BackupInterval", SettingsType.FeaturesSetting).ToString());
                    if (!_Configurations.EnableBackupInterval)
                    {
                        // The schedule values have no catch, so a non-integer features value ends
                        // the branch.
                        _Configurations.ScheduleStartTime = int.Parse(GetValue("AppConfig:ScheduleStartTime", SettingsType.FeaturesSetting).ToString());
                        _Configurations.ScheduleEndTime = int.Parse(GetValue("AppConfig:ScheduleEndTime", SettingsType.FeaturesSetting).ToString());
                        _Configurations.ScheduleDays = int.Parse(GetValue("AppConfig:ScheduleDays", SettingsType.FeaturesSetting).ToString());

                        try
                        {
                            _Configurations.PostBackupPowerActions = GetValue("AppConfig:PostBackupPowerActions", SettingsType.FeaturesSetting).ToString() != "0";
                        }
                        catch (Exception)
                        {
                            _Configurations.PostBackupPowerActions = false;
                        }

                        try
                        {
                            _Configurations.BackupPowerActionsType = int.Parse(GetValue("AppConfig:BackupPowerActionsType", SettingsType.FeaturesSetting).ToString());
                        }
                        catch (Exception)
                        {
                            _Configurations.BackupPowerActionsType = 0;
                        }

                        try
                        {
                            _Configurations.ForceClose = GetValue("AppConfig:ForceClose", SettingsType.FeaturesSetting).ToString() != "0";
                        }
                        catch (Exception)
                        {
                            _Configurations.ForceClose = false;
                        }


                    }

                    try
                    {
                        // The numeric fallbacks match the file branch: 1440, 7 when missing or 0,
                        // 1440, 41,943,040 bytes, 100 and 5.
                        _Configurations.BlockLevelInterval = int.Parse(GetValue("AppConfig:BlockLevelInterval", SettingsType.FeaturesSetting).ToString());
                    }
                    catch
                    {
                        _Configurations.BlockLevelInterval = 1440;
                    }

                    try
                    {
                        _Configurations.AllowedConnectionsTypes = int.Parse(GetValue("AppConfig:AllowedConnectionsTypes", SettingsType.FeaturesSetting).ToString());
                        if (_Configurations.AllowedConnectionsTypes == 0)
                            _Configurations.AllowedConnectionsTypes = 7;
                    }
                    catch
                    {
                        _Configurations.AllowedConnectionsTypes = 7;
                    }

                    try
                    {
                        _Configurations.FullScanInterval = int.Parse(GetValue("AppConfig:FullScanInterval", SettingsType.FeaturesSetting).ToString());
                    }
                    catch
                    {
                        _Configurations.FullScanInterval = 1440;
                    }

                    try
                    {
                        _Configurations.thumbSizeBytes = ulong.Parse(GetValue("AppConfig:MaxThumbImageBytes", SettingsType.FeaturesSetting).ToString());
                    }
                    catch
                    {
                        _Configurations.thumbSizeBytes = 1024 * 1024 * 40;
                    }

                    try
                    {
                        _Configurations.HybridSizeinGB = int.Parse(GetValue("AppConfig:HybridSizeinGB", SettingsType.FeaturesSetting).ToString());
                    }
                    catch
                    {
                        _Configurations.HybridSizeinGB = 100;
                    }

                    try
                    {
                        _Configurations.DelayStartMinutes = int.Parse(GetValue("AppConfig:DelayStartMinutes", SettingsType.FeaturesSetting).ToString());
                    }
                    catch
                    {
                        _Configurations.DelayStartMinutes = 5;
                    }

                    try
                    {
                        _Configurations.EnableRAWProcessing = GetValue("AppConfig:EnableRAWProcessing", SettingsType.FeaturesSetting).ToString() != "0";
                    }
                    catch
                    {
                        _Configurations.EnableRAWProcessing = true;
                    }

                    // The exit message and the background-run balloon are always shown on a fresh
                    // configuration.
                    _Configurations.ShowExitMessage = true;
                    _Configurations.ShowBackgroundRunInfoBalloon = true;

                    // The SSL rewrite runs even during a reset, on the URLs left from before. A
                    // null URL would make Replace throw and end the branch.
                    _Configurations.OnlineServiceURL = _Configurations.EnableSSL ? _Configurations.OnlineServiceURL.Replace("http://", "https://") : _Configurations.OnlineServiceURL.Replace("https://", "http://");
                    _Configurations.ExceptionsLogServiceURL = _Configurations.EnableSSL ? _Configurations.ExceptionsLogServiceURL.Replace("http://", "https://") : _Configurations.ExceptionsLogServiceURL.Replace("https://", "http://");
                    
                    try
                    {
                        // BrandUpgradeLink is empty when GetValue throws. ExcludeEmptyFolders
                        // below falls back to false the same way.
                        _Configurations.BrandUpgradeLink = GetValue("AppConfig:BrandUpgradeLink", SettingsType.FeaturesSetting).ToString();
                    }
                    catch (Exception)
                    {
                        _Configurations.BrandUpgradeLink = string.Empty;
                    }

                    try
                    {
                        _Configurations.ExcludeEmptyFolders = GetValue("AppConfig:ExcludeEmptyFolders", SettingsType.FeaturesSetting).ToString() != "0";
                    }
                    catch
                    {
                        _Configurations.ExcludeEmptyFolders = false;
                    }

                    // Hybrid password protection is cleared whenever hybrid backup is off, before
                    // anything is saved.
                    if (_Configurations.EnbaleHybridBackup == false)
                    {
                        _Configurations.EnabledHybridPasswordProtection = false;
                        _Configurations.HybridPasswordProtectionUserName = string.Empty;
                        _Configurations.HybridPasswordProtectionPassword = string.Empty;
                    }

                    // Passcode protection is switched off with an empty passcode, and sharing and
                    // uninstall are allowed, regardless of any features values.
                    _Configurations.ShowNoConfigToast = true;



                    _Configurations.EnablePassCode = false;
                    _Configurations.EnableSharing = true;
                    _Configurations.EnableUninstall = true;
                    _Configurations.PassCode = "";

                    try
                    {
                        _Configurations.NotifyWithNotification = GetValue("AppConfig:NotifyWithNotification", SettingsType.FeaturesSetting).ToString() != "0";
                    }
                    catch (Exception) { _Configurations.NotifyWithNotification = false; }

                    // Unlike the file branch, which loads the hybrid password protection file,
                    // this branch writes it from the values just set.
                    SaveConfig();
                    SaveHybridPasswordProtectionFile();
                }
                else
                {
                    // Reached when XML text is supplied and the file branch was skipped. Values
                    // come from the Settings element of that text, and LoadXml throws on malformed
                    // text, which leads to a reset from features.
                    WriteLog("Building config from features and intializing default values");

                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(XML);


                    try
                    {
                        // An empty CreateShortcuts element maps to "0" and reads false, as in the
                        // other branches.
                        _Configurations.CreateShortcuts = (string.IsNullOrEmpty(xmlDocument.SelectSingleNode("Settings/CreateShortcuts").InnerText) ? "0" : xmlDocument.SelectSingleNode("Settings/CreateShortcuts").InnerText) != "0";
                    }
                    catch (Exception) { _Configurations.CreateShortcuts = false; }

                    try
                    {
                        _Configurations.EnablePassCode = xmlDocument.SelectSingleNode("Settings/EnableClientPasscode").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.EnablePassCode = false;
                    }

                    try
                    {
                        _Configurations.PassCode = xmlDocument.SelectSingleNode("Config/PC").InnerText;
                    }
                    catch (Exception)
                    {
                        _Configurations.PassCode = "";
                    }

                    try
                    {
                        _Configurations.Compression = xmlDocument.SelectSingleNode("Settings/Compression").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.Compression = true;
                    }

                    try
                    {
                        // GameMode has a fallback of true here, whereas the file branch reads it
                        // without a catch.
                        _Configurations.Gamemode = xmlDocument.SelectSingleNode("Settings/GameMode").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.Gamemode = true;
                    }

                    try
                    {
                        _Configurations.EnablePause = xmlDocument.SelectSingleNode("Settings/AllowPause").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.EnablePause = true;
                    }

                    try
                    {
                        _Configurations.AllowHiddenFiles = xmlDocument.SelectSingleNode("Settings/AllowHiddenFiles").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.AllowHiddenFiles = false;
                    }
                    try
                    {
                        _Configurations.EnableAppExit = xmlDocument.SelectSingleNode("Settings/AllowAppExit").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.EnableAppExit = true;
                    }


                    try
                    {
                        _Configurations.EnableSSL = xmlDocument.SelectSingleNode("Settings/EnableSSL").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.EnableSSL = false;
                    }

                    try
                    {
                        _Configurations.ShowExitMessage = xmlDocument.SelectSingleNode("Settings/ShowExitMessage").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.ShowExitMessage = true;
                    }

                    try
                    {
                        _Configurations.ShowBackgroundRunInfoBalloon = xmlDocument.SelectSingleNode("Settings/ShowBackgroundRunInfoBalloon").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.ShowBackgroundRunInfoBalloon = true;
                    }



                    try
                    {
                        _Configurations.EnableMultiThreadedUpload = xmlDocument.SelectSingleNode("Settings/EnableMultiThreadedUpload").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.EnableMultiThreadedUpload = false;
                    }

                    try
                    {
                        // The empty catches on ShowHiddenFiles and AllowAllWifi keep whatever
                        // value _Configurations already held when the element is missing.
                        _Configurations.ShowHiddenFiles = xmlDocument.SelectSingleNode("Settings/ShowHiddenFiles").InnerText != "0";
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        _Configurations.AllowAllWifi = xmlDocument.SelectSingleNode("Settings/AllowAllWifi").InnerText != "0";
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        // Unlike the file branch, an empty WifiSafelist does not force
                        // AllowAllWifi on here; only a missing element does.
                        _Configurations.WifiSafelist = xmlDocument.SelectSingleNode("Settings/WifiSafelist").InnerText;
                    }
                    catch (Exception)
                    {
                        _Configurations.WifiSafelist = "";
                        _Configurations.AllowAllWifi = true;
                    }

                    try
                    {
                        // MandatoryUpdateVersionNumber becomes an empty string when the element is
                        // missing.
                        _Configurations.MandatoryUpdateVersionNumber = xmlDocument.SelectSingleNode("Settings/MandatoryUpdateVersionNumber").InnerText;
                    }
                    catch (Exception)
                    {
                        _Configurations.MandatoryUpdateVersionNumber = "";
                    }

                    try
                    {
                        _Configurations.AllowBackupMarkers = xmlDocument.SelectSingleNode("Settings/AllowBackupMarkers").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.AllowBackupMarkers = false;
                    }

                    try
                    {
                        // A missing AllowBatteryMode element gives true in this branch.
                        _Configurations.AllowBatteryMode = xmlDocument.SelectSingleNode("Settings/AllowBatteryMode").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.AllowBatteryMode = true;
                    }

                    try
                    {
                        _Configurations.EnableContextMenu = xmlDocument.SelectSingleNode("Settings/EnableContextMenu").InnerText != "0";
                    }
                    catch
                    {
                        // There is no DisableContextMenu fallback in this branch; a missing
                        // element simply gives false.
                        _Configurations.EnableContextMenu = false;
                    }

                    try
                    {
                        _Configurations.EnableAddFiles = xmlDocument.SelectSingleNode("Settings/EnableCMInclude").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.EnableAddFiles = false;
                    }

                    try
                    {
                        _Configurations.EnableRemoveFiles = xmlDocument.SelectSingleNode("Settings/EnableCMExclude").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.EnableRemoveFiles = false;
                    }

                    try
                    {
                        _Configurations.EnablePassCode = xmlDocument.SelectSingleNode("Settings/EnableClientPasscode").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.EnablePassCode = false;
                    }

                    try
                    {
                        // Element EnableClientSharing feeds EnableSharing, and
                        // EnableUninstallingDalvonia feeds EnableUninstall. Both default to true.
                        _Configurations.EnableSharing = xmlDocument.SelectSingleNode("Settings/EnableClientSharing").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.EnableSharing = true;
                    }

                    try
                    {
                        _Configurations.EnableUninstall = xmlDocument.SelectSingleNode("Settings/EnableUninstallingDalvonia").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.EnableUninstall = true;
                    }

                    try
                    {
                        // The ClientPasscode text is stored as the result of GetSHA rather than as
                        // plain text. A missing element, or GetSHA throwing, leaves PassCode
                        // empty. This assignment runs after the earlier PassCode read, so it
                        // always sets the final value.
                        _Configurations.PassCode = GetSHA(xmlDocument.SelectSingleNode("Settings/ClientPasscode").InnerText);
                    }
                    catch (Exception)
                    {
                        _Configurations.PassCode = "";
                    }


                    try
                    {
                        _Configurations.EnableRunBackupNow = xmlDocument.SelectSingleNode("Settings/RunBackupNow").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        // RunBackupNow defaults to false in this branch, unlike the true fallback
                        // in the file branch.
                        _Configurations.EnableRunBackupNow = false;
                    }


                    try
                    {
                        _Configurations.ThrottleEnabled = xmlDocument.SelectSingleNode("Settings/ThrottleEnabled").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.ThrottleEnabled = false;
                    }

                    try
                    {
                        _Configurations.EnableTimedThrottling = xmlDocument.SelectSingleNode("Settings/EnableTimedThrottling").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.EnableTimedThrottling = false;
                    }



                    // The same derivation as in the features branch: IsThrottleEnabledNow is true
                    // only for throttling that is enabled and not timed.
                    if (_Configurations.ThrottleEnabled)
                    {
                        if (_Configurations.EnableTimedThrottling)
                        {
                            _Configurations.IsThrottleEnabledNow = false;
                        }
                        else
                            _Configurations.IsThrottleEnabledNow = true;
                    }
                    else
                    {
                        _Configurations.IsThrottleEnabledNow = false;
                    }

                    try
                    {
                        // The empty catch keeps the current EnableLog value when the element is
                        // missing.
                        _Configurations.EnableLog = xmlDocument.SelectSingleNode("Settings/EnableLog").InnerText != "0";
                    }
                    catch
                    {

                    }

                    try
                    {
                        _Configurations.EnableAutoExclude = xmlDocument.SelectSingleNode("Settings/EnableAutoExclude").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.EnableAutoExclude = true;
                    }

                    try
                    {
                        // EnableStream is read from the GenerateImage element in this format and
                        // defaults to true.
                        _Configurations.EnableStream = xmlDocument.SelectSingleNode("Settings/GenerateImage").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.EnableStream = true;
                    }

                    try
                    {
                        _Configurations.EnableColdStorage = xmlDocument.SelectSingleNode("Settings/EnableColdStorage").InnerText != "0";
                    }
                    catch
                    {
                        // A missing EnableColdStorage element takes the value of isKitting.
                        _Configurations.EnableColdStorage = (isKitting == true) ? true : false;
                    }

                    try
                    {
                        // A missing or non-integer ThrottleSpeedBytes gives -1. The throttle start
                        // and end times fall back to 0.
                        _Configurations.ThrottleSpeedBytes = int.Parse(xmlDocument.SelectSingleNode("Settings/ThrottleSpeedBytes").InnerText);
                    }
                    catch (Exception)
                    {
                        _Configurations.ThrottleSpeedBytes = -1;
                    }


                    try
                    {
                        _Configurations.ThrottleStartTime = int.Parse(xmlDocument.SelectSingleNode("Settings/ThrottleStartTime").InnerText);
                    }
                    catch (Exception)
                    {
                        _Configurations.ThrottleStartTime = 0;
                    }

                    try
                    {
                        _Configurations.ThrottleEndTime = int.Parse(xmlDocument.SelectSingleNode("Settings/ThrottleEndTime").InnerText);
                    }
                    catch (Exception)
                    {
                        _Configurations.ThrottleEndTime = 0;
                    }
                    try
                    {
                        _Configurations.BlockLevelExt = xmlDocument.SelectSingleNode("Settings/BlockLevelExt").InnerText;
                    }
                    catch (Exception)
                    {
                        _Configurations.BlockLevelExt = "";
                    }
                    // Block-level files are never taken from the XML; the list always starts empty
                    // here.
                    _Configurations.BlockLevelFiles = new List<string>();
                    try
                    {
                        _Configurations.ForcedVssExt = xmlDocument.SelectSingleNode("Settings/ForcedVssExt").InnerText;
                    }
                    catch (Exception)
                    {
                        _Configurations.ForcedVssExt = "";
                    }

                    try
                    {
                        // CacheFolder is taken as given, and a non-empty value makes UpdatePaths
                        // run at the end of the method.
                        _Configurations.CacheFolder = xmlDocument.SelectSingleNode("Settings/CacheFolder").InnerText;
                    }
                    catch
                    {
                        _Configurations.CacheFolder = string.Empty;
                    }

                    try
                    {
                        // A missing EnableBackupInterval element means interval mode, with
                        // BackupInterval defaulting to 120, so the schedule elements are never
                        // read.
                        _Configurations.EnableBackupInterval = xmlDocument.SelectSingleNode("Settings/EnableBackupInterval").InnerText != "0";
                    }
                    catch (Exception)
                    {
                        _Configurations.EnableBackupInterval = true;
                    }

                    try
                    {
                        _Configurations.BackupInterval = int.Parse(xmlDocument.SelectSingleNode("Settings/BackupInterval").InnerText);
                    }
                    catch (Exception)
                    {
                        _Configurations.BackupInterval = 120;
                    }

                    if (!_Configurations.EnableBackupInterval)
                    {
                        // ScheduleStartTime and ScheduleDays have no catch, so with interval mode
                        // off a missing or non-integer value sends the whole load to the reset
                        // path. ScheduleEndTime falls back to -1 instead.
                        _Configurations.ScheduleStartTime = int.Parse(xmlDocument.SelectSingleNode("Settings/ScheduleStartTime").InnerText);
                        try
                        {
                            _Configurations.ScheduleEndTime = int.Parse(xmlDocument.SelectSingleNode("Settings/ScheduleEndTime").InnerText);
                        }
                        catch (Exception)
                        {
                            _Configurations.ScheduleEndTime = -1;
                        }
                        _Configurations.ScheduleDays = int.Parse(xmlDocument.SelectSingleNode("Settings/ScheduleDays").InnerText);
                        try
                        {
                            // The power-action fields fall back to false, 0 and false, as in the
                            // other branches.
                            _Configurations.PostBackupPowerActions = xmlDocument.SelectSingleNode("Settings/PostBackupPowerActions").InnerText != "0";
                        }
                        catch (Exception)
                        {
                            _Configurations.PostBackupPowerActions = false;
                        }

                        try
                        {
                            _Configurations.BackupPowerActionsType = int.Parse(xmlDocument.SelectSingleNode("Settings/BackupPowerActionsType").InnerText);
                        }
                        catch (Exception)
                        {
                            _Configurations.BackupPowerActionsType = 0;
                        }
                        try
                        {
                            _Configurations.ForceClose = xmlDocument.SelectSingleNode("Settings/ForceClose").InnerText != "0";
                        }
                        catch (Exception)
                        {
                            _Configurations.ForceClose = false;
                        }


                    }
                    try
                    {
                        _Configurations.BlockLevelInterval = int.Parse(xmlDocument.SelectSingleNode("Settings/BlockLevelInterval").InnerText);
                    }
                    catch
                    {
                        _Configurations.BlockLevelInterval = 1440;
                    }


                    try
                    {
                        // A stored 0 is replaced with 7, just like a missing element.
                        _Configurations.AllowedConnectionsTypes = int.Parse(xmlDocument.SelectSingleNode("Settings/AllowedConnectionsTypes").InnerText);
                        if (_Configurations.AllowedConnectionsTypes == 0)
                            _Configurations.AllowedConnectionsTypes = 7;
                    }
                    catch
                    {
                        _Configurations.AllowedConnectionsTypes = 7;
                    }


                    try
                    {
                        // Element EnableHybrid feeds EnbaleHybridBackup. The path handling below
                        // can still switch it off.
                        _Configurations.EnbaleHybridBackup = xmlDocument.SelectSingleNode("Settings/EnableHybrid").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.EnbaleHybridBackup = false;
                    }

                    try
                    {
                        _Configurations.EnableHybridFilters = xmlDocument.SelectSingleNode("Settings/EnableHybridFilters").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.EnableHybridFilters = false;
                    }

                    try
                    {
                        // A missing HybridPath element throws on InnerText and ends in the catch
                        // below. The requested path is normalized, and the folder is rebuilt only
                        // when it differs from the one already configured.
                        string path = xmlDocument.SelectSingleNode("Settings/HybridPath").InnerText;

                        // Alternate separators become primary ones (on Windows, '/' becomes '\'),
                        // then any doubled '/' that remain are collapsed.
                        path = path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
                        path = path.Replace("//", "/");

                        // GetFilteredPath can yield several candidates, and only the first is
                        // used. An empty result is turned into an exception so that the catch
                        // handles it.
                        List<string> filteredList = DataXMLGenerator.GetFilteredPath(path);
                        if (filteredList.Count == 0)
                            throw new Exception("No path for Hybrid folder: " + path);

                        path = filteredList[0];


                        // Backslash pairs are collapsed to single backslashes, which would also
                        // shorten a UNC prefix. A path that started with a backslash therefore has
                        // its leading backslashes trimmed and exactly two put back. Example:
                        // \\server\\share becomes \server\share, then server\share, then
                        // \\server\share.
                        bool isNetworkPath = path.StartsWith("\\");
                        path = path.Replace("//", "/");
                        path = path.Replace("\\\\", "\\");
                        if (isNetworkPath)
                        {
                            path = path.TrimStart('\\');
                            path = string.Format(@"\\{0}", path);
                        }


                        // The current HybridBackupFolder is walked up three levels with
                        // GetParentPath and normalized the same way, giving the root compared with
                        // the new path. Example: D:\Hyb\a\b\c gives D:\Hyb. If GetParentPath
                        // throws, the empty catch leaves the full current folder as the value
                        // compared.
                        string currentParentPath = "";
                        if (!string.IsNullOrEmpty(_Configurations.HybridBackupFolder))
                        {
                            try
                            {
                                currentParentPath = _Configurations.HybridBackupFolder;
                                bool isCurrentNetworkPath = currentParentPath.StartsWith("\\");

                                string parent = ZlpPathHelper.GetParentPath(currentParentPath);
                                parent = ZlpPathHelper.GetParentPath(parent);
                                parent = ZlpPathHelper.GetParentPath(parent);

                                currentParentPath = parent;
                                currentParentPath = currentParentPath.Replace("//", "/");
                                currentParentPath = currentParentPath.Replace("\\\\", "\\");
                                if (isCurrentNetworkPath)
                                {
                                    currentParentPath = currentParentPath.TrimStart('\\');
                                    currentParentPath = string.Format(@"\\{0}", currentParentPath);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // Trailing separators are trimmed from both sides, so D:\Hyb\ and D:\Hyb
                        // compare as equal.
                        if (!string.IsNullOrEmpty(currentParentPath))
                        {
                            currentParentPath = currentParentPath.TrimEnd('\\', '/');
                        }

                        if (!string.IsNullOrEmpty(path))
                        {
                            path = path.TrimEnd('\\', '/');
                        }


                        // The comparison ignores case, so d:\hyb matches D:\Hyb. When the two
                        // match, neither HybridBackupFolder nor EnbaleHybridBackup is changed by
                        // this block.
                        if (string.Compare(currentParentPath, path, true) != 0)
                        {

                            // BuildHybridPath receives the normalized root and returns the folder
                            // actually used through its out parameter. When it returns false or an
                            // empty folder, hybrid backup is switched off.
                            _Configurations.HybridBackupFolder = path;
                            string sReturnHybridbackupFolder = "";
                            if (!BuildHybridPath(_Configurations.HybridBackupFolder, out sReturnHybridbackupFolder) ||
                            string.IsNullOrEmpty(sReturnHybridbackupFolder))
                            {
                                _Configurations.EnbaleHybridBackup = false;
                                _Configurations.HybridBackupFolder = "";
                            }
                            // This assignment runs in every case, so HybridBackupFolder ends up
                            // holding whatever BuildHybridPath returned through the out parameter.
                            _Configurations.HybridBackupFolder = sReturnHybridbackupFolder;


                        }
                    }
                    catch
                    {
                        // Any failure in the path handling above, including an empty filtered
                        // list, clears the hybrid folder and switches hybrid backup off.
                        _Configurations.EnbaleHybridBackup = false;
                        _Configurations.HybridBackupFolder = string.Empty;
                    }





                    try
                    {
                        // Element HybridHasLimit feeds LimitHybridBackupSize, and element
                        // LimitHybridSize feeds HybridSizeinGB, which falls back to 100.
                        _Configurations.LimitHybridBackupSize = xmlDocument.SelectSingleNode("Settings/HybridHasLimit").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.LimitHybridBackupSize = false;
                    }

                    try
                    {
                        _Configurations.HybridSizeinGB = int.Parse(xmlDocument.SelectSingleNode("Settings/LimitHybridSize").InnerText);
                    }
                    catch
                    {
                        _Configurations.HybridSizeinGB = 100;
                    }

                    try
                    {
                        // DelayStartMinutes falls back to 5 and EnableRAWProcessing to true, as in
                        // the other branches.
                        _Configurations.DelayStartMinutes = int.Parse(xmlDocument.SelectSingleNode("Settings/DelayStartMinutes").InnerText);
                    }
                    catch
                    {
                        _Configurations.DelayStartMinutes = 5;
                    }

                    try
                    {
                        _Configurations.EnableRAWProcessing = xmlDocument.SelectSingleNode("Settings/EnableRAWProcessing").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.EnableRAWProcessing = true;
                    }


                    try
                    {
                        _Configurations.FullScanInterval = int.Parse(xmlDocument.SelectSingleNode("Settings/FullScanInterval").InnerText);
                        // Only this branch replaces a zero or negative FullScanInterval with 1440.
                        if (_Configurations.FullScanInterval <= 0)
                            _Configurations.FullScanInterval = 1440;
                    }
                    catch
                    {
                        _Configurations.FullScanInterval = 1440;
                    }



                    try
                    {
                        // Element MaxImgSize feeds thumbSizeBytes. A value of 0 is replaced with
                        // 41,943,040 bytes, the same as a missing element.
                        _Configurations.thumbSizeBytes = ulong.Parse(xmlDocument.SelectSingleNode("Settings/MaxImgSize").InnerText);
                        if (_Configurations.thumbSizeBytes == 0)
                            _Configurations.thumbSizeBytes = 1024 * 1024 * 40;
                    }
                    catch
                    {
                        _Configurations.thumbSizeBytes = 1024 * 1024 * 40;
                    }



                    try
                    {
                        // URLs are not read from this XML, so the SSL rewrite acts on the values
                        // already held. The empty catch means a null URL does not stop the load.
                        _Configurations.OnlineServiceURL = _Configurations.EnableSSL ? _Configurations.OnlineServiceURL.Replace("http://", "https://") : _Configurations.OnlineServiceURL.Replace("https://", "http://");
                        _Configurations.ExceptionsLogServiceURL = _Configurations.EnableSSL ? _Configurations.ExceptionsLogServiceURL.Replace("http://", "https://") : _Configurations.ExceptionsLogServiceURL.Replace("https://", "http://");
                    }
                    catch (Exception) { }

                    try
                    {
                        _Configurations.BrandUpgradeLink = xmlDocument.SelectSingleNode("Settings/BrandUpgradeLink").InnerText;
                    }
                    catch (Exception)
                    {
                        _Configurations.BrandUpgradeLink = string.Empty;
                    }

                    try
                    {
                        // A missing NotifyWithNotification element gives false. Here an empty
                        // element reads true, because there is no empty-to-"0" mapping in this
                        // branch.
                        _Configurations.NotifyWithNotification = xmlDocument.SelectSingleNode("Settings/NotifyWithNotification").InnerText != "0";
                    }
                    catch (Exception) { _Configurations.NotifyWithNotification = false; }

                    try
                    {
                        _Configurations.ExcludeEmptyFolders = xmlDocument.SelectSingleNode("Settings/ExcludeEmptyFolders").InnerText != "0";
                    }
                    catch
                    {
                        _Configurations.ExcludeEmptyFolders = false;
                    }


                    try
                    {
                        // Password protection is read only while hybrid backup is still on after
                        // the path handling above, so a failed hybrid path also clears these
                        // fields. An empty element maps to "0" and reads false.
                        if (_Configurations.EnbaleHybridBackup)
                        {
                            _Configurations.EnabledHybridPasswordProtection = (string.IsNullOrEmpty(xmlDocument.SelectSingleNode("Settings/EnabledHybridPasswordProtection").InnerText) ? "0" : xmlDocument.SelectSingleNode("Settings/EnabledHybridPasswordProtection").InnerText) != "0";
                        }
                        else
                        {
                            _Configurations.EnabledHybridPasswordProtection = false;
                        }

                    }
                    catch
                    {
                        _Configurations.EnabledHybridPasswordProtection = false;
                    }

                    try
                    {
                        if (_Configurations.EnbaleHybridBackup)
                        {
                            // The user name is copied as given, and it is emptied when hybrid
                            // backup is off or the element is missing.
                            _Configurations.HybridPasswordProtectionUserName = xmlDocument.SelectSingleNode("Settings/HybridPasswordProtectionUserName").InnerText;
                        }
                        else
                        {
                            _Configurations.HybridPasswordProtectionUserName = string.Empty;
                        }

                    }
                    catch
                    {
                        _Configurations.HybridPasswordProtectionUserName = string.Empty;
                    }

                    try
                    {
                        if (_Configurations.EnbaleHybridBackup)
                        {
                            // A non-empty password is treated as Base64 RSA ciphertext. An empty
                            // element skips decryption and is stored empty.
                            string HybridPasswordProtectionPassword = xmlDocument.SelectSingleNode("Settings/HybridPasswordProtectionPassword").InnerText;
                            if (!string.IsNullOrEmpty(HybridPasswordProtectionPassword))
                            {
                                string decryptedPasswordProtectionKey = string.Empty;
                                try
                                {
                                    // The RSA key XML is read from the secure file DPK in the
                                    // application folder, using _DK from GetInstance. A failure or
                                    // an empty key throws, and the catch at the end of this block
                                    // stores an empty password.
                                    LoadSecureFile(ZlpPathHelper.Combine(AppDomain.CurrentDomain.BaseDirectory, DPK), GetInstance()._DK, ref decryptedPasswordProtectionKey);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Failed reading DPK", ex);
                                }

                                if (string.IsNullOrEmpty(decryptedPasswordProtectionKey))
                                {
                                    throw new Exception("Failed reading DPK. Key is null or empty");
                                }

                                try
                                {
                                    // The key XML is imported and the bytes are decrypted with
                                    // PKCS#1 v1.5 padding, because the fOAEP argument is false.
                                    // Invalid Base64, a mismatched key or an empty plaintext
                                    // throws and is rethrown with context, which ends in an empty
                                    // password.
                                    RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                                    rsa.FromXmlString(decryptedPasswordProtectionKey);

                                    byte[] encryptedBytes = Convert.FromBase64String(HybridPasswordProtectionPassword);
                                    byte[] decryptedBytes = rsa.Decrypt(encryptedBytes, false);

                                    string decryptedPassword = Encoding.UTF8.GetString(decryptedBytes);

                                    if (string.IsNullOrEmpty(decryptedPassword))
                                    {
                                        throw new Exception("Failed reading DPK DX or its simply empty");
                                    }

                                    HybridPasswordProtectionPassword = decryptedPassword;
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Failed reading DPK DX", ex);
                                }
                            }

                            // The decrypted text, not the Base64 ciphertext, is what ends up in
                            // _Configurations.
                            _Configurations.HybridPasswordProtectionPassword = HybridPasswordProtectionPassword;
                        }
                        else
                        {
                            _Configurations.HybridPasswordProtectionPassword = string.Empty;
                        }

                    }
                    catch
                    {
                        _Configurations.HybridPasswordProtectionPassword = string.Empty;
                    }


                    // When a non-empty passcode is enabled, most client actions are forced on,
                    // while adding files and sharing follow EnableContextMenu. This runs after
                    // every individual read, so it overrides the XML values for pause, app exit,
                    // exclude, run-now and uninstall.
                    if (_Configurations.EnablePassCode && !string.IsNullOrEmpty(_Configurations.PassCode))
                    {
                        _Configurations.EnableAddFiles = _Configurations.EnableContextMenu;
                        _Configurations.EnableSharing = _Configurations.EnableContextMenu;
                        _Configurations.EnableAppExit = true;
                        _Configurations.EnablePause = true;
                        _Configurations.EnableRemoveFiles = true;
                        _Configurations.EnableRunBackupNow = true;
                        _Configurations.EnableUninstall = true;
                    }

                    // As in the features branch, both the config and the hybrid password
                    // protection file are written from the values just set.
                    SaveConfig();
                    SaveHybridPasswordProtectionFile();
                }
                // This tail is shared by all three branches. Only the file and XML branches can
                // leave CacheFolder non-empty, because the features branch clears it. If
                // UpdatePaths throws, the outer handler treats it like a read failure.
                if (!string.IsNullOrEmpty(_Configurations.CacheFolder))
                {
                    UpdatePaths();
                }

                return true;

            }
            catch (Exception ex)
            {
                // After logging, a first failure retries once with bResetSettings true and XML
                // empty, which takes the features branch, and returns that result. A failure
                // during that reset, or any failure when the caller already asked for a reset,
                // returns false. Values assigned before the exception stay in _Configurations.
                WriteLogException("Exception loading config.xml... ", ex);
                //HINT if something went wrong we force reset (since something happened in config.xml
                if (!bResetSettings)
                    return LoadConfigXML("", false, true);

                return false;
            }
        }
    }
}
