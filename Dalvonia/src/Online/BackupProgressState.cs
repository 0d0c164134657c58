namespace Dalvonia
{
    public enum BackupProgressState
    {
        ePG_Uploading,
        ePG_UploadSucceded,
        ePG_UploadFailed
    }
}
