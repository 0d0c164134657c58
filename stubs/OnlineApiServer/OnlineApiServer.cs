// Stand-in for the online backup service: answers the <OnlineApi> actions the project's online
// manager POSTs, computing every answer from the accounts, machines and files in a data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace OnlineApiServer
{
    public partial class OnlineApiServer
    {
        // DalvoniaSharedLib.DalvoniaErrorCodes numbers (the protocol).
        private const int Success = 0, InvalidCredentials = 1, ClientException = 4;

        private static readonly Dictionary<string, int> StateCodes = new Dictionary<string, int>
        {
            { "not-confirmed", 13 }, { "trial-expired", 16 }, { "overdue", 17 }, { "quota-exceeded", 18 },
            { "suspended", 19 }, { "archived", 20 }, { "deleted", 22 }
        };

        private readonly string _dataFolder;
        private readonly string _prefix;
        private HttpListener _listener;

        public OnlineApiServer(string dataFolder, string prefix)
        {
            if (new Uri(prefix).Host != "127.0.0.1")
                throw new ArgumentException("The stand-in server binds to 127.0.0.1 only", "prefix");
            _dataFolder = dataFolder;
            _prefix = prefix;
        }

        public static void Main(string[] args)
        {
            OnlineApiServer server = new OnlineApiServer(args[0], args.Length > 1 ? args[1] : "http://127.0.0.1:8642/");
            server.Start();
            Console.WriteLine("OnlineApiServer listening on " + server._prefix + " with data from " + Path.GetFullPath(args[0]));
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add(_prefix);
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string reply;
            if (context.Request.HttpMethod == "GET")
            {
                ServeDownload(context);
                return;
            }
            try
            {
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    reply = Answer(XDocument.Parse(reader.ReadToEnd()).Root.Element("Action"));
            }
            catch (Exception ex)
            {
                reply = Reply(ClientException, ex.Message);
            }
            byte[] body = Encoding.UTF8.GetBytes(reply);
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private string Answer(XElement action)
        {
            bool metaFunction = (string)action.Attribute("Name") == "MetaFunction";
            // The actions other than MetaFunction carry the call's account as children of the Action.
            XElement fields = metaFunction ? action.Element("ClientXml").Element("Root").Element("Settings") : action;
            Func<string, string> field = name => (string)fields.Element(name) ?? "";
            XElement[] accounts = XDocument.Load(Path.Combine(_dataFolder, "accounts.xml")).Root.Elements("Account").ToArray();
            string email = field(fields.Element("Username") != null ? "Username" : "AccountEmail");
            Func<XElement, bool> social = a => email != "" && (email == (string)a.Attribute("FacebookID") || email == (string)a.Attribute("GoogleID"));
            XElement account = accounts.FirstOrDefault(a => social(a) || string.Equals((string)a.Attribute("Email"), email, StringComparison.OrdinalIgnoreCase));
            string actionName = metaFunction ? field("Action") : (string)action.Attribute("Name");
            switch (actionName)
            {
                case "GetServerURL":
                    if (account == null)
                        return Reply(InvalidCredentials, "");
                    string server = (string)account.Attribute("Server");
                    return Reply(Success, new XElement("ServerURL", string.IsNullOrEmpty(server) ? _prefix : server));
                case "SocialLogin":
                    string userID = account == null ? null : (string)account.Attribute(field("Provider") + "ID");
                    return string.IsNullOrEmpty(userID) ? Reply(InvalidCredentials, "") : Reply(Success, new XElement("UserID", userID));
                case "ListMachines":
                case "GetSettings":
                case "ListFiles":
                case "ListFilesForDownload":
                case "ListVersionsForDownload":
                case "ListColdStorageJob":
                case "AbortColdStorageJob":
                case "AbortColdStorageFiles":
                case "UpdateBackupDate":
                case "ListDatabases":
                case "ListBackupTypes":
                case "ListDBForDownload":
                case "GetMachinePolicy":
                case "GetUserInfo":
                case "SendMachineStatistics":
                case "Purge":
                case "RemoveFiles":
                case "Rename":
                case "MarkDeleted":
                case "CheckDeDuplication":
                case "UploadFile":
                    string password = field(fields.Element("Password") != null ? "Password" : "AccountPassWord");
                    if (account == null || (password != (string)account.Attribute("Password") && !(social(account) && password == email)))
                        return Reply(InvalidCredentials, "");
                    string state = (string)account.Attribute("State") ?? "active";
                    if (state == "blocked")
                        return Reply(InvalidCredentials, new XElement("BlockedUser", "true"));
                    if (StateCodes.ContainsKey(state))
                        return Reply(StateCodes[state], state);
                    if (actionName == "CheckDeDuplication" || actionName == "UploadFile")
                        return BackupAction(account, action);
                    if (field("Action") == "UpdateBackupDate")
                        return UpdateBackupDate(account, field);
                    if (field("Action") == "ListDatabases" || field("Action") == "ListBackupTypes" || field("Action") == "ListDBForDownload")
                        return Sql(account, field);
                    if (AgentActions.Contains(actionName))
                        return AgentAction(account, actionName, action, fields);
                    if (field("Action").Contains("ColdStorage"))
                        return ColdStorageJob(account, field);
                    if (field("Action").EndsWith("ForDownload"))
                        return Downloads(account, field);
                    return field("Action") == "ListFiles" ? ListFiles(account, field) : field("Action") == "ListMachines" ? Machines(account) : AccountSettings(account, state);
            }
            return Reply(ClientException, "Unknown MetaFunction " + actionName);
        }

        private string Machines(XElement account)
        {
            return Reply(Success, new XElement("Plan", new XAttribute("DBBackup", (string)account.Attribute("DBBackup") ?? "0")),
                new XElement("Machines", account.Elements("Machine").Select(m => new XElement("Machine",
                    new[] { "GUID", "Name", "Flags", "Status", "SubType", "SQL" }.Select(n => new XAttribute(n, (string)m.Attribute(n) ?? "0"))))));
        }

        private string AccountSettings(XElement account, string state)
        {
            long used = UsedSpace(account);
            XElement settings = new XElement(account.Element("Settings") ?? new XElement("Settings"));
            settings.Add(new XElement("IsAdmin", (string)account.Attribute("IsAdmin") ?? "0"),
                new XElement("IsTrial", state == "trial" ? "1" : "0"),
                new XElement("MSSQL", (string)account.Attribute("DBBackup") ?? "0"),
                new XElement("UserID", (string)account.Attribute("UserID") ?? "0"),
                new XElement("TotalSpaceAccount", (string)account.Attribute("Quota") ?? "0"),
                new XElement("UsedSpaceAccount", used));
            return Reply(Success, settings);
        }

        /// <summary>
        /// Bytes under the account's machines/*/files.
        /// </summary>
        private long UsedSpace(XElement account)
        {
            return account.Elements("Machine").Select(m => Path.Combine(_dataFolder, "machines", (string)m.Attribute("GUID"), "files"))
                .Where(Directory.Exists).SelectMany(d => Directory.GetFiles(d, "*", SearchOption.AllDirectories)).Sum(f => new FileInfo(f).Length);
        }

        private static string Reply(int code, params object[] message)
        {
            return new XElement("OnlineApi", new XElement("Response", new XElement("ErrorCode", code), new XElement("Message", message))).ToString();
        }
    }
}
