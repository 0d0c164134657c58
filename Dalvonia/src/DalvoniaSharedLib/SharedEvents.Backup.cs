using System.Collections.Generic;
using Dalvonia;

namespace DalvoniaSharedLib
{
    /// <summary>
    /// Delegates of the online manager's de-duplication and upload events.
    /// </summary>
    public static partial class SharedEvents
    {
        public delegate void DeDuplicationCheckDelegate(string[] filesName, DalvoniaErrorCodes[] errorCode, string[] sArrFilesGUIDz, string[] sArrFilesIDzFromServer);

        public delegate void CheckDeDpQueComplete();

        public delegate void MultiFilesCompleteDelegate(UploadedFileInfo[] files, DalvoniaErrorCodes[] errorCodes);

        public delegate void WebDeletedFilesComplete(List<string> lstWebDeletedFiles);

        public delegate void UserFlagsUpdate(int nFlags);

        public delegate void RemoveItemDelegate(string filePath, string guid);
    }
}
