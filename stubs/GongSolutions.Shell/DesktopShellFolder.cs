// Stand-in for the desktop's IShellFolder in the customised GongSolutions.Shell library: it knows the shell's
// special folders by parsing name (ShellItem.SpecialFolders) and gives their display names.
using System;
using System.IO;
using GongSolutions.Shell.Interop;

namespace GongSolutions.Shell
{
    internal class DesktopShellFolder : IShellFolder
    {
        /// <summary>The item id given is the row of ShellItem.SpecialFolders, plus one.</summary>
        public void ParseDisplayName(IntPtr hwnd, IntPtr pbc, string pszDisplayName, out uint pchEaten, out IntPtr ppidl, ref uint pdwAttributes)
        {
            for (int i = 0; i < ShellItem.SpecialFolders.GetLength(0); i++)
            {
                if (string.Equals(ShellItem.SpecialFolders[i, 0], pszDisplayName, StringComparison.OrdinalIgnoreCase))
                {
                    pchEaten = (uint)pszDisplayName.Length;
                    ppidl = new IntPtr(i + 1);
                    return;
                }
            }
            throw new FileNotFoundException("No item named " + pszDisplayName + " on the desktop");
        }

        public void GetDisplayNameOf(IntPtr pidl, SHGNO uFlags, out STRRET pName)
        {
            int row = pidl.ToInt32() - 1;
            pName = new STRRET { Name = ShellItem.SpecialFolders[row, uFlags == SHGNO.FORPARSING ? 0 : 2] };
        }
    }
}
