using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        // valueA is the address of the application server (host or host:port), valueB the name of the service there.
        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.Transport);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + "/" + valueB);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
