using System;
using System.Xml;
using Dalvonia.CommonTypes;

namespace Dalvonia
{
    /// <summary>
    /// Tells the server the machine's last backup date (now): MetaFunction UpdateBackupDate with the
    /// account, the machine and BackupDate (FILETIME UTC). The reply is relayed raw.
    /// </summary>
    public class UpdateBackupDate : OnlineHandlerBase
    {
        public override event OnlineHandlerActionProgress OnlineHandlerActionProgressEvent;
        public override event OnlineHandlerActionComplete OnlineHandlerActionCompleteEvent;
        public override event OnlineHandlerError OnlineHandlerErrorEvent;

        public override void vSendOnlineHandlerRequest(MachineInfo oMachineInfo)
        {
            MetaFunctionHandler handler = new MetaFunctionHandler("Action", "UpdateBackupDate", "AccountEmail", oMachineInfo.AccountEmail,
                "AccountPassWord", oMachineInfo.AccountPassWord, "GUID", oMachineInfo.MachineGUID, "BackupDate", DateTime.UtcNow.ToFileTimeUtc().ToString());
            handler.ServerURL = ServerURL;
            handler.OnlineHandlerActionCompleteEvent += s => OnlineHandlerActionCompleteEvent(s);
            handler.OnlineHandlerErrorEvent += (code, message) => OnlineHandlerErrorEvent(code, message);
            handler.vSendOnlineHandlerRequest(oMachineInfo);
        }

        public override bool bComparePolicy(XmlNode xNodeData)
        {
            return true;
        }
    }
}
