// Stand-in for KactusDiscovery.ServiceWrapper<T>, an outside library that no registry serves:
// a working replacement that opens a WCF channel to the service at net.tcp://host:port/<T's name
// without its leading I>.
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string host, string port)
        {
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name.Substring(1));
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
