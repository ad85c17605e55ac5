using System.ServiceModel;

namespace KactusDiscovery
{
    // Abre el canal WCF hacia el servicio T del servidor de aplicaciones Kactus en host:port.
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string pHost, string pPort)
        {
            ChannelFactory<T> mFactory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + pHost + ":" + pPort + "/" + typeof(T).Name));
            Channel = mFactory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
