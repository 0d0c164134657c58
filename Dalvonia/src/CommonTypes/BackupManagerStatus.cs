namespace Dalvonia.CommonTypes
{
    /// <summary>
    /// What the backup agent's pass is doing.
    /// </summary>
    public enum BackupManagerStatus
    {
        Idle,
        Scanning,
        Uploading
    }
}
