/*
 * Sends machine statistics to the online service as a "MetaFunction" action with Action
 * SendMachineStatistics. Each request adds handlers for the manager's meta-function-complete and
 * error events, then queues a default settings document and the action document, in that order.
 * The ClientXml payload carries the account email and password under Username and Password tags,
 * the machine GUID, and the fixed flags EnableStreaming 1 and CustomEnc 0. The manager's result
 * string and errors are relayed unchanged.
 */
using System;
using DalvoniaSharedLib;
using System.Xml;
using System.Text;
using Dalvonia.CommonTypes;
namespace Dalvonia
{
    #region   SEND MACHINE STATISTICS HANDLER
    public class SendMachineStatistics : OnlineHandlerBase
    {
        public override event OnlineHandlerActionProgress OnlineHandlerActionProgressEvent;
        public override event OnlineHandlerActionComplete OnlineHandlerActionCompleteEvent;
        public override event OnlineHandlerError OnlineHandlerErrorEvent;

        #region PUBLIC METHODEZ


        public override void vSendOnlineHandlerRequest(MachineInfo oMachineInfo)
        {
            // These handlers are attached on every call; there is no subscription flag or prior
            // removal here, as there is in GlobalDeDup and GetUserInfo.
            oDalvoniaManager.MetaFunctionCompleteEvent += new SharedEvents.MetaFunctionsCompleteDelegate(oDalvoniaManager_MetaFunctionCompleteEvent);
            oDalvoniaManager.ErrorOccurred += new SharedEvents.ErrorDelegate(oDalvoniaManager_ErrorOccurred);
            oDalvoniaManager.vPrepareActions(new XmlDocument[] { xDocCreateSettingsXMLforOMCall(null, false, false), xdocCreateSendMachineStatisticsActionXML(oMachineInfo) }, true);
        }

        public override bool bComparePolicy(XmlNode xNodeData)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region EVENTS

        private void oDalvoniaManager_ErrorOccurred(DalvoniaErrorCodes errorCode, string errorMessage)
        {
            OnlineHandlerErrorEvent(errorCode, errorMessage);
        }

        private void oDalvoniaManager_MetaFunctionCompleteEvent(string sMetaActionResult)
        {
            OnlineHandlerActionCompleteEvent(sMetaActionResult);
        }
        #endregion

        #region PRIVATE METHODEZ

        private XmlDocument xdocCreateSendMachineStatisticsActionXML(MachineInfo oMachineInfo)
        {
            XmlDocument xDocAction = null;
            try
            {
                string sGUID = Guid.NewGuid().ToString();
                xDocAction = xmlDocBuildActionHeader("MetaFunction", 1, "");
                XmlElement xElementActionRoot = (XmlElement)xDocAction.SelectSingleNode("OnlineApi/Action");

                XmlElement xELementMetaActionMetadata = xDocAction.CreateElement("ClientXml");
                StringBuilder sBuilder = new StringBuilder();
                sBuilder.Append("<Root><Settings>");
                sBuilder.Append("<Action>SendMachineStatistics</Action>");
                // Values are wrapped in CDATA, so markup characters in them are kept as text; a
                // "]]>" in the email or password is split across two sections.
                sBuilder.Append("<Username><![CDATA[" + (oMachineInfo.AccountEmail ?? "").Replace("]]>", "]]]]><![CDATA[>") + "]]></Username>");
                sBuilder.Append("<Password><![CDATA[" + (oMachineInfo.AccountPassWord ?? "").Replace("]]>", "]]]]><![CDATA[>") + "]]></Password>");
                // The GUID goes in unmodified, without the null guard or split used for the
                // account fields.
                sBuilder.Append("<GUID><![CDATA[" + oMachineInfo.MachineGUID + "]]></GUID>");
                // Both flags are fixed text and are not taken from MachineInfo or the settings.
                sBuilder.Append("<EnableStreaming>1</EnableStreaming>");
                sBuilder.Append("<CustomEnc>0</CustomEnc>");
                sBuilder.Append("</Settings></Root>");
                xELementMetaActionMetadata.InnerXml = sBuilder.ToString();
                xElementActionRoot.AppendChild(xELementMetaActionMetadata);
            }
            catch (Exception ex)
            {
                // After logging, the method returns null or the header-only document, depending on
                // how far building got.
                CoreStaticMembers.ologger.LogToFile("Getolicy --- sCreateSendMachineStatisticsActionXML Exception ::: " + ex.Message, JalteTra.LogActionStatus.STATUS_FAILED, JalteTra.LogActionType.TYPE_FILE);
            }
            return xDocAction;
        }

        #endregion
    }

    #endregion
}
