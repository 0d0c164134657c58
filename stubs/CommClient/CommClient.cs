// Stand-in for PritaFen.CommClient.CommClient, the service's REST client of a server that commands
// machines, which is not rebuilt here. Its one request, "make sure the CLI client runs", comes from
// a local trigger instead: while the client runs it looks once a second for the file
// CommClient.trigger beside the programs; when the file appears it deletes it, raises
// CheckRunClientEvent for the CLI client and logs the answer.
using System;
using System.IO;
using System.Threading;
using JalteTra;

namespace PritaFen.CommClient
{
    public class CommClient
    {
        public delegate void CheckRunClient(ClientEventArgs e);

        public event CheckRunClient CheckRunClientEvent;

        public static string TriggerFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CommClient.trigger");

        private Logger _logger;
        private Timer _poll;

        public void SetLogger(Logger logger)
        {
            _logger = logger;
        }

        public bool RunService()
        {
            _poll = new Timer(Poll, null, 1000, 1000);
            return true;
        }

        private void Poll(object state)
        {
            if (!File.Exists(TriggerFile))
                return;
            _poll.Change(Timeout.Infinite, Timeout.Infinite);
            try
            {
                File.Delete(TriggerFile);
                ClientEventArgs e = new ClientEventArgs { Client = ClientEventArgs.ClientType.CLI };
                CheckRunClientEvent?.Invoke(e);
                if (_logger != null)
                    _logger.LogToFile("CommClient stand-in: CLI client running: " + e.Success);
            }
            catch (Exception ex)
            {
                if (_logger != null)
                    _logger.LogException("CommClient stand-in: check failed", ex);
            }
            _poll.Change(1000, 1000);
        }
    }
}
