namespace Dalvonia
{
    public sealed partial class Settings
    {
        /// <summary>
        /// The folder of the purge requests (*.PurgeGSXMl) that Delete writes and the Purge action sends.
        /// </summary>
        public string OnlinePurgeFolderPath
        {
            get { return _DalvoniaPaths.OnlinePurgeTemp; }
        }
    }
}
