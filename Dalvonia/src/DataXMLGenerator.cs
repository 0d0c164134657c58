using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalvonia
{
    public static class DataXMLGenerator
    {
        /// <summary>
        /// Splits a list of paths separated by ';' into its trimmed, non-empty paths.
        /// </summary>
        public static List<string> GetFilteredPath(string path)
        {
            return path.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
        }
    }
}
