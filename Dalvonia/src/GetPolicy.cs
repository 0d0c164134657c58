/*
 * Asks the online service for the machine's policy through a generic "MetaFunction" action. Each
 * request adds handlers to the manager's meta-function-complete and error events. It then queues a
 * default settings document, followed by a ClientXml payload with Action GetMachinePolicy, the
 * account email, password and machine GUID. The manager's result string is passed straight on
 * through OnlineHandlerActionCompleteEvent, and manager errors through OnlineHandlerErrorEvent.
 */
using System;
using DalvoniaSharedLib;
using System.Xml;
using System.Text;
using Dalvonia.CommonTypes;
namespace Dalvonia 
{
    #region   GET POLICY HANDLER  
    public class GetPolicy : OnlineHandlerBase
    {
        public override event OnlineHandlerActionProgress OnlineHandlerActionProgressEvent;
        public override event OnlineHandlerActionComplete OnlineHandlerActionCompleteEvent;
        public override event OnlineHandlerError OnlineHandlerErrorEvent;

        #region PUBLIC METHODEZ

        public override void vSendOnlineHandlerRequest(MachineInfo oMachineInfo)
        {
            // Handlers are added on each call, without the prior removal step that GetUserInfo
            // uses.
            oDalvoniaManager.MetaFunctionCompleteEvent += new SharedEvents.MetaFunctionsCompleteDelegate(oDalvoniaManager_MetaFunctionCompleteEvent);
            oDalvoniaManager.ErrorOccurred += new SharedEvents.ErrorDelegate(oDalvoniaManager_ErrorOccurred);
            // The settings document is built with null settings here, whereas GetUserInfo passes
            // its own Settings instance.
            oDalvoniaManager.vPrepareActions(new XmlDocument[] { xDocCreateSettingsXMLforOMCall(null, false, false), xDocCreateGetUserPolicyActionXML(oMachineInfo) }, true);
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

        /// <summary>
        /// InnerXml parses the built string into child elements of ClientXml. If building or
        /// parsing throws, the exception is logged, and the returned document is either null (the
        /// header failed) or lacks the ClientXml element.
        /// </summary>
        private XmlDocument xDocCreateGetUserPolicyActionXML(MachineInfo oMachineInfo)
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
                sBuilder.Append("<Action>GetMachinePolicy</Action>");
                // Values go inside CDATA; a "]]>" in the email or password is split across two
                // sections so that it stays text.
                sBuilder.Append("<AccountEmail><![CDATA[" + (oMachineInfo.AccountEmail ?? "").Replace("]]>", "]]]]><![CDATA[>") + "]]></AccountEmail>");
                sBuilder.Append("<AccountPassWord><![CDATA[" + (oMachineInfo.AccountPassWord ?? "").Replace("]]>", "]]]]><![CDATA[>") + "]]></AccountPassWord>");
                // The machine GUID is placed in CDATA as it is, without the null guard or "]]>"
                // splitting applied to the account fields.
                sBuilder.Append("<GUID><![CDATA[" + oMachineInfo.MachineGUID + "]]></GUID>");
                sBuilder.Append("</Settings></Root>");
                xELementMetaActionMetadata.InnerXml = sBuilder.ToString();
                xElementActionRoot.AppendChild(xELementMetaActionMetadata);
            }
            catch (Exception ex)
            {
                CoreStaticMembers.ologger.LogToFile("Getolicy --- sCreateGetUserPolicyActionXML Exception ::: " + ex.Message, JalteTra.LogActionStatus.STATUS_FAILED, JalteTra.LogActionType.TYPE_FILE);
            }
            return xDocAction;
        }

        /// <summary>
        /// Accepts any node: the policy check here always reports a match.
        /// </summary>
        public override bool bComparePolicy(XmlNode xNodeData)
        {
            return true;
        } 
        #endregion
    }
    #endregion
}
