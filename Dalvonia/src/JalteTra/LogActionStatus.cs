namespace JalteTra
{
    /// <summary>
    /// Outcome written with each log line. Names that drifted between parts share one value.
    /// </summary>
    public enum LogActionStatus
    {
        ACTION_SUCCESS = Normal,
        Normal = 0,
        Debug,
        InfoFail,
        ERROR,
        FAILURE,
        ACTION_FAILED = FAILURE,
        STATUS_FAILED = FAILURE,
        OPERATION_FAILED = FAILURE,
        Failed = FAILURE
    }
}
