namespace Dalvonia.BackupManager
{
    /// <summary>
    /// Why an item is in the backup list.
    /// </summary>
    public enum PendingReason
    {
        NotBackedUp
    }
}
