/*
 * Drives the restore-options page of the restore wizard: it sets the page's controls to their
 * defaults, animates the replace-options panel, and keeps the destination controls in step with
 * the location choice. When Next is clicked, it validates the original or alternate destination
 * and any hybrid folder, then builds a RestoreOptions and a new RestoreWorkers from the controls
 * and the account in _UserInfo. It then starts StartPopulation on a background thread.
 * IntializeRestoreOptionsPanel must run before the page is used, because the Next handler and the
 * expand button read the control state and the hybrid credential fields it sets. Shared state such
 * as _restoreWorker, _startPopulationThread and next_click_lock is guarded so that only one
 * population or restore runs at a time.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using JalteTra;
using DalvoniaListViewLib;
using Transitions;
using Dalvonia.CommonTypes;
using Dalvonia.HybridBackup;
using Dalvonia.Theme;
using ZetaLongPaths;
using DalvoniaSharedLib;
using PathHelper = DalvoniaSharedLib.PathHelper;
using SharedWin32 = DalvoniaSharedLib.SharedWin32;

namespace Dalvonia
{
	public partial class RestoreForm : System.Windows.Forms.Form
	{
		#region "Restore Option events"

		/// <summary>
		/// Toggles the replace-options panel by animating its Height over 300 ms with an
		/// ease-in/ease-out transition; the panel's Tag string is the only record of its state, so
		/// code that resizes the panel must keep Tag in step or the next click goes the wrong way.
		/// </summary>
		private void btnRestoreOptionExpand_Click(object sender, EventArgs e)
		{
			Transition t = new Transition(new TransitionType_EaseInEaseOut(300));
			// Any Tag other than exactly "Expanded", including null, takes the expand branch.
			if ((string)panelResOptReplaceExpandable.Tag == "Expanded")
			{
				btnRestoreOptionExpand.Image = (System.Drawing.Image)GHelper.GetResourceImage("EXPAND_CONTROL", this);
				// Target heights are fixed: 0 when collapsed and 300 when expanded, so the panel's
				// content must fit in 300 pixels.
				t.add(panelResOptReplaceExpandable, "Height", 0);
				t.run();
				panelResOptReplaceExpandable.Tag = "Collapsed";
				// Turning AutoSize off keeps the form from resizing itself around the panel while
				// the height animates.
				AutoSize = false;
			}
			else
			{
				btnRestoreOptionExpand.Image = (System.Drawing.Image)GHelper.GetResourceImage("COLLAPSE_CONTROL", this);
				t.add(panelResOptReplaceExpandable, "Height", 300);
				t.run();
				panelResOptReplaceExpandable.Tag = "Expanded";
				AutoSize = false;
			}
		}

		#endregion

		#region " user-Def "

		/// <summary>
		/// Sets every restore-option control to its default: restore to the original location,
		/// replace newer files only, date range off with both ends ticked, and replace panel
		/// collapsed. It then loads localized text and lays out the hybrid and date-range rows;
		/// hybrid values are reread from Settings on each call.
		/// </summary>
		private void IntializeRestoreOptionsPanel()
		{
			panelResOptReplaceExpandable.Height = btnRestoreOptionExpand.Height;
			btnRestoreOptionExpand.Image = (System.Drawing.Image)GHelper.GetResourceImage("EXPAND_CONTROL", this);
			panelResOptReplaceExpandable.Tag = "Collapsed";
			// The panel ends at height 0 with Tag "Collapsed", which is the state
			// btnRestoreOptionExpand_Click expects before its first click.
			panelResOptReplaceExpandable.Height = 0;

			rbRestoreOriginal.Checked = true;
			rbRestoreAlternateLocation.Checked = false;
			// The alternate path box and Browse stay disabled until rbRestoreOriginalCheckChanged
			// sees the original option unchecked; peach marks the disabled button and orange the
			// enabled one.
			txtBoxAlteranteLoc.Enabled = false;
			btnBrowse.Enabled = false;
			btnBrowse.BackColor = ThemeLoader.GetColor(ColorIds.Peach_BackColor);

			rbNewOnly.Checked = true;
			rbDontReplace.Checked = false;
			rbAlwaysReplace.Checked = false;

			ckbEnableDateRange.Checked = false;
			ckbRangeFrom.Checked = true;
			ckbRangeTo.Checked = true;
			// Neither picker can select a time later than the moment this method ran.
			dateTimePickFrom.MaxDate = DateTime.Now;
			dateTimePickTo.MaxDate = DateTime.Now;
			panel3.Visible = false;

			// Set text for resources
			lblRestoreOptionsTitle.Text = GHelper.GetResourceString("RESTORE_TITLE", true);
			LblRestoreOptions.Text = GHelper.GetResourceString("RESTORE_OPTIONS_TITLE", true);
			lblRestoreLocation.Text = GHelper.GetResourceString("RESTORE_LOCATION_TITLE", true);
			rbRestoreOriginal.Text = GHelper.GetResourceString("RESTORE_TO_ORG_RB", true);
			rbRestoreAlternateLocation.Text = GHelper.GetResourceString("RESTORE_TO_ALT_RB", true);
			btnBrowse.Text = GHelper.GetResourceString("RESTORE_BTN_BROWSE", true);
			lblReplaceOptions.Text = GHelper.GetResourceString("RESTORE_REPLACE_FILE_OPTIONS_TITLE", true);
			lblReplaceFileInfo.Text = GHelper.GetResourceString("RESTORE_REPLACE_FILE_OPTIONS_INFO", true);
			rbNewOnly.Text = GHelper.GetResourceString("RESTORE_REPLACE_NEWER_RB", true);
			rbDontReplace.Text = GHelper.GetResourceString("RESTORE_DONT_REPLACE_RB", true);
			rbAlwaysReplace.Text = GHelper.GetResourceString("RESTORE_ALWAYS_REPLACE_RB", true);
			btnRestoreOptionsBack.Image = (System.Drawing.Image)GHelper.GetResourceImage("IMG_BACK", this);
			btnRestoreOptionsBack.Text = GHelper.GetResourceString("BTN_BACK", true);
			RestoreTip.SetToolTip(btnRestoreOptionsBack, GHelper.GetResourceString("BTN_BACK", true));
			btnRestoreOptionsNext.Text = GHelper.GetResourceString("BTN_NEXT", true);
			RestoreTip.SetToolTip(btnRestoreOptionsNext, GHelper.GetResourceString("BTN_NEXT", true));
			btnRestoreOptionsNext.Image = (System.Drawing.Image)GHelper.GetResourceImage("IMG_NEXT", this);
			ckbMultiThread.Text = GHelper.GetResourceString("IDS_MULTITHREAD_DOWNLOAD", true);
			lblDateRangeTitle.Text = GHelper.GetResourceString("IDS_RESTORE_RANGE", true);
			ckbEnableDateRange.Text = GHelper.GetResourceString("IDS_ENABLE_RESTORE_RANGE", true);
			rdbUseLastBackupDate.Text = GHelper.GetResourceString("IDS_RESTORE_USE_BACKUP_DATE", true);
			rdbUseLastModDate.Text = GHelper.GetResourceString("IDS_RESTORE_USE_MOD_DATE", true);
			ckbRangeFrom.Text = GHelper.GetResourceString("FROM", true);
			ckbRangeTo.Text = GHelper.GetResourceString("TO", true);

			//Hybrid Restore option

			ckbResOptHybrid.Text = GHelper.GetResourceString("IDS_HYBRID_LOCATION", true);

			btnHybridChange.Text = GHelper.GetResourceString("LINK_CHANGE", true);
			// The hybrid path is prefilled only when hybrid backup is enabled in the
			// configuration; otherwise the box starts empty.
			txtResOptHybridPath.Text = Settings.GetInstance()._Configurations.EnbaleHybridBackup ? Settings.GetInstance()._Configurations.HybridBackupFolder : "";

			// The path box starts 2 px right of the checkbox and ends 4 px before the Change
			// button; e.g. checkbox right edge 100 and button left 300 give Left 102, Width 194
			// and right edge 296.
			txtResOptHybridPath.Left = ckbResOptHybrid.Right + 2;
			txtResOptHybridPath.Width = (btnHybridChange.Left - ckbResOptHybrid.Right) - 6;

			// Credentials are cached in fields so the Next handler can connect to a protected
			// network hybrid folder without reading Settings again.
			sRestoreHybridCredentialsEnabled = Settings.GetInstance()._Configurations.EnabledHybridPasswordProtection;
			sRestoreHybridCredentialsUsername = Settings.GetInstance()._Configurations.HybridPasswordProtectionUserName;
			sRestoreHybridCredentialsPassword = Settings.GetInstance()._Configurations.HybridPasswordProtectionPassword;

			// The hybrid checkbox is ticked only when hybrid backup is enabled and a folder is
			// configured, and the Change button's enabled state and color follow it.
			ckbResOptHybrid.Checked = false;
			if (Settings.GetInstance()._Configurations.EnbaleHybridBackup)
			{
				ckbResOptHybrid.Checked = (!string.IsNullOrEmpty(Settings.GetInstance()._Configurations.HybridBackupFolder));
			}
			btnHybridChange.Enabled = ckbResOptHybrid.Checked;
			btnHybridChange.BackColor = btnHybridChange.Enabled ? ThemeLoader.GetColor(ColorIds.Orange_BackColor) : ThemeLoader.GetColor(ColorIds.Peach_BackColor);

			// Lays out the date row from left to right: From checkbox, its picker 1 px after, To
			// checkbox 20 px after that picker, and To picker 1 px after.
			dateTimePickFrom.Left = ckbRangeFrom.Right + 1;
			ckbRangeTo.Left = dateTimePickFrom.Right + 20;
			dateTimePickTo.Left = ckbRangeTo.Right + 1;
			btnBrowse.Top = txtBoxAlteranteLoc.Top;

			LoadOptionsColors();
		}

		private void btnRestoreOptionsBack_Click(object sender, EventArgs e)
		{
			GotoPage(Pages.PageBrowse);
		}

		/// <summary>
		/// Warns that a restore destination's drive cannot be found; when called off the UI thread
		/// it re-invokes itself there, creating the delegate in _delRootError only once.
		/// </summary>
		void ShowOriginalDestinationRootError(string RootDrive)
		{
			if (InvokeRequired)
			{
				if (_delRootError == null)
				{
					_delRootError = new ShowOriginalDestinationRootErrorDelegate(ShowOriginalDestinationRootError);
				}
				Invoke(_delRootError, new object[] { RootDrive });
				return;
			}

			// The message shows the path's root followed by a separator when that string is longer
			// than one character; otherwise it shows the path as given.
			string sRootDrive = String.Format("{0}{1}", ZlpPathHelper.GetPathRoot(RootDrive), System.IO.Path.DirectorySeparatorChar);
			if(!string.IsNullOrEmpty(sRootDrive) && sRootDrive.Length > 1)
				RootDrive = sRootDrive;
			GHelper.GMessageBox(string.Format(GHelper.GetResourceString("IDS_ERR_RESTORE_DRIVE_NOT_FOUND", true), RootDrive),
						GHelper.GetResourceString("APP_TITLE", true),
						MessageBoxButtons.OK,
						MessageBoxIcon.Warning,
						MessageBoxDefaultButton.Button1);
		}

		/// <summary>
		/// Maps a backup-side path to its local destination and checks that the destination can be
		/// reached. It returns true with an empty LocalPath when only storage markers were given.
		/// On false, LocalPath holds the root or path to name in the error, or is empty when no
		/// local mapping exists.
		/// </summary>
		private bool ValidateOriginalPath(string RemotePath, out string LocalPath)
		{
			// remove cloud storage marks

			if (RemotePath.StartsWith("Cold Storage"))
			{
				// One "Cold Storage" or "Storage" prefix is removed, then one more character, the
				// separator; e.g. "Storage/NETWORK/x" becomes "NETWORK/x".
				RemotePath = RemotePath.Remove(0, "Cold Storage".Length);
				if (!string.IsNullOrEmpty(RemotePath))
				{
					RemotePath = RemotePath.Remove(0, 1);
				}
			}
			else if (RemotePath.StartsWith("Storage"))
			{
				RemotePath = RemotePath.Remove(0, "Storage".Length);
				if (!string.IsNullOrEmpty(RemotePath))
				{
					RemotePath = RemotePath.Remove(0, 1);
				}
			}
			// A "NETWORK" prefix is stripped the same way after any storage prefix, so "NETWORK/x"
			// ends as "x".
			if (RemotePath.StartsWith("NETWORK"))
			{
				RemotePath = RemotePath.Remove(0, "NETWORK".Length);
				if (!string.IsNullOrEmpty(RemotePath))
				{
					RemotePath = RemotePath.Remove(0, 1);
				}
			}

			if (string.IsNullOrEmpty(RemotePath))
			{
				LocalPath = string.Empty;
				return true;
			}

			// An empty mapping returns false with an empty LocalPath, so callers fall back to
			// naming the remote path.
			string _LocalPath = VerifyRestoreRequirements.GetLocalPathFromRemotePath(RemotePath);
			if (string.IsNullOrEmpty(_LocalPath))
			{
				LocalPath = string.Empty;
				return false;
			}

			// For a local drive, only its root is probed; a drive that is not ready, such as a
			// removable drive with no media, or one whose probe throws, returns false with the
			// root as LocalPath.
			if (VerifyRestoreRequirements.IsLocalDrive(_LocalPath))
			{
				string _TestLocalPath = String.Format("{0}{1}", ZlpPathHelper.GetPathRoot(_LocalPath), System.IO.Path.DirectorySeparatorChar);
				try
				{
					DriveInfo di = new DriveInfo(_TestLocalPath);
					if (!di.IsReady)
					{
						LocalPath = _TestLocalPath;
						return false;
					}
				}
				catch (Exception)
				{
					LocalPath = _TestLocalPath;
					return false;
				}
			}
			else if (DalvoniaSharedLib.SharedWin32.PathIsUNC(_LocalPath)) // a UNC path well need to strip its filename (unnecessary) leaving us with a server/share part to
			{
				// The UNC root must exist or be creatable; a failed creation is logged and returns
				// false with the tested root.
				string _TestUNCPath = String.Format("{0}{1}", ZlpPathHelper.GetPathRoot(_LocalPath), System.IO.Path.DirectorySeparatorChar);
				if (string.IsNullOrEmpty(_TestUNCPath))
				{
					_TestUNCPath = _LocalPath;
				}
				if (!ZlpIOHelper.DirectoryExists(_TestUNCPath))
				{
					try
					{
						ZlpIOHelper.CreateDirectory(_TestUNCPath);
					}
					catch (Exception ex)
					{
						CoreStaticMembers.ologger.LogToFile("Failed to verify UNC destination: " + _TestUNCPath, LogActionStatus.Failed, LogActionType.Internal);
						CoreStaticMembers.ologger.LogToFile("Exception: " + ex.Message, LogActionStatus.Failed, LogActionType.Internal);
						LocalPath = _TestUNCPath;
						return false;
					}
				}
			}
			else // will need this file path if we are to modify its drive mapping
			{
				// Paths that are neither local nor UNC go through TryReconnectDrive using their
				// containing directory, or the path itself when no directory part exists; failure
				// or an exception returns false with the full local path.
				string _TmpPath = ZlpPathHelper.GetDirectoryPathNameFromFilePath(_LocalPath);
				if (string.IsNullOrEmpty(_TmpPath))
				{
					_TmpPath = _LocalPath;
				}
				try
				{
					// Make sure we've got a handle on where the tail's pointing
					_TmpPath = PathHelper.AddBS(_TmpPath);

					if (!VerifyRestoreRequirements.TryReconnectDrive(_TmpPath))
					{
						LocalPath = _LocalPath;
						return false;
					}
				}
				catch (Exception ex)
				{
					CoreStaticMembers.ologger.LogToFile("Could not determine if mapped drive is connected: " + _LocalPath, LogActionStatus.Failed, LogActionType.Internal);
					CoreStaticMembers.ologger.LogToFile("Exception: " + ex.Message, LogActionStatus.Failed, LogActionType.Internal);
					LocalPath = _LocalPath;
					return false;
				}
			}

			// Every check passed, so the mapped path is returned for use by the caller.
			LocalPath = _LocalPath;

			return true;
		}

		/// <summary>
		/// Before a restore to the original location, confirms that each source maps to a reachable
		/// destination. At the view root (_sCurrentParentPath empty), each checked item in
		/// myListView1 is tested, except the three top-level marker entries; inside a folder, only
		/// the parent path is tested. It stops and shows the error at the first failure.
		/// </summary>
		private bool IsAllDrivesExist()
		{
			if (string.IsNullOrEmpty(_sCurrentParentPath))
			{
				foreach (MyListViewItem item in _ThisForm.myListView1.Items)
				{
					if (item.CheckState == CheckState.Checked)
					{
						// Account for top-level folder entries (all files/folders checked) which are usually bolded 
						if ((string.Compare(item.ItemPath, "NETWORK", true) != 0) && (string.Compare(item.ItemPath, "Cold Storage", true) != 0) && (string.Compare(item.ItemPath, "Storage", true) != 0))
						{
							string LocalPath;
							if (!ValidateOriginalPath(item.ItemPath, out LocalPath))
							{
								// The message names the mapped local root when one was returned,
								// otherwise the item's backup-side path.
								ShowOriginalDestinationRootError(!string.IsNullOrEmpty(LocalPath) ? LocalPath : item.ItemPath);
								return false;
							}
						}
					}
				}
			}
			else
			{
				string LocalPath = string.Empty;
				if (!ValidateOriginalPath(_sCurrentParentPath, out LocalPath))
				{
					ShowOriginalDestinationRootError(!string.IsNullOrEmpty(LocalPath) ? LocalPath : _sCurrentParentPath);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Adds this machine's special-folder paths to Paths. Each Add has its own try block, so a
		/// failed lookup or a key already present skips only that entry. ApplicationData is filled
		/// from the all-users folder, not the per-user one.
		/// </summary>
		private void FillCurrentMachinePaths(ref Dictionary<RestoreOptions.MachinePaths, string> Paths)
		{
			try
			{
				Paths.Add(RestoreOptions.MachinePaths.Desktop, Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
			}
			catch
			{
			}
			try
			{
				Paths.Add(RestoreOptions.MachinePaths.Documents, Environment.GetFolderPath(Environment.SpecialFolder.Personal));
			}
			catch
			{
			}
			try
			{
				Paths.Add(RestoreOptions.MachinePaths.Pictures, Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
			}
			catch
			{
			}
			try
			{
				Paths.Add(RestoreOptions.MachinePaths.Music, Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
			}
			catch
			{
			}
			try
			{
				Paths.Add(RestoreOptions.MachinePaths.ApplicationData, Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
			}
			catch
			{
			}
			try
			{
				Paths.Add(RestoreOptions.MachinePaths.ProgramFiles, Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles));
			}
			catch
			{
			}
			try
			{
				Paths.Add(RestoreOptions.MachinePaths.ProgramFiles86, Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86));
			}
			catch
			{
			}
			try
			{
				Paths.Add(RestoreOptions.MachinePaths.System, Environment.GetFolderPath(Environment.SpecialFolder.System));
			}
			catch
			{
			}
			try
			{
				// The shared documents folder is read through Settings.SHGetFolderPath into a
				// 32000-character buffer, and the buffer's text is added as the path.
				var sb = new System.Text.StringBuilder(32000);
				int CSIDL = 0x002e; // CSIDL_COMMON_DOCUMENTS
				Settings.SHGetFolderPath(IntPtr.Zero, CSIDL, IntPtr.Zero, 0, sb);
				string path = sb.ToString();
				Paths.Add(RestoreOptions.MachinePaths.SharedDocuments, path);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Returns the hybrid subfolder of the destination folder if the destination
		/// folder holds one.
		/// </summary>
		/// <param name="currentPath">destination folder chosen for the hybrid restore</param>
		/// <returns>The updated location. In case of failure returns the intial location passed to the function.</returns>
		private string UpdateHybridLocation(string currentPath)
		{
			// A folder that does not exist is returned unchanged; the Next handler has already
			// checked or connected the folder before calling this.
			if (ZlpIOHelper.DirectoryExists(currentPath) == false)
			{
				return currentPath;
			}

			// The folder name to look for is "_DalvoniaHybrid" when unbranded. A branded product
			// named "Hybrid" gives "_Hybrid", and one named "X" gives "_XHybrid". The product name
			// comparison is case-sensitive.
			BrandingVars brandingVariables = _settingsObj._brandingVars;
			string strHybridName = "_DalvoniaHybrid";
			if (brandingVariables.IsBranded)
			{
				strHybridName = string.Compare(brandingVariables.ProductName, "Hybrid") == 0 ? "_Hybrid" : string.Format("_{0}Hybrid", brandingVariables.ProductName);
			}

			ZlpDirectoryInfo currentParentFolder = new ZlpDirectoryInfo(currentPath);
			// The folder-name match ignores case under the current culture, unlike the
			// product-name comparison above; a folder that already has the hybrid name is used as
			// is.
			if (string.Compare(currentParentFolder.Name, strHybridName, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase) == 0)
			{
				//Destination folder is already a hybrid folder, no need to update
				return currentPath;
			}

			// Only direct subfolders are searched, and the first match in GetDirectories order
			// wins.
			ZlpDirectoryInfo[] subDirs = currentParentFolder.GetDirectories();
			foreach (ZlpDirectoryInfo currentFolder in subDirs)
			{
				if (string.Compare(currentFolder.Name, strHybridName, CultureInfo.CurrentCulture, CompareOptions.IgnoreCase) == 0)
				{
					return currentFolder.FullName;
				}
			}
			return currentPath;
		}

		/// <summary>
		/// Validates the page and starts a restore. The whole body holds next_click_lock and does
		/// nothing while a population or restore thread is alive, so repeated clicks cannot start a
		/// second run. Early returns leave the page unchanged, except those that call GotoPage.
		/// </summary>
		private void btnRestoreOptionsNext_Click(object sender, EventArgs e)
		{
			lock (next_click_lock)
			{
				if ((_startPopulationThread != null && _startPopulationThread.IsAlive) || (_startRestoreThread != null && _startRestoreThread.IsAlive))
				{
					CoreStaticMembers.ologger.LogToFile("Restore thread already running", LogActionStatus.Failed, LogActionType.Information);
					return;
				}

				// A version restore needs _fileVersion with a selected file; otherwise the wizard
				// goes back to browsing.
				if (IsVersionRestore && _fileVersion == null)
				{
					CoreStaticMembers.ologger.LogError("Could not restore version, insufficient Data");
					GotoPage(Pages.PageBrowse);
					return;
				}

				if (IsVersionRestore && _fileVersion != null && string.IsNullOrEmpty(_fileVersion.SelectedFile))
				{
					CoreStaticMembers.ologger.LogError("Could not restore version, insufficient Data");
					GotoPage(Pages.PageBrowse);
					return;
				}

				// An alternate location must be non-empty, no longer than MAX_PATH characters and
				// accessible; empty and too-long paths show the same message.
				if (rbRestoreAlternateLocation.Checked == true)
				{
					if (string.IsNullOrEmpty(txtBoxAlteranteLoc.Text))
					{
						GHelper.GMessageBox(GHelper.GetResourceString("RESTORE_SPICIFY_DESTINATION_ERR", true),
							GHelper.GetResourceString("APP_TITLE", true),
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning,
							MessageBoxDefaultButton.Button1);

						txtBoxAlteranteLoc.Focus();
						return;
					}

					if (txtBoxAlteranteLoc.Text.Length > CoreStaticMembers.MAX_PATH)
					{
						GHelper.GMessageBox(GHelper.GetResourceString("RESTORE_SPICIFY_DESTINATION_ERR", true),
							GHelper.GetResourceString("APP_TITLE", true),
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning,
							MessageBoxDefaultButton.Button1);
						txtBoxAlteranteLoc.Focus();
						return;
					}

					VerifyRestoreRequirements verify = new VerifyRestoreRequirements();

					if (verify.IsLocationAccessible(txtBoxAlteranteLoc.Text, true) == false)
					{
						GHelper.GMessageBox(GHelper.GetResourceString("RESTORE_CANT_ACCESS_DIRECTORY", true),
							GHelper.GetResourceString("APP_TITLE", true),
							MessageBoxButtons.OK,
							MessageBoxIcon.Warning,
							MessageBoxDefaultButton.Button1);
						txtBoxAlteranteLoc.Focus();
						return;
					}
				}

				// A ticked hybrid option needs a path that exists. With credentials enabled, a
				// folder that cannot be seen is first connected with the cached username and
				// password. Throwing routes every failure, including exceptions from the
				// connection attempt, to one hybrid-location message.
				if (ckbResOptHybrid.Checked == true)
				{
					if (!string.IsNullOrEmpty(txtResOptHybridPath.Text))
					{
						try
						{
							if (sRestoreHybridCredentialsEnabled == true && ZlpIOHelper.DirectoryExists(txtResOptHybridPath.Text) == false)
							{
								HybridNetworkLocationsAccess connection = HybridNetworkLocationsAccess.INSTANCE;
								NetworkLocationsAccessErrorCodes connectionRes = connection.ConnectToRemoteNetworkLocation(txtResOptHybridPath.Text, sRestoreHybridCredentialsPassword, sRestoreHybridCredentialsUsername, false);

								if (connectionRes != NetworkLocationsAccessErrorCodes.SUCCESS)
								{
									throw new Exception("Hybrid directory does not exist");
								}
							}
							else if (sRestoreHybridCredentialsEnabled == false && ZlpIOHelper.DirectoryExists(txtResOptHybridPath.Text) == false)
							{
								throw new Exception("Hybrid directory does not exist");
							}
						}
						catch (Exception)
						{
							GHelper.GMessageBox(GHelper.GetResourceString("IDS_HYBRID_RESTORE_LOCATION_ERROR", true),
									GHelper.GetResourceString("APP_TITLE", true),
									MessageBoxButtons.OK,
									MessageBoxIcon.Warning,
									MessageBoxDefaultButton.Button1);
							return;
						}
					}
					else
					{
						GHelper.GMessageBox(GHelper.GetResourceString("IDS_HYBRID_RESTORE_LOCATION_ERROR", true),
									GHelper.GetResourceString("APP_TITLE", true),
									MessageBoxButtons.OK,
									MessageBoxIcon.Warning,
									MessageBoxDefaultButton.Button1);
						return;
					}
				}
				RestoreOptions options = new RestoreOptions();
				options.sCurrentViewParentPath = string.Empty;
				if (rbRestoreOriginal.Checked == true)
				{
					// IsAllDrivesExist shows its own message, so only a return is needed here.
					if (IsAllDrivesExist() == false)
					{
						return;
					}

					options.RL = RestoreOptions.RestoreLocation.Original;
				}
				else
				{
					options.RL = RestoreOptions.RestoreLocation.NewLocation;
					options.sAlternativeLocation = txtBoxAlteranteLoc.Text;

					// strip cloud storage marks from root
					if (options.sCurrentViewParentPath.StartsWith("Cold Storage/"))
						options.sCurrentViewParentPath = options.sCurrentViewParentPath.Remove(0, "Cold Storage/".Length);
				}

				// Always-replace is the fallback whenever neither of the first two options is
				// checked.
				if (rbNewOnly.Checked == true)
				{
					options.RO = RestoreOptions.ReplaceOptions.ReplaceNewOnly;
				}
				else if (rbDontReplace.Checked == true)
				{
					options.RO = RestoreOptions.ReplaceOptions.ReplaceNever;
				}
				else
				{
					options.RO = RestoreOptions.ReplaceOptions.ReplaceAlways;
				}

				// The download cache is BackupCacheDirectory joined with "DownloadCache", each
				// part passed through PathHelper.AddBS.
				options.sDownloadCacheFolder = _settingsObj._DalvoniaPaths.BackupCacheDirectory;
				options.sDownloadCacheFolder = DalvoniaSharedLib.PathHelper.AddBS(options.sDownloadCacheFolder);
				options.sDownloadCacheFolder += DalvoniaSharedLib.PathHelper.AddBS("DownloadCache");
				options.sAlternativeLocation = txtBoxAlteranteLoc.Text;

				if (ckbResOptHybrid.Checked == true)
				{
					// Use the hybrid subfolder of the chosen folder if there is one
					options.sHybridLocation = UpdateHybridLocation(txtResOptHybridPath.Text);
					// The hybrid subfolder lookup runs first, then forward slashes are turned into
					// backslashes.
					options.sHybridLocation = options.sHybridLocation.Replace('/', '\\');
				}
				options.sRestoreHybrid = ckbResOptHybrid.Checked;

				options.IsMobile = _CurrentMachine.isMobile();
				options.IsGCloud = _CurrentMachine.MachineSubType == MachineInfo.MachineSubType.RestorementViaGoogle;


				// create if not exists
				if (!ZlpIOHelper.DirectoryExists(options.sDownloadCacheFolder))
				{
					ZlpIOHelper.CreateDirectory(options.sDownloadCacheFolder);
				}
				// empty it if we didn't initiate a +CSRestoremet
				if (!ContinueOldCSRestore)
				{
					DalvoniaSharedLib.PathHelper.EmptyDirectory(options.sDownloadCacheFolder);
				}

				// A new worker replaces any earlier one. It takes these options and machine info
				// built from _UserInfo; online settings for that account are loaded into a new
				// Settings instance before the worker receives the machine info.
				_restoreWorker = new RestoreWorkers();
				_restoreWorker.Options = options;
				MachineInfo machineInfo = new MachineInfo();
				machineInfo.AccountEmail = _UserInfo.UserName;
				machineInfo.AccountPassWord = _UserInfo.Password;
				machineInfo.MachineGUID = _UserInfo.GUID;
				machineInfo.Flags = _UserInfo.MachineFlags;

				Settings.CreateNewInstance().LoadOnlineSettings(machineInfo.AccountEmail, machineInfo.AccountPassWord, machineInfo.MachineGUID, "", "", "", "");
				_restoreWorker.SetMachineInfo(machineInfo);
				_restoreWorker.TempServer = _UserInfo.Server;
				// Worker progress and completion events are routed to this form's handlers.
				_restoreWorker.eventWorkerCopyComplete += CopyComplete;
				_restoreWorker.eventWorkerCopyProgress += CopyProgress;
				_restoreWorker.eventWorkerXDeltaComplete += XDeltaComplete;
				_restoreWorker.eventWorkerCopyChunkComplete += CopyChunkComplete;


				if (_UserInfo.IsEncrypted)
				{
					// The custom encryption password is passed only for encrypted accounts.
					_restoreWorker.IsCustomEncrypted = true;
					_restoreWorker.EncryptionPassword = _UserInfo.EncryptionPassword;
				}

				_restoreWorker.bRestoreDeletedFiles = (ckbShowDeleted.CheckState == CheckState.Checked);
				_restoreWorker.IsMobile = _CurrentMachine.isMobile();
				_restoreWorker.IsGCloud = _CurrentMachine.MachineSubType == MachineInfo.MachineSubType.RestorementViaGoogle;
				//check if no file or folder is selected go to PageBrowse throw messege, else go to PageProgress
				if (((_ThisForm.IsAnyItemCheckedInView() == false) && (IsVersionRestore == false)))
				{
					GotoPage(Pages.PageBrowse);
					GHelper.GMessageBox(GHelper.GetResourceString("RESTORE_ERROR_NO_FILES_SELECTED", true),
						GHelper.GetResourceString("APP_TITLE", true),
						MessageBoxButtons.OK,
						MessageBoxIcon.None,
						MessageBoxDefaultButton.Button1);
					return;
				}
				// Current-machine paths come from this machine, restore-machine paths from the
				// backed-up machine; duplicate keys in the latter are skipped by the empty catch.
				FillCurrentMachinePaths(ref _restoreWorker.Options.CurrentMachinePaths);
				//fill restore machine paths
				foreach (KeyValuePair<RestoreOptions.MachinePaths, string> item in (_CurrentMachine.MachinePaths))
				{
					try
					{
						_restoreWorker.Options.RestoreMachinePaths.Add(item.Key, item.Value);
					}
					catch (Exception)
					{
					}
				}

				Dictionary<string, RestoreWorkers.RestoreMachineItemInfo> filesToPopulate = new Dictionary<string, RestoreWorkers.RestoreMachineItemInfo>();
				// All items go into one entry keyed by the user's GUID, which also carries the
				// machine flags.
				filesToPopulate[_UserInfo.GUID] = new RestoreWorkers.RestoreMachineItemInfo();
				filesToPopulate[_UserInfo.GUID].MachineFlags = _UserInfo.MachineFlags;

				if (IsVersionRestore == false)
				{
					foreach (MyListViewItem item in _ThisForm.myListView2.Items)
					{
						// Cold storage is chosen when any item path starts with a storage marker,
						// or when the machine status holds all three of InsideSC, TrialPeriod and
						// Restorement, because the masked value must equal the full mask.
						if ((item.ItemPath.StartsWith("Cold Storage") == true)
							|| (item.ItemPath.StartsWith("Storage") == true)
							|| (_CurrentMachine.MachineStatus & (MachineInfo.MachineStatusFlags.InsideSC | MachineInfo.MachineStatusFlags.TrialPeriod | MachineInfo.MachineStatusFlags.Restorement)) == (MachineInfo.MachineStatusFlags.InsideSC | MachineInfo.MachineStatusFlags.TrialPeriod | MachineInfo.MachineStatusFlags.Restorement))
						{
							_restoreWorker.bIsColdStorageRestore = true;
						}

						MachineInfo newMachineInfo = new MachineInfo(_CurrentMachine.MachineFlags);
						// A vault flagged by VaultMovedToGlaicer sets both the vault and
						// cold-storage flags; this test does not depend on the item.
						if (newMachineInfo.VaultMovedToGlaicer == true)
						{
							_restoreWorker.bIsGlacierVault = true;
							_restoreWorker.bIsColdStorageRestore = true;
						}

						try
						{
							// Folder items and file items are both added with Version -1.
							filesToPopulate[_UserInfo.GUID].Items.Add(new RestoreWorkers.RestoreItemInfo() { Path = item.ItemPath, Folder = item.IsFolder, Version = -1 });
						}
						catch
						{
							//file has dublicate path and this is an override by the computer file system
						}
					}
					if (ckbEnableDateRange.Checked == true)
					{
						_restoreWorker.EnableDateRange = true;
						// An unticked From means DateTime.MinValue and an unticked To means
						// DateTime.MaxValue, leaving that end open; a From later than the To is
						// rejected before population starts.
						_restoreWorker.DateRangeStart = ckbRangeFrom.Checked == true?dateTimePickFrom.Value:DateTime.MinValue;
						_restoreWorker.DateRangeEnd = ckbRangeTo.Checked == true ? dateTimePickTo.Value : DateTime.MaxValue;
						if (_restoreWorker.DateRangeEnd < _restoreWorker.DateRangeStart)
						{
							GHelper.GMessageBox(GHelper.GetResourceString("IDS_DATE_RANGE_INVALID", true),
												GHelper.GetResourceString("APP_TITLE", true),
												MessageBoxButtons.OK,
												MessageBoxIcon.None,
												MessageBoxDefaultButton.Button1);
							return;
						}
						// Filtering uses backup time when that option is checked and last-modified
						// time otherwise.
						_restoreWorker.DateRangeOption = rdbUseLastBackupDate.Checked == true ? RestoreWorkers.DateRangeOptions.BackupTime : RestoreWorkers.DateRangeOptions.LastModified;
					}
					// The multi-threaded download choice applies only to normal restores.
					_restoreWorker.MultiThreadedDownload = ckbMultiThread.Checked;
				}
				else
				{
					// A version restore applies the same cold-storage tests to the single selected
					// file, which is added as a file with its version number.
					if (_fileVersion.SelectedFile.StartsWith("Cold Storage") || _fileVersion.SelectedFile.StartsWith("Storage") || (_CurrentMachine.MachineStatus & (MachineInfo.MachineStatusFlags.InsideSC | MachineInfo.MachineStatusFlags.TrialPeriod | MachineInfo.MachineStatusFlags.Restorement)) == (MachineInfo.MachineStatusFlags.InsideSC | MachineInfo.MachineStatusFlags.TrialPeriod | MachineInfo.MachineStatusFlags.Restorement))
					{
						_restoreWorker.bIsColdStorageRestore = true;
					}

					MachineInfo newMachineInfo = new MachineInfo(_CurrentMachine.MachineFlags);
					if (newMachineInfo.VaultMovedToGlaicer == true)
					{
						_restoreWorker.bIsGlacierVault = true;
						_restoreWorker.bIsColdStorageRestore = true;
					}

					_restoreWorker.IsVersionRestore = true;
					_restoreWorker.FileVersion = _fileVersion.VersionNumber;
					filesToPopulate[_UserInfo.GUID].Items.Add(new RestoreWorkers.RestoreItemInfo() { Path = _fileVersion.SelectedFile, Folder = false, Version = _fileVersion.VersionNumber });
				}

				if (filesToPopulate.Count == 0)
				{
					// No restore option chosen go back to PageBrowse
					GotoPage(Pages.PageBrowse);
					return;
				}

				if (_restoreWorker.bIsColdStorageRestore)
				{
					// Cold-storage restores open their restore database before the progress page
					// appears.
					InitCSDB();
				}

				// The page changes first, then StartPopulation runs on a new thread; that thread's
				// IsAlive is what the guard at the top of this handler checks.
				GotoPage(Pages.PageProgress);
				_startPopulationThread = new Thread(() => this.StartPopulation(filesToPopulate));
				_startPopulationThread.Start();
			}
		}

		/// <summary>
		/// Opens the cold-storage restore job, creating a new one unless an old restore is being
		/// continued, and then opens its database writers; failures are only logged, and the
		/// restore goes on.
		/// </summary>
		private void InitCSDB()
		{
			if (!_restoreWorker.InitCSRestoreJob(!ContinueOldCSRestore))
			{
				CoreStaticMembers.ologger.LogError("Failed to create or open CS restore DB");
			}

			if (!_restoreWorker.InitCSRestoreDBForWriting())
			{
				CoreStaticMembers.ologger.LogError("Failed to open data base writers");
			}
		}

		/// <summary>
		/// Shows a folder picker that starts at the current alternate path, if any. The chosen
		/// folder is normalized with GetWindowsLongPathName and TrimLongPathSymbol and stored only
		/// on OK with a non-empty result, so cancelling leaves the text unchanged.
		/// </summary>
		private void btnBrowse_Click(object sender, EventArgs e)
		{
			CommonOpenFileDialog dialog = new CommonOpenFileDialog();
			dialog.IsFolderPicker = true;
			dialog.Title = GHelper.GetResourceString("IDS_RESTORE_APP_TITLE", true);

			if (!string.IsNullOrEmpty(txtBoxAlteranteLoc.Text))
			{
				dialog.InitialDirectory = txtBoxAlteranteLoc.Text;
			}

			if (dialog.ShowDialog() == CommonFileDialogResult.Ok && !string.IsNullOrEmpty(DalvoniaSharedLib.PathHelper.TrimLongPathSymbol(DalvoniaSharedLib.PathHelper.GetWindowsLongPathName(dialog.FileName))))
			{
				txtBoxAlteranteLoc.Text = DalvoniaSharedLib.PathHelper.TrimLongPathSymbol(DalvoniaSharedLib.PathHelper.GetWindowsLongPathName(dialog.FileName));
			}
			dialog.Dispose();
		}

		/// <summary>
		/// Keeps the two location options mutually exclusive and enables the path box and Browse
		/// button only for an alternate location, recoloring Browse to match.
		/// </summary>
		private void rbRestoreOriginalCheckChanged(object sender, EventArgs args)
		{
			if (rbRestoreOriginal.Checked)
			{
				rbRestoreAlternateLocation.Checked = false;
				txtBoxAlteranteLoc.Enabled = false;
				btnBrowse.Enabled = false;
				btnBrowse.BackColor = ThemeLoader.GetColor(ColorIds.Peach_BackColor);
			}
			else
			{
				rbRestoreAlternateLocation.Checked = true;
				txtBoxAlteranteLoc.Enabled = true;
				btnBrowse.Enabled = true;
				btnBrowse.BackColor = ThemeLoader.GetColor(ColorIds.Orange_BackColor);
			}
		}

		#endregion
	}
}
