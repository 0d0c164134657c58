using System;
using Dalvonia.CommonTypes;

namespace Dalvonia
{
    /// <summary>
    /// What the backup pass reads from the settings.
    /// </summary>
    public sealed partial class Settings
    {
        public string DeDupTempFolderPath
        {
            get { return _DalvoniaPaths.DeDupTempFolderPath; }
        }

        /// <summary>
        /// Throttling follows the configuration: throttled is the smart mode, otherwise turbo.
        /// </summary>
        public enumCPUMode CPUMode
        {
            get { return _Configurations.ThrottleEnabled ? enumCPUMode.SmartMode : enumCPUMode.TurboMode; }
        }

        public int NumberofCPUCores
        {
            get { return Environment.ProcessorCount; }
        }

        /// <summary>
        /// Open files (the ForcedVssExt extensions) are read through a volume snapshot.
        /// </summary>
        public bool EnableVSS()
        {
            return IsFeatureOn("AppConfig:EnableVSS");
        }

        public bool DisableCompression()
        {
            return !_Configurations.Compression;
        }

        /// <summary>
        /// True when the storage type places the item in cold storage.
        /// </summary>
        public static bool ValidateColdStorageitem(StorageType storageType)
        {
            return (storageType & StorageType.ColdStorage) == StorageType.ColdStorage;
        }
    }
}
