namespace DalvoniaSharedLib
{
    /// <summary>
    /// One value per meaning. The numbers are wire protocol: the server's ErrorCode is cast
    /// straight to this enum. Drifted spellings are aliases of the member they mean.
    /// </summary>
    public enum DalvoniaErrorCodes
    {
        Success = 0,
        ERR_SUCCESS = Success,
        ERR_GENERAL_SUCCESS = Success,
        InvalidCredentials = 1,
        BlockedUser = 2,
        NotAvailableButCanBeActivated = 3,
        ClientException = 4,
        LookupFailed = 5,
        E_COULD_NOT_INIT_BACKUP_MANAGER = 6,
        ERR_ONLINE_CONNECTION = 7,
        ERR_ONLINE_LOGIN_EMPTY = 8,
        ERR_ONLINE_MACHINE_ID_EMPTY = 9,
        ERR_ONLINE_WRONG_GUID = 10,
        ERR_ONLINE_WRONG_PASS = 11,
        ERR_ONLINE_ACCOUNT_LOGIN_NOT_EXIST = 12,
        ERR_ONLINE_ACCOUNT_NOT_CONFIRMED = 13,
        ERR_ONLINE_EMAIL_IS_NOT_CONFIRMED = ERR_ONLINE_ACCOUNT_NOT_CONFIRMED,
        ERR_ONLINE_ACCOUNT_ACTIVE = 14,
        ERR_ONLINE_ACCOUNT_EXPIRED = 15,
        ERR_OLN_TRIAL_EXPIRED = 16,
        ERR_OLN_OVERDUE = 17,
        ERR_ONLINE_ACCOUNT_PASTDUE = ERR_OLN_OVERDUE,
        ERR_OLN_QUOTA_EXCEEDED = 18,
        ERR_ONLINE_ACCOUNT_SUSPENDED = 19,
        ERR_ONLINE_ACCOUNT_ARCHIVED = 20,
        ERR_ONLINE_ACCOUNT_ARCHIVED_CONFIRM = 21,
        ERR_ONLINE_ACCOUNT_DELETED = 22,
        ERR_ONLINE_USER_IS_NOT_ACTIVE = 23,
        ERR_ONLINE_ACCOUNT_LOGIN_SEARCH_ONLY = 24,
        ERR_SEARCH_ONLY_USER = ERR_ONLINE_ACCOUNT_LOGIN_SEARCH_ONLY,
        ERR_RESTORE_EXPIRED = 25,
        ERR_RESTORE_LIMIT_EXCEEDED = 26,
        ERR_RESTORE_INTEGRITY = 27,
        RestoreFileNotInCloud = 28,
        ERR_SERVER_CALL_PENDING = 29,
        ERR_ONLINE_AUTHENTICATION = InvalidCredentials,
        ERR_ONLINE_AUTHENTICATION_FAILED = InvalidCredentials
    }
}
