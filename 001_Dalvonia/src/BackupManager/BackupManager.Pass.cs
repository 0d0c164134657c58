using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Dalvonia.CommonTypes;
using Dalvonia.Versioning;
using Dalvonia.xDeltaManager;
using VSSManager;

namespace Dalvonia.BackupManager
{
    /// <summary>
    /// The pass's further parts for each file it sends: a file with a ForcedVssExt extension is read through
    /// the volume snapshot; a file under a cold-storage selection goes to cold storage; a block-level file
    /// (BlockLevelFiles, BlockLevelExt) is sent as its base and an xdelta3 delta; with hybrid backup on, the
    /// file is also copied to the hybrid location. The queued item carries what the online manager needs:
    /// Source (the path to read), ColdStorage, Base and Delta.
    /// </summary>
    internal partial class BackupManager
    {
        private readonly Dictionary<string, ulong> _passFlags = new Dictionary<string, ulong>();
        private bool _bSnapshotUsed = false;

        private void vPrepareItem(XmlElement xItem, ColdStorageValidator coldVal)
        {
            Settings settings = Settings.GetInstance();
            string sPath = xItem.GetAttribute("Path");
            string sSource = sPath;
            if (settings.EnableVSS() && bHasExtension(settings._Configurations.ForcedVssExt, sPath))
            {
                VSSSnapshotManager vss = VSSSnapshotManager.GetInstance();
                vss.SetLog(CoreStaticMembers.ologger);
                _bSnapshotUsed = true;
                string sVssPath;
                if (vss.GetVssVolumePath(sPath, out sVssPath))
                {
                    sSource = sVssPath;
                    xItem.SetAttribute("Source", sSource);
                    CoreStaticMembers.ologger.LogToFile("Backing up " + sPath + " through the snapshot path " + sSource);
                }
                else
                    CoreStaticMembers.ologger.LogError("No snapshot path for " + sPath + "; it is read as it is");
            }

            ulong nFlags = 0;
            bool bCold = Settings.ValidateColdStorageitem(coldVal.IsColdStorageFile(sPath, !settings._Configurations.DontFollowJunctions));
            if (bCold)
            {
                nFlags |= VersioningManager.ColdStorageFlag;
                xItem.SetAttribute("ColdStorage", "1");
            }
            if ((settings._Configurations.BlockLevelFiles != null && settings._Configurations.BlockLevelFiles.Contains(sPath, StringComparer.OrdinalIgnoreCase))
                || bHasExtension(settings._Configurations.BlockLevelExt, sPath))
            {
                nFlags |= VersioningManager.BlockLevelFlag;
                string sBase, sDelta;
                bool bNewBase;
                // A cold-storage item is stored whole.
                if (!bCold && xdeltaManager.CreateDelta(sPath, sSource, out sBase, out sDelta, out bNewBase))
                {
                    xItem.SetAttribute("Delta", sDelta);
                    if (bNewBase)
                        xItem.SetAttribute("Base", sBase);
                    CoreStaticMembers.ologger.LogToFile("Block-level " + sPath + ": " + (bNewBase ? "a new base and its delta" : "the delta against its base"));
                }
            }
            lock (_passFlags)
                _passFlags[sPath] = nFlags;

            if (settings._Configurations.EnbaleHybridBackup && !string.IsNullOrEmpty(settings._Configurations.HybridBackupFolder))
            {
                try
                {
                    string sHybridPath = Path.Combine(settings._Configurations.HybridBackupFolder, DalvoniaManager.sGetRemotePath(sPath));
                    Directory.CreateDirectory(Path.GetDirectoryName(sHybridPath));
                    File.Copy(sSource, sHybridPath, true);
                }
                catch (Exception ex)
                {
                    CoreStaticMembers.ologger.LogException("Copying " + sPath + " to the hybrid location failed", ex);
                }
            }
        }

        /// <summary>
        /// The flags the versioning manager keeps for a file this pass sent.
        /// </summary>
        private ulong nPassFlags(string sPath)
        {
            ulong nFlags;
            lock (_passFlags)
                return _passFlags.TryGetValue(sPath, out nFlags) ? nFlags : 0;
        }

        /// <summary>
        /// Releases the snapshot the pass read through, so the next pass reads the files as they are then.
        /// </summary>
        private void vEndPass()
        {
            lock (_passFlags)
                _passFlags.Clear();
            if (_bSnapshotUsed)
            {
                _bSnapshotUsed = false;
                VSSSnapshotManager.GetInstance().DisposeSnapshot();
            }
        }

        /// <summary>
        /// Whether the file's extension is in a list such as ".pst;.vhd" (';' or ',' between, the dot optional).
        /// </summary>
        private static bool bHasExtension(string sExtensions, string sPath)
        {
            string sExt = Path.GetExtension(sPath);
            return !string.IsNullOrEmpty(sExtensions) && sExt != "" && sExtensions.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(e => string.Equals("." + e.Trim().TrimStart('*').TrimStart('.'), sExt, StringComparison.OrdinalIgnoreCase));
        }
    }
}
