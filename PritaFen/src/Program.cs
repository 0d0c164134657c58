using System.ServiceProcess;

namespace PritaFen
{
    static class Program
    {
        static void Main()
        {
            ServiceBase.Run(new PritaFen());
        }
    }
}
