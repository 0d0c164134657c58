namespace DalvoniaSharedLib
{
    public static class SharedWin32
    {
        /// <summary>
        /// The managed form of shlwapi's PathIsUNC: \\server\share (or //server/share).
        /// </summary>
        public static bool PathIsUNC(string sPath)
        {
            return !string.IsNullOrEmpty(sPath) && (sPath.StartsWith(@"\\") || sPath.StartsWith("//")) && !sPath.StartsWith(@"\\?\");
        }
    }
}
