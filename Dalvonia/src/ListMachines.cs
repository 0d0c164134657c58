/*
 * Sends a ListMachines request to the online service and turns the reply into either a completion
 * event carrying the raw response XML or an error event. SetSettings must be called before
 * sending, and SetToken, ADFS and isManualLogin decide which sign-in fields the request carries.
 * vSendOnlineHandlerRequest subscribes to the manager's completion and error events and then
 * queues a settings document ahead of the action document. The completion handler reads ErrorCode
 * from the reply to pick the outcome, and errors raised by the manager are passed on unchanged.
 */
using System;
using System.Text;
using System.Xml;
using Dalvonia.CommonTypes;
using DalvoniaSharedLib;

namespace Dalvonia
{
    public class ListMachines : OnlineHandlerBase
    {
        public override event OnlineHandlerBase.OnlineHandlerActionProgress OnlineHandlerActionProgressEvent;
        public override event OnlineHandlerBase.OnlineHandlerActionComplete OnlineHandlerActionCompleteEvent;
        public override event OnlineHandlerBase.OnlineHandlerError OnlineHandlerErrorEvent;

        /// <summary>
        /// Must be set through SetSettings before any send, because vSendOnlineHandlerRequest
        /// throws while it is null.
        /// </summary>
        private Settings thisSettings;
        /// <summary>
        /// A non-empty token makes IsDeploy "1", adds an AccountToken element and forces DiffUser
        /// to "0".
        /// </summary>
        private string _token;
        /// <summary>
        /// This flag is written twice, as IsSigninRequest and as DiffUser. Building the XML can
        /// clear it, so after a token or ADFS send it stays false for later sends on the same
        /// instance until isManualLogin is called again.
        /// </summary>
        private bool _isManualLogin;

        public bool DeploymentAuthentication { get; set; }

        public void SetToken(string token)
        { 
            _token  = token;
        }

        /// <summary>
        /// When true, IsDeploy is "1" and DiffUser is "0" even when no token is set.
        /// </summary>
        public bool ADFS { get; set; }

        /// <summary>
        /// With both flags false and no token, a new instance sends IsDeploy "0".
        /// </summary>
        public ListMachines()
        {
            DeploymentAuthentication = false;
            ADFS = false;
        }

        public void isManualLogin(bool value)
        {
            _isManualLogin = value;
        }

        public void SetSettings(Settings settings)
        {
            thisSettings = settings;
        }

        public override void vSendOnlineHandlerRequest(MachineInfo oMachineInfo)
        {
            if(thisSettings == null)
            {
                throw new Exception("Invalid settings specified");
            }

            // Unsubscribe-then-subscribe keeps exactly one handler per instance across repeated
            // sends.
            oDalvoniaManager.MetaFunctionCompleteEvent -= new SharedEvents.MetaFunctionsCompleteDelegate(oDalvoniaManager_MetaFunctionCompleteEvent);
            oDalvoniaManager.ErrorOccurred -= new SharedEvents.ErrorDelegate(oDalvoniaManager_ErrorOccurred);
            oDalvoniaManager.MetaFunctionCompleteEvent += new SharedEvents.MetaFunctionsCompleteDelegate(oDalvoniaManager_MetaFunctionCompleteEvent);
            oDalvoniaManager.ErrorOccurred += new SharedEvents.ErrorDelegate(oDalvoniaManager_ErrorOccurred);

            // Forced settings are applied before the actions are queued.
            oDalvoniaManager.ForceSettings();
            // The array order puts the settings document ahead of the ListMachines action
            // document.
            oDalvoniaManager.vPrepareActions(new[] { xDocCreateSettingsXMLforOMCall(thisSettings), xDocCreateListMachinesActionXML(oMachineInfo) }, true);
        }

        /// <summary>
        /// No retry happens here; every manager error goes straight to subscribers.
        /// </summary>
        private void oDalvoniaManager_ErrorOccurred(DalvoniaErrorCodes errorCode, string errorMessage)
        {
            OnlineHandlerErrorEvent(errorCode, errorMessage);
        }

        private void oDalvoniaManager_MetaFunctionCompleteEvent(string sMetaActionResult)
        {
            try
            {
                XmlDocument xdocResult = new XmlDocument();
                xdocResult.LoadXml(sMetaActionResult);

                // If the reply has no ErrorCode node, the code stays Success and the reply is
                // treated as complete.
                DalvoniaErrorCodes errorcode = DalvoniaErrorCodes.Success;
                XmlNode xErrorNode = xdocResult.SelectSingleNode("/OnlineApi/Response/ErrorCode");
                if (xErrorNode != null)
                {
                    // A non-numeric ErrorCode throws here and is reported by the catch below as
                    // ClientException, carrying the exception message.
                    errorcode = (DalvoniaErrorCodes)Convert.ToInt32(xErrorNode.InnerText);
                    // InvalidCredentials becomes BlockedUser only when BlockedUser is "true",
                    // case-insensitively. Otherwise it falls through to completion and the caller
                    // receives the raw result.
                    if (errorcode == DalvoniaErrorCodes.InvalidCredentials)
                    {
                        XmlNode blockedStausNode = xdocResult.SelectSingleNode("OnlineApi/Response/Message/BlockedUser");
                        if (blockedStausNode != null && !string.IsNullOrEmpty(blockedStausNode.InnerText)
                          && blockedStausNode.InnerText.ToLowerInvariant().CompareTo("true") == 0)
                        {
                            OnlineHandlerErrorEvent(DalvoniaErrorCodes.BlockedUser, "");
                            return;
                        }
                    }
                    else if (errorcode != DalvoniaErrorCodes.Success && errorcode != DalvoniaErrorCodes.NotAvailableButCanBeActivated)
                    {
                        // Any code other than Success and NotAvailableButCanBeActivated ends here
                        // with an empty message. Those two codes go on to the completion event.
                        OnlineHandlerErrorEvent(errorcode, "");
                        return;
                    }
                }
                
                // Subscribers get the whole response string unparsed, so the machine list is read
                // by the caller. An exception thrown here is also caught below as ClientException.
                OnlineHandlerActionCompleteEvent(sMetaActionResult);
            }
            catch (Exception _ex)
            {
                OnlineHandlerErrorEvent(DalvoniaErrorCodes.ClientException, _ex.Message);
            }
        }

        private XmlDocument xDocCreateListMachinesActionXML(MachineInfo oMachineInfo)
        {
            XmlDocument xdocMain = null;

            try
            {
                string ActionID = Guid.NewGuid().ToString();

                // create the main document element.....
                xdocMain = xmlDocBuildActionHeader("MetaFunction", 1, "");
                XmlElement xlemParent = (XmlElement)xdocMain.SelectSingleNode("OnlineApi/Action");
                XmlElement xSubElement = xdocMain.CreateElement("ClientXml");

                StringBuilder sbSubElemet = new StringBuilder();
                sbSubElemet.Append(@"<Root><Settings>");
                sbSubElemet.Append(@"<Action>ListMachines</Action>");
                // Each "]]>" in the value is split across two CDATA sections, so "a]]>b" is
                // written as "a]]]]><![CDATA[>b". It still reads back as "a]]>b" and cannot close
                // the section early.
                sbSubElemet.Append(@"<AccountEmail><![CDATA[" + (oMachineInfo.AccountEmail ?? "").Replace("]]>", "]]]]><![CDATA[>") + "]]></AccountEmail>");
                sbSubElemet.Append(@"<AccountPassWord><![CDATA[" + (oMachineInfo.AccountPassWord ?? "").Replace("]]>", "]]]]><![CDATA[>") + "]]></AccountPassWord>");
                // Either a token or ADFS is enough. For example, an empty token with ADFS true
                // still gives "1".
                sbSubElemet.Append(@"<IsDeploy><![CDATA[" + ((!string.IsNullOrEmpty(_token) || ADFS) ? "1" : "0") + "]]></IsDeploy>");
                // bool.ToString yields "True" or "False", not the "1"/"0" used by IsDeploy and
                // DiffUser.
                sbSubElemet.Append(@"<IsSigninRequest><![CDATA[" + _isManualLogin.ToString() + "]]></IsSigninRequest>");
                if(!string.IsNullOrEmpty(_token))
                    sbSubElemet.Append(@"<AccountToken><![CDATA[" + _token.Replace("]]>", "]]]]><![CDATA[>") + "]]></AccountToken>");
                // A token or ADFS login is never treated as a manual or different-user sign-in.
                // The flag is cleared after IsSigninRequest has already been written, so
                // IsSigninRequest still carries the original value.
                if (!string.IsNullOrEmpty(_token) || ADFS)
                    _isManualLogin = false;

                // "1" only for a manual login with no token and ADFS false.
                sbSubElemet.Append(@"<DiffUser><![CDATA["+(_isManualLogin?"1":"0")+"]]></DiffUser>");
                sbSubElemet.Append(@"</Settings></Root>");
                xSubElement.InnerXml = sbSubElemet.ToString();

                // If the header has no Action node, the document is returned without the ClientXml
                // element.
                if (xlemParent != null)
                    xlemParent.AppendChild(xSubElement);
            }
            catch (Exception ex)
            {
                // The exception is only logged. The method returns xdocMain as built so far, which
                // is null if the header itself failed.
                CoreStaticMembers.ologger.LogToFile("ListMachines --- sCreateListMachinesActionXML Exception ::: " + ex.Message, JalteTra.LogActionStatus.Debug,
                    JalteTra.LogActionType.Warning);
            }

            return xdocMain;
        }

        public override bool bComparePolicy(XmlNode xNodeData)
        {
            return true;
        }
    }
}
