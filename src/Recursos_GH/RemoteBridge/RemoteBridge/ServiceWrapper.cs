using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        // address is the application server's host or host:port.
        public ServiceWrapper(string address, string serviceName)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.Transport);
            EndpointAddress endpoint = new EndpointAddress("net.tcp://" + address + "/" + serviceName);
            Channel = new ChannelFactory<T>(binding, endpoint).CreateChannel();
        }
    }
}
