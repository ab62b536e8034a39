using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Builds a client channel of contract T to the named service on the server given as host
    /// and port, over net.tcp, which gives the session that the contract requires.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string service)
        {
            var address = new EndpointAddress("net.tcp://" + server + "/" + service);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
