using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Dalvonia.DataXMlHandler
{
    /// <summary>
    /// The backup selection, the data XML at Settings._DalvoniaPaths.DataXMLPath:
    /// &lt;DataXML&gt;&lt;Folder Path="/home/me/Documents" ExcludedExtensions=".tmp;.log" IncludedExtensions=""
    /// StorageType="1"&gt;&lt;ExcludedChild Path="/home/me/Documents/Cache"/&gt;&lt;/Folder&gt;...&lt;/DataXML&gt;.
    /// Path may also name one file. Extensions are matched with their dot, as the file system gives them;
    /// an empty IncludedExtensions takes every extension. StorageType is a Dalvonia.StorageType number (1 by default).
    /// </summary>
    public class DataXMLHandler
    {
        /// <summary>
        /// The items the current scan found, changed or not.
        /// </summary>
        public static int nPopulatedCount = 0;

        public class SelectedFolder
        {
            public string Path;
            public string ExcludedExtensions;
            public string IncludedExtensions;
            public StorageType StorageType;
            public List<string> ExcludedChildren = new List<string>();
        }

        /// <summary>
        /// The selected folders; none when the file does not exist.
        /// </summary>
        public static List<SelectedFolder> LoadSelection(string sDataXMLPath)
        {
            List<SelectedFolder> folders = new List<SelectedFolder>();
            if (!File.Exists(sDataXMLPath))
                return folders;
            XmlDocument xdoc = new XmlDocument();
            xdoc.Load(sDataXMLPath);
            foreach (XmlElement xFolder in xdoc.SelectNodes("DataXML/Folder"))
            {
                SelectedFolder folder = new SelectedFolder
                {
                    Path = xFolder.GetAttribute("Path"),
                    ExcludedExtensions = xFolder.GetAttribute("ExcludedExtensions"),
                    IncludedExtensions = xFolder.GetAttribute("IncludedExtensions"),
                    StorageType = xFolder.HasAttribute("StorageType") ? (StorageType)int.Parse(xFolder.GetAttribute("StorageType")) : StorageType.InstantStorage
                };
                foreach (XmlElement xChild in xFolder.SelectNodes("ExcludedChild"))
                    folder.ExcludedChildren.Add(xChild.GetAttribute("Path"));
                folders.Add(folder);
            }
            return folders;
        }
    }
}
