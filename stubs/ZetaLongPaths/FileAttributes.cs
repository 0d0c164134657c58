// Stand-in for ZetaLongPaths.Native.FileAttributes (the ZetaLongPaths library): the Win32 attribute bits, as
// System.IO.FileAttributes numbers them.
using System;

namespace ZetaLongPaths.Native
{
    [Flags]
    public enum FileAttributes
    {
        Readonly = 0x1,
        Hidden = 0x2,
        System = 0x4,
        Directory = 0x10,
        Archive = 0x20,
        Normal = 0x80,
        ReparsePoint = 0x400
    }
}
