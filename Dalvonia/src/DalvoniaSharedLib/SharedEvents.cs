namespace DalvoniaSharedLib
{
    /// <summary>
    /// Delegates of the online manager's events.
    /// </summary>
    public static partial class SharedEvents
    {
        public delegate void ErrorDelegate(DalvoniaErrorCodes errorCode, string errorMessage);

        public delegate void MetaFunctionsCompleteDelegate(string sMetaActionResult);
    }
}
