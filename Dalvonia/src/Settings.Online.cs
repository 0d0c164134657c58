using System;
using System.Xml;
using DalvoniaSharedLib;

namespace Dalvonia
{
    public sealed partial class Settings
    {
        /// <summary>
        /// Asks the server for the account's settings: the reply's &lt;Settings&gt; is applied with
        /// LoadConfigXML and its account fields fill _OnlineSettings. Returns the server's code.
        /// </summary>
        public DalvoniaErrorCodes LoadOnlineSettings(string sEmail, string sPassword, string sMachineGUID, string s4, string s5, string s6, string s7)
        {
            XmlNode xMessage;
            DalvoniaErrorCodes code = MetaFunctionHandler.Call(null, out xMessage, "Action", "GetSettings", "AccountEmail", sEmail, "AccountPassWord", sPassword, "GUID", sMachineGUID);
            if (code != DalvoniaErrorCodes.Success)
                return code;
            XmlNode xSettings = xMessage.SelectSingleNode("Settings");
            LoadConfigXML(xSettings.OuterXml, true);
            _OnlineSettings.IsAdmin = xSettings.SelectSingleNode("IsAdmin").InnerText == "1";
            _OnlineSettings.IsTrial = xSettings.SelectSingleNode("IsTrial").InnerText == "1";
            _OnlineSettings.IsMSSQLEnabled = xSettings.SelectSingleNode("MSSQL").InnerText == "1";
            _OnlineSettings.UserID = Convert.ToInt64(xSettings.SelectSingleNode("UserID").InnerText);
            _OnlineSettings.TotalSpaceAccount = Convert.ToInt64(xSettings.SelectSingleNode("TotalSpaceAccount").InnerText);
            _OnlineSettings.UsedSpaceAccount = Convert.ToInt64(xSettings.SelectSingleNode("UsedSpaceAccount").InnerText);
            return code;
        }
    }
}
