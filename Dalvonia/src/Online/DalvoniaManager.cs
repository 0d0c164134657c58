using System;
using System.Net;
using System.Text;
using System.Xml;
using DalvoniaSharedLib;

namespace Dalvonia
{
    /// <summary>
    /// Runs the actions a handler prepares: each action document is POSTed to the service URL
    /// named by the settings document, and the reply is raised on the caller's thread.
    /// </summary>
    public partial class DalvoniaManager
    {
        public event SharedEvents.ErrorDelegate ErrorOccurred;
        public event SharedEvents.MetaFunctionsCompleteDelegate MetaFunctionCompleteEvent;

        private string _sServiceURL;

        /// <summary>
        /// The next call takes its service URL from its settings document again.
        /// </summary>
        public void ForceSettings()
        {
            _sServiceURL = null;
        }

        /// <summary>
        /// xDocs[0] is the settings document, the rest are actions sent in order.
        /// </summary>
        public void vPrepareActions(XmlDocument[] xDocs, bool bSendNow)
        {
            if (string.IsNullOrEmpty(_sServiceURL))
                _sServiceURL = xDocs[0].SelectSingleNode("OnlineApi/Settings/ServiceURL").InnerText;
            for (int i = 1; i < xDocs.Length; i++)
            {
                string sName = ((XmlElement)xDocs[i].SelectSingleNode("OnlineApi/Action")).GetAttribute("Name");
                if (sName == "CheckDeDuplication")
                {
                    vCheckDeDuplication(xDocs[i]);
                    continue;
                }
                if (sName == "MarkDeleted")
                {
                    vMarkDeleted(xDocs[i]);
                    continue;
                }
                if (bRunFilesAction(xDocs[0], xDocs[i]))
                    continue;
                string sResponse = sPost(xDocs[i]);
                if (sResponse != null)
                    MetaFunctionCompleteEvent?.Invoke(sResponse);
            }
        }

        /// <summary>
        /// POSTs one action document; a failed call raises ErrorOccurred and returns null.
        /// </summary>
        private string sPost(XmlDocument xDoc)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                    return client.UploadString(_sServiceURL, xDoc.OuterXml);
                }
            }
            catch (Exception ex)
            {
                ErrorOccurred?.Invoke(DalvoniaErrorCodes.ERR_ONLINE_CONNECTION, ex.Message);
                return null;
            }
        }
    }
}
