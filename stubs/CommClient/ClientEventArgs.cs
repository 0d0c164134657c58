// Stand-in for PritaFen.CommClient.ClientEventArgs: which client the server asks about, and the answer.
namespace PritaFen.CommClient
{
    public class ClientEventArgs
    {
        public enum ClientType
        {
            CLI
        }

        public ClientType Client;

        public bool Success { get; set; }
    }
}
