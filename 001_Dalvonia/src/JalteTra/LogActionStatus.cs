namespace JalteTra
{
    /// <summary>
    /// Outcome written with each log line. Names that drifted between parts share one value.
    /// </summary>
    public enum LogActionStatus
    {
        Normal,
        Debug,
        InfoFail,
        ERROR,
        FAILURE,
        STATUS_FAILED = FAILURE,
        Failed = FAILURE,
        ACTION_SUCCESS = Normal,
        ACTION_FAILED = FAILURE
    }
}
