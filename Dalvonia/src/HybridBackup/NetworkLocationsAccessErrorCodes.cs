/*
 * Result codes for accessing a network location, with Success as zero.
 */
namespace Dalvonia.HybridBackup
{
    public enum NetworkLocationsAccessErrorCodes
    {
        Success,
        /// <summary>
        /// An alias with the same value, so both names compare equal.
        /// </summary>
        SUCCESS = Success,
        NotValidPath,
        ConnectionAlreadyExist,
        NotValidUsernameOrPassword,
        AccessDenied,
        Unknown
    }
}
