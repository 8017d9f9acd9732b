using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Abre el canal del contrato T hacia el servidor de aplicaciones, en su puerto
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            ChannelFactory<T> fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name));
            Channel = fabrica.CreateChannel();
        }
    }
}
