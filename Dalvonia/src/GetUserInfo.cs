/*
 * Requests the account's user information from the online service as a "MetaFunction" action. Its
 * ClientXml carries Action GetUserInfo, the account email, password, machine GUID, and empty
 * MachineName and IsOneMachine fields. Each request first removes and then re-adds its two manager
 * handlers, so one instance keeps a single subscription to each event however often it sends.
 * Unlike the sibling handlers, it passes its own Settings object to the settings builder; this
 * defaults to Settings.GetInstance() and can be replaced through SetSettings. The meta-function
 * result and errors are relayed unchanged.
 */
using System;
using DalvoniaSharedLib;
using System.Xml;
using System.Text;
using Dalvonia.CommonTypes;
namespace Dalvonia 
{
    #region   GET USER INFO HANDLER    
    public class GetUserInfo : OnlineHandlerBase
    {
        public override event OnlineHandlerActionProgress OnlineHandlerActionProgressEvent;
        public override event OnlineHandlerActionComplete OnlineHandlerActionCompleteEvent;
        public override event OnlineHandlerError OnlineHandlerErrorEvent;

        /// <summary>
        /// Read only when a request is sent, so SetSettings must be called before
        /// vSendOnlineHandlerRequest for the new object to take effect.
        /// </summary>
        private Settings _Settings = Settings.GetInstance();

        #region PUBLIC METHODEZ

        public string sGetUserInfoXMLPath { get; set; }

        public void SetSettings(Settings AppSettings)
        {
            _Settings = AppSettings;
        }

        public override void vSendOnlineHandlerRequest(MachineInfo oMachineInfo)
        {
            // Removing a new delegate for the same method and target detaches any earlier
            // subscription from this instance; when there is none, the removal does nothing.
            oDalvoniaManager.MetaFunctionCompleteEvent -= new SharedEvents.MetaFunctionsCompleteDelegate(oDalvoniaManager_MetaFunctionCompleteEvent);
            oDalvoniaManager.ErrorOccurred -= new SharedEvents.ErrorDelegate(oDalvoniaManager_ErrorOccurred);
            oDalvoniaManager.MetaFunctionCompleteEvent += new SharedEvents.MetaFunctionsCompleteDelegate(oDalvoniaManager_MetaFunctionCompleteEvent);
            oDalvoniaManager.ErrorOccurred += new SharedEvents.ErrorDelegate(oDalvoniaManager_ErrorOccurred);
            oDalvoniaManager.vPrepareActions(new XmlDocument[] { xDocCreateSettingsXMLforOMCall(_Settings, false, false), xDocCreateGetUserInfoActionXML(oMachineInfo) }, true);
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

        private XmlDocument xDocCreateGetUserInfoActionXML(MachineInfo oMachineInfo)
        {
            XmlDocument xDocAction = null;
            try
            {
                xDocAction = xmlDocBuildActionHeader("MetaFunction", 1, "");
                XmlElement xElementActionRoot = (XmlElement)xDocAction.SelectSingleNode("OnlineApi/Action");

                XmlElement xELementMetaActionMetadata = xDocAction.CreateElement("ClientXml");
                StringBuilder sBuilder = new StringBuilder();
                sBuilder.Append("<Root><Settings>");
                sBuilder.Append("<Action>GetUserInfo</Action>");

                // Example of the split: an email a]]>b becomes a]]]]><![CDATA[>b. This is read
                // back as the CDATA texts a]] and >b, which join to the original value. A null
                // email becomes an empty section.
                sBuilder.Append("<AccountEmail><![CDATA[" + (oMachineInfo.AccountEmail ?? "").Replace("]]>", "]]]]><![CDATA[>") + "]]></AccountEmail>");
                sBuilder.Append("<AccountPassWord><![CDATA[" + (oMachineInfo.AccountPassWord ?? "").Replace("]]>", "]]]]><![CDATA[>") + "]]></AccountPassWord>");
                
                
                
                // Here the GUID is also null-guarded and split, unlike the GUID in the policy and
                // statistics requests.
                sBuilder.Append("<GUID><![CDATA[" + (oMachineInfo.MachineGUID ?? "").Replace("]]>", "]]]]><![CDATA[>") + "]]></GUID>");
                // These two elements are always sent with empty content.
                sBuilder.Append("<MachineName><![CDATA[" + string.Empty + "]]></MachineName>");
                sBuilder.Append("<IsOneMachine><![CDATA[" + string.Empty + "]]></IsOneMachine>");

                sBuilder.Append("</Settings></Root>");
                xELementMetaActionMetadata.InnerXml = sBuilder.ToString();
                xElementActionRoot.AppendChild(xELementMetaActionMetadata);
            }
            catch (Exception ex)
            {
                // After logging, the method returns the document as built so far, or null when the
                // header could not be created.
                CoreStaticMembers.ologger.LogToFile("getuserinfo --- sCreateGetUserInfoActionXML Exception ::: " + ex.Message, JalteTra.LogActionStatus.STATUS_FAILED, JalteTra.LogActionType.TYPE_FILE);
            }
            return xDocAction;
        }

        public override bool bComparePolicy(XmlNode xNodeData)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
    #endregion
}
