namespace Dalvonia.Versioning
{
    /// <summary>
    /// A file deleted on the machine whose backed-up copy is to be purged: sPathHash is the
    /// server's key of its path, the rest is what the purge request records of it.
    /// </summary>
    public class DeletedFile
    {
        public string sPathHash;
        public string sFileHash;
        public long lFileCost;
        public long lUnCompressedSize;
        public long lCompressedSize;
    }
}
