using System.Collections.Generic;
using DalvoniaSharedLib;

namespace Dalvonia
{
    /// <summary>
    /// The backup's de-duplication and upload results, relayed by GlobalDeDup.
    /// </summary>
    public abstract partial class OnlineHandlerBase
    {
        public delegate void DeDuplicationCheckFailedDelegate(string[] filesName, DalvoniaErrorCodes[] errorCode, string[] sArrFilesGUIDz, string[] sArrFilesIDzFromServer, bool bRetry);
        public delegate void UploadFilesCompleteDelegate(UploadedFileInfo[] files, DalvoniaErrorCodes[] errorCodes);
        public delegate void OnlineHandlerWebDeletedFilesCompleteDelegate(List<string> lstWebDeletedFiles);
        public delegate void OnlineHandlerUserFlagsUpdated(int nFlags);

        public virtual event DeDuplicationCheckFailedDelegate DeDuplicationFailedEvent;
        public virtual event UploadFilesCompleteDelegate UploadFilesCompleteEvent;
        public virtual event OnlineHandlerWebDeletedFilesCompleteDelegate OnlineHandlerWebDeletedFilesCompleteEvent;
        public virtual event OnlineHandlerUserFlagsUpdated OnlineHandlerUserFlagsUpdatedEvent;
        public virtual event SharedEvents.RemoveItemDelegate RemoveDeletedItemEvent;
    }
}
