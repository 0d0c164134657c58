using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Dalvonia.BackupManager;

namespace Dalvonia.Versioning
{
    /// <summary>
    /// Keeps on disk what was backed up (size and modification time of each item) and tells a scan
    /// which items changed since. The file: &lt;Versioning&gt;&lt;Item Path Size Modified Flags/&gt;...&lt;/Versioning&gt;.
    /// </summary>
    public class VersioningManager
    {
        /// <summary>
        /// m_flags bit of an item backed up as block-level (a base and deltas).
        /// </summary>
        public const ulong BlockLevelFlag = 0x1000;

        private readonly string _sFilePath;
        private readonly Dictionary<string, VersioningInfoEx> _items = new Dictionary<string, VersioningInfoEx>();
        private readonly HashSet<string> _consumed = new HashSet<string>();

        public VersioningManager(string sFilePath)
        {
            _sFilePath = sFilePath;
            if (!File.Exists(sFilePath))
                return;
            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(sFilePath);
            foreach (XmlElement xItem in xdoc.SelectNodes("Versioning/Item"))
            {
                VersioningInfoEx info = new VersioningInfoEx
                {
                    m_sItemFullPath = xItem.GetAttribute("Path"),
                    m_lSize = long.Parse(xItem.GetAttribute("Size")),
                    m_lModified = long.Parse(xItem.GetAttribute("Modified")),
                    m_flags = ulong.Parse(xItem.GetAttribute("Flags"))
                };
                _items[info.m_sItemFullPath] = info;
            }
        }

        /// <summary>
        /// A file never backed up, or whose size or modification time changed since; a folder never backed up.
        /// </summary>
        public bool IsBackupNeeded(string sPath)
        {
            lock (_items)
            {
                VersioningInfoEx info;
                if (!_items.TryGetValue(sPath, out info))
                    return true;
                FileInfo file = new FileInfo(sPath);
                return file.Exists && (file.Length != info.m_lSize || file.LastWriteTimeUtc.Ticks != info.m_lModified);
            }
        }

        /// <summary>
        /// Marks the item as still present in this scan.
        /// </summary>
        public void ConsumeItem(string sPath)
        {
            lock (_items)
                _consumed.Add(sPath);
        }

        /// <summary>
        /// The recorded items this scan did not consume: gone from the machine. The next scan consumes afresh.
        /// </summary>
        public List<string> GetUnconsumedItems()
        {
            lock (_items)
            {
                List<string> gone = _items.Keys.Where(sPath => !_consumed.Contains(sPath)).ToList();
                _consumed.Clear();
                return gone;
            }
        }

        /// <summary>
        /// Drops the item's record (the server holds it as deleted).
        /// </summary>
        public void RemoveItem(string sPath)
        {
            lock (_items)
                _items.Remove(sPath);
        }

        public bool IsBackedup(string sPath)
        {
            lock (_items)
                return _items.ContainsKey(sPath);
        }

        /// <summary>
        /// Records the item as backed up with the size and modification time it was sent with.
        /// </summary>
        public void SetBackedUp(VersioningInfoEx info)
        {
            lock (_items)
                _items[info.m_sItemFullPath] = info;
        }

        /// <summary>
        /// The items backed up as block-level, by a number of their own.
        /// </summary>
        public void GetBlockLevelFiles(out Dictionary<ulong, VersioningInfoEx> blockLevelFiles)
        {
            blockLevelFiles = new Dictionary<ulong, VersioningInfoEx>();
            lock (_items)
                foreach (VersioningInfoEx info in _items.Values)
                    if ((info.m_flags & BlockLevelFlag) != 0)
                        blockLevelFiles[(ulong)blockLevelFiles.Count] = info;
        }

        public void Save()
        {
            XmlDocument xdoc = new XmlDocument();
            XmlElement xRoot = (XmlElement)xdoc.AppendChild(xdoc.CreateElement("Versioning"));
            lock (_items)
            {
                foreach (VersioningInfoEx info in _items.Values)
                {
                    XmlElement xItem = (XmlElement)xRoot.AppendChild(xdoc.CreateElement("Item"));
                    xItem.SetAttribute("Path", info.m_sItemFullPath);
                    xItem.SetAttribute("Size", info.m_lSize.ToString());
                    xItem.SetAttribute("Modified", info.m_lModified.ToString());
                    xItem.SetAttribute("Flags", info.m_flags.ToString());
                }
            }
            Settings.SaveXml(xdoc, _sFilePath);
        }
    }
}
