namespace Dalvonia
{
    /// <summary>
    /// A file the online manager uploaded; sFileName is the Base64 of its UTF-8 local path.
    /// </summary>
    public class UploadedFileInfo
    {
        public string sFileName;
    }
}
