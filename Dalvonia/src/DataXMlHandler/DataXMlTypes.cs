/*
 * Walks a directory tree, or a single file, and adds every item that passes the exclusion,
 * hidden-file and extension filters and that the versioning manager says needs a backup to a
 * BackupList. It also raises a one-time start event and updates the shared populated count.
 * SearchDir is configured first: extension sets, excluded children, isBackupAndOCR and
 * oScanOption. StartSearching or bCheckForIncludeCacheFiles then runs, and every filter check goes
 * through IsExcluded, which calls oScanOption without a null check. Static flags bEventSent,
 * bIsMainScanner and bCancle are shared by all SearchDir instances, and bCancle is polled between
 * steps to stop a search. FilesExtensions groups extensions with compression and thumbnail flags,
 * and its static helpers find which group, if any, applies to one extension.
 */
using Backrack;
using System;
using System.Collections.Generic;
using System.IO;
using Dalvonia.BackupManager;
using Dalvonia.CommonTypes;
using DalvoniaSharedLib;
using ZetaLongPaths;
using JalteTra;
using FileAttributes = ZetaLongPaths.Native.FileAttributes;

namespace Dalvonia.DataXMlHandler
{
    /******************* SearchDir class *****************/
    //list of exclude extensions
    //we scan/search all the folder and dump the information in BackupList
    class SearchDir
    {
        #region "Delegate"
        /// <summary>
        /// Signature of the event raised when the first entry is added to the backup list.
        /// </summary>
        public delegate void delegateSearchStarting();
        /// <summary>
        /// Raised only while the static bEventSent is false, and both add paths then set it. The
        /// constructor does not reset bEventSent, so after any instance raises the event, no
        /// instance raises it again until something else clears the flag.
        /// </summary>
        public event delegateSearchStarting eventSearchStarted;
        #endregion

        /// <summary>
        /// For an existing folder this is the path after PathHelper.AddBS; a file path or
        /// unreachable path is kept as given. bCheckForIncludeCacheFiles uses it as a
        /// case-insensitive prefix.
        /// </summary>
        public string m_sRootDirectory;
        /// <summary>
        /// Used as a set, so the bool values are never read. Keys are stored exactly as given and
        /// looked up with the default case-sensitive comparer, so ".TMP" does not exclude ".tmp".
        /// </summary>
        private Dictionary<string, bool> m_excludedExtensions;
        /// <summary>
        /// Keys are stored lowercased. An empty set means every extension is included.
        /// </summary>
        private Dictionary<string, bool> m_includedExtensions;
        /// <summary>
        /// When true, IsExtensionIncluded accepts every file, including files with no extension,
        /// even if include extensions are set.
        /// </summary>
        public bool isBackupAndOCR;
        /// <summary>
        /// Keys are the child paths lowercased by AddExcludedChild.
        /// </summary>
        private Dictionary<string, bool> m_excludedChilds;
        /// <summary>
        /// IsExcluded calls this with no null check, so it has to be assigned before any search or
        /// cache-file check.
        /// </summary>
        public Scanner.ScanOptions oScanOption = null;
        Dalvonia.BackupManager.BackupList m_pBackupList;
        public static bool bEventSent = false;
        public static bool bIsMainScanner = false;
        /// <summary>
        /// Static cancel flag shared by every instance. The search methods check it between steps
        /// and return early when it is set.
        /// </summary>
        public static bool bCancle = false;

        public SearchDir(string sDir, Dalvonia.BackupManager.BackupList bl)
        {
            // Any failure of DirectoryExists is swallowed, and the path is then treated as a
            // non-folder.
            bool bIsFolder = false;
            try
            {
                if (ZlpIOHelper.DirectoryExists(sDir))
                    bIsFolder = true;
            }
            catch (Exception ex)
            {

            }
            m_sRootDirectory = bIsFolder ? PathHelper.AddBS(sDir) : sDir;
            // The initial capacity of 12 is only a starting size, and the dictionaries grow as
            // needed.
            m_includedExtensions = new Dictionary<string, bool>(12);
            m_excludedExtensions = new Dictionary<string, bool>(12);
            m_excludedChilds = new Dictionary<string, bool>(12);

            m_pBackupList = bl;

            // The flag is static, so constructing any SearchDir clears a pending cancel for all
            // instances.
            bCancle = false;


        }
        #region AddExcludesIncludes
        /// <summary>
        /// Splits on ';' and drops empty pieces, so ".tmp;.bak;;" adds two keys. A duplicate makes
        /// Dictionary.Add throw; that entry is logged and skipped, and the rest are still added.
        /// </summary>
        public void AddExcludedExtensions(string semiColSeparatedWilds)
        {

            string[] sarr = semiColSeparatedWilds.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string str in sarr)
            {
                try
                {
                    m_excludedExtensions.Add(str, true);
                }
                catch (Exception ex)
                {
                    CoreStaticMembers.ologger.LogToFile(string.Concat("DataXmLTypes --- AddExcludedExtensions Exception :: ", ex.Message), LogActionStatus.FAILURE, LogActionType.DEBUG);
                }
            }
        }

        /// <summary>
        /// Same splitting as the exclude version, but keys are lowercased first. ".JPG;.jpg"
        /// therefore collides on the second entry, which is logged and skipped.
        /// </summary>
        public void AddIncludedExtensions(string semiColSeparatedWilds)
        {

            string[] sarr = semiColSeparatedWilds.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string str in sarr)
            {
                try
                {
                    if (!string.IsNullOrEmpty(str))
                    {
                        m_includedExtensions.Add(str.ToLower(), true);
                    }
                }
                catch (Exception ex)
                {
                    CoreStaticMembers.ologger.LogToFile(string.Concat("DataXmLTypes --- AddIncludedExtensions Exception :: ", ex.Message), LogActionStatus.FAILURE, LogActionType.DEBUG);
                }
            }
        }

        /// <summary>
        /// Adds list entries unchanged. A null entry or a duplicate throws inside Add, is logged,
        /// and does not stop the loop.
        /// </summary>
        public void AddExcludedExtensions(ref List<string> extensionList)
        {

            foreach (string str in extensionList)
            {
                try
                {
                    m_excludedExtensions.Add(str, true);
                }
                catch (Exception ex)
                {
                    CoreStaticMembers.ologger.LogToFile(string.Concat("DataXmLTypes --- AddExcludedExtensions Exception :: ", ex.Message), LogActionStatus.FAILURE, LogActionType.DEBUG);
                }
            }
        }
        /// <summary>
        /// Returns true if include files extensions are specified yo scan
        /// </summary>
        /// <returns></returns>
        public bool HasIncludedExtensions()
        {
            // Callers use this to tell whether include filtering is in effect, since an empty set
            // lets every extension through.
            return m_includedExtensions != null && m_includedExtensions.Count > 0;
        }
        /// <summary>
        /// Null and empty entries are skipped, and the rest are lowercased so they match the
        /// lowercased lookup in IsExtensionIncluded.
        /// </summary>
        public void AddIncludedExtensions(ref List<string> extensionList)
        {
            foreach (string str in extensionList)
            {
                try
                {
                    if (!string.IsNullOrEmpty(str))
                    {
                        m_includedExtensions.Add(str.ToLower(), true);
                    }
                }
                catch (Exception ex)
                {
                    CoreStaticMembers.ologger.LogToFile(string.Concat("DataXmLTypes --- AddIncludedExtensions Exception :: ", ex.Message), LogActionStatus.FAILURE, LogActionType.DEBUG);
                }
            }
        }

        public void AddExcludedChild(string childFullPath)
        {
            try
            {
                // Lowercases the path. Adding the same path twice, in any letter case, is logged
                // rather than thrown.
                m_excludedChilds.Add(childFullPath.ToLower(), true);
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogToFile(string.Concat("DataXmLTypes --- AddExcludedChild Exception :: ", ex.Message), LogActionStatus.FAILURE, LogActionType.DEBUG);
            }
        }
        #endregion

        #region RemoveIncludesExcludes
        public void RemoveIncludedExtensions()
        {
            m_includedExtensions.Clear();
        }

        public void RemoveExcludeExtensions()
        {
            m_excludedExtensions.Clear();
        }
        #endregion

        #region FunctionsForCacheFiles
        /// <summary>
        /// Checks one file from a cache list against the same filters as the tree walk, without
        /// touching the directory tree. It returns true when the file passed the filters and was
        /// counted, even if the versioning manager decided it needs no backup. It returns false
        /// when the file is filtered out, cancelled, or an exception is logged.
        /// </summary>
        public bool bCheckForIncludeCacheFiles(string sCacheFile)
        {
            bool bCacheFileIncluded = false;
            bool bIsRootDirFlag = false; //if the cache file is not related to the selected/root directory, then skip it 

            // Compares only the first m_sRootDirectory.Length characters, ignoring case. With root
            // "C:\Data\", "C:\data\a.txt" matches and "C:\Other\a.txt" does not. A path shorter
            // than the root never matches.
            bIsRootDirFlag = string.Compare(sCacheFile, 0, m_sRootDirectory, 0, m_sRootDirectory.Length, ignoreCase: true) == 0;
            try
            {
                // Applies the filters in order: root prefix, scan rules and hidden check, then
                // excluded extension, then included extension. Path.GetExtension returns the
                // extension with its leading dot, such as ".txt", so stored keys must use that
                // form to match here.
                if (bIsRootDirFlag && !IsExcluded(sCacheFile, false) && !IsExtensionExcluded(Path.GetExtension(sCacheFile)) && IsExtensionIncluded(Path.GetExtension(sCacheFile)))
                {
                    if (bCancle == true)
                        return false;

                    ZlpFileInfo fi = new ZlpFileInfo(sCacheFile);
                    if (CoreStaticMembers.oVersioningManager != null)
                    {
                        // do not add file which we don't need to backup
                        if (CoreStaticMembers.oVersioningManager.IsBackupNeeded(fi.FullName))
                        {
                            // Added with PendingReason.NotBackedUp, and only when the versioning
                            // manager reports a backup is needed.
                            m_pBackupList.AddEntry(fi, false, PendingReason.NotBackedUp);
                            if (eventSearchStarted != null && bEventSent == false)
                            {
                                eventSearchStarted();
                                bEventSent = true;
                            }
                        }
                    }
                    // The count and ConsumeItem run for every file that passes the filters,
                    // whether or not it was added to the list.
                    DataXMLHandler.nPopulatedCount++;
                    CoreStaticMembers.oVersioningManager.ConsumeItem(fi.FullName);
                    bCacheFileIncluded = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including from the versioning manager or file info, is logged and
                // the method returns false.
                CoreStaticMembers.ologger.LogException(string.Concat("Failed to check file: ", sCacheFile), ex);
            }
            return bCacheFileIncluded;
        }
        #endregion

        #region FileSearching
        //We are searching all the folders and adding the entries in backuplist of os type
        public void StartSearching(bool bSearchOnly = false)
        {
            // Every search starts from the root set in the constructor. bSearchOnly skips all
            // filters and counting and only asks the versioning manager.
            recursiveSearch(m_sRootDirectory, bSearchOnly);
        }

        /// <summary>
        /// Starts from the scan-option rule result. The hidden-attribute check can only turn a
        /// non-excluded path into an excluded one, never the reverse.
        /// </summary>
        private bool IsExcluded(string sFullItemPath, bool bFolder)
        {

            bool bRetValue = false;
            bRetValue = oScanOption.IsPathExcluded(sFullItemPath, bFolder ? Scanner.ExcludeRule.Folder : Scanner.ExcludeRule.File, true);
            try
            {
                Settings _SettingsInst = Settings.GetInstance();
                // Paths longer than 32000 characters skip the attribute read. A failed read is
                // logged and leaves the rule result unchanged.
                if (sFullItemPath.Length <= 32000 && (ZlpIOHelper.GetFileAttributes(sFullItemPath) & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    if (!_SettingsInst._Configurations.AllowHiddenFiles)
                        bRetValue = true;
                }
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException(string.Concat("Failed to check file attributes: ", sFullItemPath), ex);
            }
            return bRetValue;
        }

        private bool IsExtensionExcluded(string ext)
        {
            // Exact, case-sensitive key lookup, unlike the lowercased include lookup.
            return m_excludedExtensions.ContainsKey(ext);
        }
        private bool IsExtensionIncluded(string ext)
        {
            //if backup and OCR mode then always return true, any file is included even the ones which has no extension
            if (m_includedExtensions.Count <= 0 || isBackupAndOCR)
                return true;
            // The extension is lowercased to match the keys stored by the AddIncludedExtensions
            // overloads.
            return m_includedExtensions.ContainsKey(ext.ToLower());
        }

        //Add the files in BackupList based on the version manager compare 
        private void vAddFileToBackupList(IZlpFileSystemInfo oFileInfo)
        {

            // The long-path symbol is trimmed before the versioning manager is asked. Items it
            // does not need are silently left out of the list.
            if (CoreStaticMembers.oVersioningManager.IsBackupNeeded(PathHelper.TrimLongPathSymbol(oFileInfo.FullName)))
            {
                m_pBackupList.AddEntry(oFileInfo, false, PendingReason.NotBackedUp);
                // if event is already sent from background search dir thread, do not send again
                if (eventSearchStarted != null && bEventSent == false)
                {
                    eventSearchStarted();
                    bEventSent = true;
                }
            }


        }

        /// <summary>
        /// Despite its name, this walk is iterative: an explicit stack holds pending directories,
        /// so deep trees do not grow the call stack. Each popped path is resolved, checked against
        /// the job folder and junction rules, and its files are filtered and added. Its
        /// subdirectories are then pushed. Any failure on one directory is logged and the loop
        /// moves on to the next.
        /// </summary>
        private void recursiveSearch(string curRoot, bool bSearchOnly)
        {

            // do not divide memebers of backup list by extenstion.!!!!!

            if (bCancle == true)
                return;
            CoreStaticMembers.ologger.LogToFile("DataXmLTypes --- recursiveSearch START ", LogActionStatus.FAILURE, LogActionType.DEBUG);
            try
            {
                // Data structure to hold names of subfolders to be
                // examined for files.
                Stack<string> dirs = new Stack<string>(200);
                // for each folder from stack items it iterates 
                dirs.Push(curRoot);
                // The stack is LIFO, so the walk is depth-first and the last subdirectory pushed
                // is processed first.
                while (dirs.Count > 0)
                {

                    try
                    {
                        // Each popped path is passed through GetWindowsPhysicalPath before any
                        // check uses it.
                        string currentDir = PathHelper.GetWindowsPhysicalPath(dirs.Pop(), null);
                        ZlpDirectoryInfo Currdir = null;
                        try
                        {
                            Currdir = new ZlpDirectoryInfo(PathHelper.GetWindowsPhysicalPath(currentDir, null));
                        }
                        catch (Exception exdir)
                        {
                            CoreStaticMembers.ologger.LogToFile("DataXmLTypes --- recursiveSearch skipping Iterating Folder :: " + currentDir + "Ex Message : " + exdir.Message, LogActionStatus.FAILURE, LogActionType.DEBUG);
                            // A path that cannot be opened as directory info is logged and
                            // skipped, and nothing under it is searched.
                            continue;
                        }



                        CoreStaticMembers.ologger.LogToFile("DataXmLTypes --- recursiveSearch Iterating Folder :: " + Currdir.FullName, LogActionStatus.FAILURE, LogActionType.FILE);

                        // Compares as many characters as the raw JobFolder length, ignoring case,
                        // so the job folder and everything below it are never scanned.
                        if (string.Compare(PathHelper.AddBS(Settings.GetInstance()._DalvoniaPaths.JobFolder), 0, PathHelper.AddBS(currentDir), 0, Settings.GetInstance()._DalvoniaPaths.JobFolder.Length, true) == 0)
                        {
                            CoreStaticMembers.ologger.LogToFile("Skip populating job directory");
                            continue;
                        }
                        // A popped entry with no Directory attribute is handled as a single file.
                        // Later pushes come from GetDirectories, so in practice this is the root
                        // passed in as a file path.
                        if ((Currdir.Attributes & FileAttributes.Directory) <= 0)
                        {
                            //file
                            if (!bSearchOnly)
                            {
                                if (!IsExcluded(Currdir.FullName, false))
                                {
                                    if (!IsExtensionExcluded(Currdir.Extension))
                                    {
                                        if (IsExtensionIncluded(Currdir.Extension))
                                        {
                                            if (bCancle == true)
                                                return;

                                            ZlpFileInfo fi = null;
                                            fi = new ZlpFileInfo(PathHelper.GetWindowsPhysicalPath(Currdir.FullName, null));
                                            // Existence is checked again after path conversion. A
                                            // missing file is logged and is neither counted nor
                                            // consumed.
                                            if (fi.Exists)
                                            {
                                                vAddFileToBackupList(fi);
                                                DataXMLHandler.nPopulatedCount++;
                                                CoreStaticMembers.oVersioningManager.ConsumeItem(fi.FullName);
                                            }
                                            else
                                            {
                                                CoreStaticMembers.ologger.LogToFile("File is inaccessible: " + fi.FullName);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        CoreStaticMembers.ologger.LogToFile(string.Format("Extensions: {0} -- Excluded from backup", Currdir.Extension));
                                    }
                                }
                                else
                                {
                                    CoreStaticMembers.ologger.LogToFile(string.Format("File: {0} -- Excluded from backup", Currdir.FullName));
                                }
                            }
                            else
                            {
                                //used for search only for cachyy shortcuts
                                ZlpFileInfo fi = new ZlpFileInfo(PathHelper.GetWindowsPhysicalPath(Currdir.FullName, null));
                                vAddFileToBackupList(fi);

                            }
                            CoreStaticMembers.ologger.LogToFile("*********Continue the while loop: continue; :::: Currdir.FullName = " + Currdir.FullName);
                            // A file has no children, so the loop moves straight to the next
                            // stacked path.
                            continue;
                        }

                        //Folder

                        ZlpDirectoryInfo thisDir = new ZlpDirectoryInfo(currentDir);
                        // With DontFollowJunctions set, reparse-point folders are skipped along
                        // with their whole subtree.
                        if (Settings.GetInstance()._Configurations.DontFollowJunctions && (thisDir.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                        {
                            CoreStaticMembers.ologger.LogToFile("Skipping junction point due to user configuration: " + thisDir.FullName);
                            continue;
                        }
                        else if (!Settings.GetInstance()._Configurations.DontFollowJunctions && (thisDir.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                        {

                            try
                            {
                                // A broken or unreachable junction is skipped entirely in the else
                                // branch below.
                                if (JunctionPoint.IsReparsePointAccessible(currentDir))
                                {
                                    //here checking to handle this junction point belongs to some of its parents(parent nested chilidren) - avoid loops by choosing junctions
                                    string junctionDestination = PathHelper.AddBS(JunctionPoint.GetTarget(currentDir, false));
                                    if (!string.IsNullOrEmpty(junctionDestination))
                                    {
                                        ZlpDirectoryInfo junctionDestinationInfo = new ZlpDirectoryInfo(junctionDestination);

                                        // Skips a junction whose target is a prefix of its own
                                        // path, for example "C:\Data\loop" pointing to "C:\Data\",
                                        // because following it would loop back into an ancestor.
                                        if (string.Compare(junctionDestinationInfo.FullName, 0, currentDir, 0, junctionDestinationInfo.FullName.Length, ignoreCase: true) == 0)
                                        {
                                            CoreStaticMembers.ologger.LogToFile("DataXmLTypes --- recursiveSearch : Junction point pointing to one of  its parents, skip it DirName : " + currentDir + "  JunctionDestination : " + junctionDestination, LogActionStatus.FAILURE, LogActionType.DEBUG);
                                            continue;
                                        }
                                        // From here on, currentDir is the junction target for the
                                        // job-folder check, isPartOfJunction and the empty-folder
                                        // handling. Files and subfolders are still listed through
                                        // Currdir, the junction path itself.
                                        currentDir = junctionDestination;
                                    }
                                }
                                else
                                {
                                    //for inaccessible or broken junction points
                                    continue;
                                }
                            }
                            catch (Exception ex)
                            {
                                // If resolving the junction fails, the error is logged and the
                                // folder is processed under its own path.
                                CoreStaticMembers.ologger.LogToFile("DataXmLTypes --- recursiveSearch Excpetion when retriving junction point  ::: " + ex.Message + Currdir.FullName, LogActionStatus.FAILURE, LogActionType.DEBUG);
                            }
                        }

                        // Checked again after junction resolution, so a junction whose target is
                        // in the job folder is also skipped. This comparison does not pass through
                        // AddBS.
                        if (string.Compare(Settings.GetInstance()._DalvoniaPaths.JobFolder, 0, currentDir, 0, Settings.GetInstance()._DalvoniaPaths.JobFolder.Length, ignoreCase: true) == 0)
                        {
                            CoreStaticMembers.ologger.LogToFile("Skip populating job directory");
                            continue;
                        }
                        string[] subDirs;
                        try
                        {
                            ZlpDirectoryInfo[] subDirInfos = ZlpIOHelper.GetDirectories(Currdir.FullName, "*");

                            List<string> lstSubDirs = new List<string>();
                            foreach (ZlpDirectoryInfo subDir in subDirInfos)
                            {
                                // The long-path prefix is stripped here, and each entry passes
                                // through GetWindowsPhysicalPath again when it is pushed.
                                lstSubDirs.Add(ZlpIOHelper.ForceRemoveLongPathPrefix(subDir.FullName));
                            }

                            subDirs = lstSubDirs.ToArray();
                        }
                        catch (UnauthorizedAccessException)
                        {

                            CoreStaticMembers.ologger.LogToFile("UnauthorizedAccessException : " + "Currdir.FullName = " + Currdir.FullName);
                            // If subfolders cannot be listed, the whole folder is skipped,
                            // including its own files.
                            continue;
                        }
                        catch (System.IO.DirectoryNotFoundException)
                        {
                            CoreStaticMembers.ologger.LogToFile("DirectoryNotFoundException : " + "Currdir.FullName = " + Currdir.FullName);
                            continue;
                        }
                        ZlpFileInfo[] files = null;
                        try
                        {
                            // A listing failure here skips the folder after its subfolders have
                            // been read but before any are pushed, so that subtree is not
                            // searched.
                            files = Currdir.GetFiles();
                        }
                        catch (UnauthorizedAccessException)
                        {
                            CoreStaticMembers.ologger.LogToFile("UnauthorizedAccessException : " + "Currdir.GetFiles()  ");
                            continue;

                        }
                        catch (System.IO.DirectoryNotFoundException)
                        {
                            CoreStaticMembers.ologger.LogToFile("DirectoryNotFoundException : " + "Currdir.GetFiles()  ");
                            continue;
                        }


                        // Worked out once per folder, because every file in the folder shares the
                        // same ancestors.
                        bool bPartOfJunction = isPartOfJunction(currentDir);



                        foreach (ZlpFileInfo fi in files)
                        {
                            try
                            {
                                // Inside a junction, each file is resolved to its target. When
                                // following junctions and a target is found, that target's info is
                                // used for the extension checks and the backup entry. The
                                // exclusion rule, count and ConsumeItem still use the original
                                // path.
                                string sJunctionTarget = bPartOfJunction ? JunctionPoint.GetTarget(ZlpIOHelper.ForceRemoveLongPathPrefix(fi.FullName), false) : "";
                                ZlpFileInfo fiWhileCheckExcludes = new ZlpFileInfo(PathHelper.GetWindowsPhysicalPath(fi.FullName, null));

                                if (!Settings.GetInstance()._Configurations.DontFollowJunctions)
                                {
                                    if (sJunctionTarget != String.Empty)
                                    {
                                        fiWhileCheckExcludes = new ZlpFileInfo(PathHelper.GetWindowsPhysicalPath(sJunctionTarget, null));
                                    }
                                }


                                if (!bSearchOnly)
                                {
                                    // Same filter order as bCheckForIncludeCacheFiles: scan rules
                                    // and hidden check on the original path, then the excluded and
                                    // included extension checks.
                                    if (!IsExcluded(PathHelper.GetWindowsPhysicalPath(fi.FullName, null), false) && !IsExtensionExcluded(fiWhileCheckExcludes.Extension) && IsExtensionIncluded(fiWhileCheckExcludes.Extension))
                                    {
                                        if (bCancle == true)
                                            return;

                                        vAddFileToBackupList(fiWhileCheckExcludes);

                                        // Checked again after the add, so a cancel raised during
                                        // the add stops the walk before the item is counted or
                                        // consumed.
                                        if (bCancle == true)
                                            return;
                                        DataXMLHandler.nPopulatedCount++;
                                        CoreStaticMembers.oVersioningManager.ConsumeItem(PathHelper.GetWindowsPhysicalPath(fi.FullName, null));

                                    }
                                }
                                else
                                {
                                    // Search-only mode adds the file without filters, counting or
                                    // ConsumeItem.
                                    vAddFileToBackupList(fiWhileCheckExcludes);
                                }
                                vThrottle();
                            }
                            catch (Exception exthro)
                            {
                                // A failure on one file is logged, and the loop continues with the
                                // next file in the same folder.
                                CoreStaticMembers.ologger.LogToFile("throttle Function EXCEPTION : " + "Currdir.GetFiles()  ex.message = " + exthro.Message);
                            }


                        }


                        // Push the subdirectories onto the stack for traversal.

                        foreach (string str in subDirs)
                        {
                            // Excluded folders, including hidden ones when hidden files are not
                            // allowed, are never pushed, so their whole subtree is pruned.
                            if (IsExcluded(str, true))
                                continue;
                            dirs.Push(PathHelper.GetWindowsPhysicalPath(str, null));
                        }

                        // In Intelli mode, unless empty folders are excluded, a folder is handled
                        // as an item of its own.
                        if (Settings.GetInstance().IsIntelli() && !Settings.GetInstance()._Configurations.ExcludeEmptyFolders)
                        {
                            // The emptiness test uses the raw listings taken before any filtering.
                            // A folder whose files are all excluded is therefore not treated as
                            // empty.
                            if (subDirs.Length == 0 && files.Length == 0)
                            {
                                if (!IsExcluded(currentDir, true))
                                {
                                    if (bCancle == true)
                                        return;
                                    string windPath = PathHelper.GetWindowsPhysicalPath(currentDir, null);
                                    // The empty folder is added as a directory entry, so it can be
                                    // backed up even though it holds no files.
                                    vAddFileToBackupList(new ZlpDirectoryInfo(windPath));
                                    if (bCancle == true)
                                        return;
                                    DataXMLHandler.nPopulatedCount++;
                                    CoreStaticMembers.oVersioningManager.ConsumeItem(currentDir);
                                }
                            }
                            else
                            {
                                // A non-empty folder that the versioning manager reports as
                                // already backed up is counted and consumed, but not added.
                                if (CoreStaticMembers.oVersioningManager.IsBackedup(currentDir))
                                {
                                    CoreStaticMembers.ologger.LogToFile("File is already backed up: " + currentDir);
                                    DataXMLHandler.nPopulatedCount++;
                                    CoreStaticMembers.oVersioningManager.ConsumeItem(currentDir);
                                }
                            }
                        }
                    }
                    catch (Exception exw)
                    {
                        // A failure anywhere in one folder's handling is logged, and the next
                        // stacked path is processed.
                        CoreStaticMembers.ologger.LogException("DataXmLTypes --- recursiveSearch (contiue Next Direcotry ...) Exception Msg :: ", exw);
                    }

                }
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("DataXmLTypes --- recursiveSearch Exception :: ", ex);
            }
        }


        //checks if the path is being contained under a junction point directory
        private bool isPartOfJunction(string path)
        {
            // Walks the path upward one backslash at a time, checking each level for the
            // ReparsePoint attribute. For "C:\A\B\C" it checks "C:\A\B\C", "C:\A\B" and "C:\A",
            // then stops at "C:", which contains no backslash and is never checked.
            string tempPath = path;
            try
            {
                do
                {
                    ZlpDirectoryInfo dInfo = new ZlpDirectoryInfo(tempPath);
                    if ((dInfo.Attributes & FileAttributes.ReparsePoint) == FileAttributes.ReparsePoint)
                        return true;
                    tempPath = tempPath.Substring(0, tempPath.LastIndexOf('\\')).TrimEnd(new char[] { '\\' });
                }
                while (tempPath.IndexOf('\\') != -1);
            }
            catch (Exception) { }
            // Any exception during the walk gives false.
            return false;
        }

        private void vThrottle()
        {
            if (CoreStaticMembers.oSettings.CPUMode != enumCPUMode.TurboMode && CoreStaticMembers.oSettings.NumberofCPUCores >= 8 && CoreStaticMembers.oCurrentBackupManagerState == BackupManagerStatus.Scanning)
            {
                return;
            }
        }
        #endregion
    }
    /********************** FilesExtensions class *********/
    //contains how should be handled the individual(ex: *.zip) file extensions with compress method
    class FilesExtensions
    {
        /// <summary>
        /// Tells which group this object is. oSearchForExtensionOnFilesLists skips the
        /// GenerateThumbs group, and isGenerateThumbExtension reads only that group.
        /// </summary>
        public FilesExtensionsTypes enumExtensiontype;
        /// <summary>
        /// The lookups strip the leading dot and lowercase the extension before calling Contains.
        /// Entries must be stored that way, for example "zip", to be found.
        /// </summary>
        public List<string> lstExtensions;
        public bool bGenerateThumbnail; // entension generating image with thumbnail 
        public bool bIsStreamable;  // e.g. mpg, avi, mov etc.
        public bool bForceCompress; // do not use store method always use deflate.
        public bool bSkipCompression;

        //	as for now there are three types of FilesExtensions object:
        //		tar_files_ext respresents file extensions to be compressed with deflate algorithm (.gif .jpg etc)
        //		store_files_ext representes file extensions to be compressed with store algorithm (.zip .avi etc)
        //		generate_thumbs representses file extensions to thumbs representation.  (.jpg etc)
        public FilesExtensions()
        {
            // A new object starts with type NotSet and an empty list. Every bool flag starts
            // false.
            enumExtensiontype = FilesExtensionsTypes.NotSet;
            lstExtensions = new List<string>();
        }

        public void vAddExtension(string sExtension)
        {
            // Rejects blank or dot-only input such as " . ", but stores the accepted value
            // unchanged, untrimmed and in its original case. A null argument throws.
            if (string.IsNullOrEmpty(sExtension.Trim().TrimStart(new char[] { '.' })))
                return;

            lstExtensions.Add(sExtension);
        }

        public bool bIsExtensionIncluded(string sExtension)
        {
            // Exact, case-sensitive match against the stored strings, with no dot stripping.
            return lstExtensions.Contains(sExtension);
        }

        //	Search for the correspondent Extensions object in the list of int Settings stored in on file
        public static FilesExtensions oSearchForExtensionOnFilesLists(string sExtension, Dictionary<FilesExtensionsTypes, FilesExtensions> DicListToSearch)
        {
            
            // An empty or dot-only extension matches no group. When compression is disabled it
            // gets a fresh Custom, streamable, non-forced descriptor; otherwise the result is
            // null.
            if (string.IsNullOrEmpty(sExtension.Trim().TrimStart(new char[] { '.' })))
            {
                if (Settings.GetInstance().DisableCompression()) // do not use compression
                {
                    return new FilesExtensions()
                    {
                        bIsStreamable = true,
                        bForceCompress = false,
                        bGenerateThumbnail = false,
                        lstExtensions = new List<string>(),
                        enumExtensiontype = FilesExtensionsTypes.Custom
                    };

                }
                return null;
            }

            // Returns the first non-thumbnail group containing the normalized extension, so ".ZIP"
            // is looked up as "zip". If an extension is in more than one group, the winner depends
            // on Dictionary enumeration order.
            foreach (FilesExtensions ext in DicListToSearch.Values)
            {
                if (ext.enumExtensiontype != FilesExtensionsTypes.GenerateThumbs)
                {
                    if (ext.lstExtensions.Contains(sExtension.TrimStart('.').ToLower()))
                        return ext;
                }
            }
            // With no group found, disabled compression again gives a fresh Custom descriptor.
            // Otherwise null is returned, and callers must handle that case.
            if (Settings.GetInstance().DisableCompression()) // do not use compression
            {
                return new FilesExtensions()
                {
                    bIsStreamable = true,
                    bForceCompress = false,
                    bGenerateThumbnail = false,
                    lstExtensions = new List<string>(),
                    enumExtensiontype = FilesExtensionsTypes.Custom
                };

            }
            return null;
        }

        public static bool isGenerateThumbExtension(string extension, Dictionary<FilesExtensionsTypes, FilesExtensions> DicListToSearch) 
        {
            
            try
            {

                // Intelli mode never generates thumbnails, whatever the configured lists hold.
                if (Settings.GetInstance().IsIntelli())
                {
                    return false; // no thumbs
                }

                string ext = extension.TrimStart('.').ToLower();
                if (string.IsNullOrEmpty(ext))
                {
                    return false;
                }

                // The indexer throws when no GenerateThumbs group is present. The exception is
                // logged below and false is returned.
                FilesExtensions thumbnails = DicListToSearch[FilesExtensionsTypes.GenerateThumbs];
                if (thumbnails == null || thumbnails.lstExtensions.Count == 0)
                {
                    return false;
                }

                // The extension was stripped of its dot and lowercased above, so the thumbnail
                // list must hold lowercase entries without dots.
                return thumbnails.lstExtensions.Contains(ext);
            }
            catch (System.Exception ex)
            {
                Dalvonia.CommonTypes.CoreStaticMembers.ologger.LogException("Failed checking thumb rule for extension",ex);
            }
            return false;
        }
    }
}
