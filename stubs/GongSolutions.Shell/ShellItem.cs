// Stand-in for ShellItem of the customised GongSolutions.Shell library: an item of the shell namespace, here over
// the file system. The desktop holds the user's home (the shell's UserProfile) and Computer, whose children are this
// machine's roots (its drives, as DriveInfo reports them); below those are the real folders and files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GongSolutions.Shell.Interop;

namespace GongSolutions.Shell
{
    public class ShellItem
    {
        /// <summary>
        /// The shell's special folders that the control asks for by parsing name: parsing name, the control's
        /// name for it (Genie_ShellTreeList.SpecialRootNodes), display name.
        /// </summary>
        internal static readonly string[,] SpecialFolders =
        {
            { "::{20d04fe0-3aea-1069-a2d8-08002b30309d}", "Computer", "Computer" },
            { "::{21EC2020-3AEA-1069-A2DD-08002B30309D}", "ControlPanel", "Control Panel" },
            { "::{F02C1A0D-BE21-4350-88B0-7367FC96EF3C}", "Network", "Network" },
            { "::{645FF040-5081-101B-9F08-00AA002F954E}", "RecycleBin", "Recycle Bin" },
            { "::{59031a47-3f72-44a7-89c5-5595fe6b30ee}", "UserProfile", Environment.UserName },
            { "::{031E4825-7B94-4dc3-B131-E946B44C8DD5}", "Libraries", "Libraries" },
        };

        public static readonly ShellItem Desktop = new ShellItem("Desktop", null, true);

        public string DisplayName { get; private set; }
        /// <summary>Null for the desktop and Computer, which are no file-system folders.</summary>
        public string FileSystemPath { get; private set; }
        public bool IsFileSystem { get { return FileSystemPath != null; } }
        public bool IsFolder { get; private set; }
        /// <summary>The special folder this item is (SpecialFolders' second column), or null.</summary>
        internal string SpecialName;
        internal DateTime Modified = DateTime.MinValue;
        /// <summary>Bytes of a file, or the total size of a drive; -1 for folders.</summary>
        internal long Size = -1;

        internal ShellItem(string displayName, string path, bool isFolder)
        {
            DisplayName = displayName;
            FileSystemPath = path;
            IsFolder = isFolder;
        }

        public IShellFolder GetIShellFolder()
        {
            return new DesktopShellFolder();
        }

        internal static string SpecialDisplayName(string specialName)
        {
            for (int i = 0; i < SpecialFolders.GetLength(0); i++)
                if (SpecialFolders[i, 1] == specialName)
                    return SpecialFolders[i, 2];
            return null;
        }

        /// <summary>
        /// The child folders (and files when asked), by name. A hidden item shows only with showHidden; a folder
        /// that cannot be read is left out when hideFaulty. ignoredDrives names roots of Computer to leave out.
        /// </summary>
        internal List<ShellItem> GetChildren(bool folders, bool files, bool showHidden, bool hideFaulty, List<string> ignoredDrives)
        {
            var result = new List<ShellItem>();
            if (this == Desktop)
            {
                if (folders)
                {
                    string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                    result.Add(new ShellItem(SpecialDisplayName("UserProfile"), home, true) { SpecialName = "UserProfile", Modified = Directory.GetLastWriteTime(home) });
                    result.Add(new ShellItem(SpecialDisplayName("Computer"), null, true) { SpecialName = "Computer" });
                }
                return result;
            }
            if (SpecialName == "Computer")
            {
                if (folders)
                {
                    foreach (DriveInfo drive in DriveInfo.GetDrives())
                    {
                        if (!drive.IsReady || (ignoredDrives != null && ignoredDrives.Any(d => string.Equals(d, drive.Name, StringComparison.OrdinalIgnoreCase))))
                            continue;
                        result.Add(new ShellItem(drive.Name, drive.RootDirectory.FullName, true) { Modified = drive.RootDirectory.LastWriteTime, Size = drive.TotalSize });
                    }
                }
                return result;
            }
            var dir = new DirectoryInfo(FileSystemPath);
            if (folders)
            {
                foreach (DirectoryInfo sub in dir.GetDirectories().OrderBy(d => d.Name, StringComparer.CurrentCultureIgnoreCase))
                {
                    if ((!showHidden && (sub.Attributes & FileAttributes.Hidden) != 0) || (hideFaulty && !CanRead(sub.FullName)))
                        continue;
                    result.Add(new ShellItem(sub.Name, sub.FullName, true) { Modified = sub.LastWriteTime });
                }
            }
            if (files)
            {
                foreach (FileInfo file in dir.GetFiles().OrderBy(f => f.Name, StringComparer.CurrentCultureIgnoreCase))
                {
                    if (!showHidden && (file.Attributes & FileAttributes.Hidden) != 0)
                        continue;
                    result.Add(new ShellItem(file.Name, file.FullName, false) { Modified = file.LastWriteTime, Size = file.Length });
                }
            }
            return result;
        }

        internal static bool CanRead(string folder)
        {
            try
            {
                Directory.EnumerateFileSystemEntries(folder).GetEnumerator().MoveNext();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static bool HasSubfolders(string folder)
        {
            try
            {
                return folder == null || Directory.EnumerateDirectories(folder).Any();
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
