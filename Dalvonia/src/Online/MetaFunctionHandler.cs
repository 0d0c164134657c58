using System;
using System.Xml;
using Dalvonia.CommonTypes;
using DalvoniaSharedLib;

namespace Dalvonia
{
    /// <summary>
    /// Sends one MetaFunction action whose ClientXml/Root/Settings children are given as
    /// name/value pairs (the first pair is usually "Action" and the action's name).
    /// </summary>
    public class MetaFunctionHandler : OnlineHandlerBase
    {
        public override event OnlineHandlerBase.OnlineHandlerActionProgress OnlineHandlerActionProgressEvent;
        public override event OnlineHandlerBase.OnlineHandlerActionComplete OnlineHandlerActionCompleteEvent;
        public override event OnlineHandlerBase.OnlineHandlerError OnlineHandlerErrorEvent;

        private readonly string[] _fields;

        public MetaFunctionHandler(params string[] fields)
        {
            _fields = fields;
        }

        public override void vSendOnlineHandlerRequest(MachineInfo oMachineInfo)
        {
            XmlDocument xdoc = xmlDocBuildActionHeader("MetaFunction", 1, "");
            XmlNode xSettings = xdoc.SelectSingleNode("OnlineApi/Action").AppendChild(xdoc.CreateElement("ClientXml"))
                .AppendChild(xdoc.CreateElement("Root")).AppendChild(xdoc.CreateElement("Settings"));
            for (int i = 0; i + 1 < _fields.Length; i += 2)
                xSettings.AppendChild(xdoc.CreateElement(_fields[i])).InnerText = _fields[i + 1];

            oDalvoniaManager.MetaFunctionCompleteEvent += s => OnlineHandlerActionCompleteEvent(s);
            oDalvoniaManager.ErrorOccurred += (code, message) => OnlineHandlerErrorEvent(code, message);
            oDalvoniaManager.vPrepareActions(new[] { xDocCreateSettingsXMLforOMCall(null), xdoc }, true);
        }

        /// <summary>
        /// Sends the call to sServerURL (empty: the settings' service URL) and waits for it.
        /// Returns the reply's ErrorCode; xMessage is the reply's Response/Message node.
        /// </summary>
        public static DalvoniaErrorCodes Call(string sServerURL, out XmlNode xMessage, params string[] fields)
        {
            MetaFunctionHandler handler = new MetaFunctionHandler(fields);
            handler.ServerURL = sServerURL;
            DalvoniaErrorCodes code = DalvoniaErrorCodes.ClientException;
            XmlNode xReply = null;
            handler.OnlineHandlerErrorEvent += (c, m) => code = c;
            handler.OnlineHandlerActionCompleteEvent += s =>
            {
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(s);
                XmlNode xError = xdoc.SelectSingleNode("/OnlineApi/Response/ErrorCode");
                code = xError == null ? DalvoniaErrorCodes.Success : (DalvoniaErrorCodes)Convert.ToInt32(xError.InnerText);
                xReply = xdoc.SelectSingleNode("/OnlineApi/Response/Message");
            };
            try
            {
                handler.vSendOnlineHandlerRequest(null);
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogException("MetaFunctionHandler.Call", ex);
                code = DalvoniaErrorCodes.ClientException;
            }
            xMessage = xReply;
            return code;
        }

        public override bool bComparePolicy(XmlNode xNodeData)
        {
            return true;
        }
    }
}
