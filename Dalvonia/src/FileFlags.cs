using System;

namespace Dalvonia
{
    /// <summary>
    /// The flags the server sends with each listed item (ListFiles' Flag attribute).
    /// </summary>
    public class FileFlags
    {
        [Flags]
        public enum FlagsNumbers : long
        {
            None = 0,
            Folder = 1,
            Deleted = 2,
            ColdStorage = 4
        }
    }
}
