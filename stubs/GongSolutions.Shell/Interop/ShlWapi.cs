// Stand-in for the shlwapi functions of GongSolutions.Shell.Interop: only StrRetToBuf, which SylaNex calls.
using System;
using System.Text;

namespace GongSolutions.Shell.Interop
{
    public static class ShlWapi
    {
        /// <summary>
        /// Copies the name into the buffer, cut to cchBuf - 1 characters as the shell does. Returns 0 (S_OK).
        /// </summary>
        public static int StrRetToBuf(ref STRRET pstr, IntPtr pidl, StringBuilder pszBuf, uint cchBuf)
        {
            string name = pstr.Name ?? "";
            pszBuf.Clear();
            pszBuf.Append(name.Length < cchBuf ? name : name.Substring(0, (int)cchBuf - 1));
            return 0;
        }
    }
}
