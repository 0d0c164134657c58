namespace DalvoniaSharedLib
{
    /// <summary>
    /// Delegates of the online manager's events.
    /// </summary>
    public static partial class SharedEvents
    {
        public delegate void ErrorDelegate(DalvoniaErrorCodes errorCode, string errorMessage);

        public delegate void MetaFunctionsCompleteDelegate(string sMetaActionResult);

        public delegate void DeleteFilesCompleteDelegate(System.Collections.Generic.Dictionary<string, bool> filesStates);

        public delegate void RenameFilesCompleteDelegate(System.Collections.Generic.Dictionary<string, bool> filesStates);
    }
}
