// Stand-in for the application server, which is not to be had here. It serves the contract
// IKNmPreadWCF at net.tcp://host:port/KNmPreadWCF, one service instance per session, until it is
// stopped. Usage: KNmPreadWCF.exe [host] [port]   (defaults 127.0.0.1 and 8001)
using System;
using System.ServiceModel;
using System.Threading;
using KNmPreadBD.ServiceReference;

namespace KNmPreadWCF
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string host = args.Length > 0 ? args[0] : "127.0.0.1";
            string port = args.Length > 1 ? args[1] : "8001";
            string address = "net.tcp://" + host + ":" + port + "/KNmPreadWCF";
            ServiceHost serviceHost = new ServiceHost(typeof(Service));
            serviceHost.AddServiceEndpoint(typeof(IKNmPreadWCF), new NetTcpBinding(SecurityMode.None), address);
            serviceHost.Open();
            Console.WriteLine(address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
