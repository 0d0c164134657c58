// Stand-in for the shell32 functions of GongSolutions.Shell.Interop: only ILFree, which SylaNex calls.
using System;

namespace GongSolutions.Shell.Interop
{
    public static class Shell32
    {
        /// <summary>Frees an item id list the shell gave. The desktop's ids here are row numbers that hold no memory.</summary>
        public static void ILFree(IntPtr pidl)
        {
        }
    }
}
