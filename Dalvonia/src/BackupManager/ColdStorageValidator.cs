using System;
using System.Collections.Generic;
using System.IO;
using Dalvonia.DataXMlHandler;

namespace Dalvonia.BackupManager
{
    /// <summary>
    /// Tells from the backup selection (the data XML) where an item is stored: the StorageType of the
    /// selected folder that holds it.
    /// </summary>
    public class ColdStorageValidator
    {
        private readonly List<DataXMLHandler.SelectedFolder> _folders;

        public ColdStorageValidator(string sDataXMLPath)
        {
            _folders = DataXMLHandler.LoadSelection(sDataXMLPath);
        }

        /// <summary>
        /// The deepest selected folder holding the item decides; an item outside the selection is instant.
        /// With bFollowJunctions, a link is judged by its target.
        /// </summary>
        public StorageType IsColdStorageFile(string sItemPath, bool bFollowJunctions)
        {
            string path = sItemPath;
            if (bFollowJunctions)
            {
                string target = DalvoniaSharedLib.JunctionPoint.GetTarget(sItemPath, false);
                if (target != "")
                    path = target;
            }
            StorageType type = StorageType.InstantStorage;
            int nLength = -1;
            foreach (DataXMLHandler.SelectedFolder folder in _folders)
            {
                string root = folder.Path.TrimEnd(Path.DirectorySeparatorChar);
                if (root.Length > nLength && (string.Equals(path, root, StringComparison.OrdinalIgnoreCase) || path.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)))
                {
                    type = folder.StorageType;
                    nLength = root.Length;
                }
            }
            return type;
        }
    }
}
