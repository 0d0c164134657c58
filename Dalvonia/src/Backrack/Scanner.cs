using System;
using System.Collections.Generic;
using System.IO;

namespace Backrack
{
    /// <summary>
    /// What a folder scan leaves out.
    /// </summary>
    public class Scanner
    {
        public enum ExcludeRule
        {
            File,
            Folder
        }

        /// <summary>
        /// The excluded paths of one selected folder: a path is excluded when it is one of them or lies below one.
        /// </summary>
        public class ScanOptions
        {
            private readonly List<string> _excludedPaths = new List<string>();

            public ScanOptions(IEnumerable<string> excludedPaths)
            {
                foreach (string path in excludedPaths)
                    _excludedPaths.Add(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
            }

            public bool IsPathExcluded(string sPath, ExcludeRule rule, bool bCheckParents)
            {
                string path = sPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                foreach (string excluded in _excludedPaths)
                {
                    if (string.Equals(path, excluded, StringComparison.OrdinalIgnoreCase))
                        return true;
                    if (bCheckParents && path.StartsWith(excluded + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
                return false;
            }
        }
    }
}
