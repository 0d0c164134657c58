namespace JalteTra
{
    /// <summary>
    /// Area a log line belongs to; also the mode passed to LogSettings. Names that drifted
    /// between parts share one value.
    /// </summary>
    public enum LogActionType
    {
        Generic,
        Information = Generic,
        DEBUG,
        Warning,
        Error,
        FILE,
        TYPE_FILE = FILE,
        ACT_IO = FILE,
        OnlineProcess,
        StateChanged,
        UserActions,
        Internal,
        WriteToFile,
        INFO = Generic,
        WARNING = Warning,
        ERROR = Error,
        EXCEPTION = Error
    }
}
