/*
 * Holds a version number and a selected file string, with the number starting at -1.
 */
using System;

namespace Dalvonia
{
    public class FileVersion
    {
        public int VersionNumber { get; set; }
        public String SelectedFile { get; set; }

        public FileVersion()
        {
            VersionNumber = -1;
        }
    }
}
