// Stand-in for the shell's IShellFolder interface, as the customised GongSolutions.Shell library declares it:
// only the two methods SylaNex calls to learn the special folders' display names.
using System;

namespace GongSolutions.Shell.Interop
{
    public interface IShellFolder
    {
        /// <summary>
        /// Gives the item id of the child whose parsing name is pszDisplayName; throws when there is none.
        /// </summary>
        void ParseDisplayName(IntPtr hwnd, IntPtr pbc, string pszDisplayName, out uint pchEaten, out IntPtr ppidl, ref uint pdwAttributes);

        void GetDisplayNameOf(IntPtr pidl, SHGNO uFlags, out STRRET pName);
    }
}
