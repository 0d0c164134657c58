namespace DalvoniaSharedLib
{
    /// <summary>
    /// Why a restored item failed; 0 means no error.
    /// </summary>
    public enum RestoreErrors
    {
        NO_ERROR = 0,
        ERR_DOWNLOAD,
        ERR_FILE_ACCESS,
        ERR_INCOMPLETE_TASK,
        ERR_UNKNOWN,
        Unknown = ERR_UNKNOWN
    }
}
