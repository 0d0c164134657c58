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
        INFO = Generic,
        DEBUG,
        Warning,
        WARNING = Warning,
        Error,
        ERROR = Error,
        EXCEPTION = Error,
        FILE,
        TYPE_FILE = FILE,
        ACT_IO = FILE,
        OnlineProcess,
        StateChanged,
        UserActions,
        Internal,
        ENABLED,
        DISPLAY_ONLY,
        WriteToFile
    }
}
