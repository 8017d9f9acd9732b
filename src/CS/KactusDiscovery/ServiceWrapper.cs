using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Abre el canal del contrato T hacia el servidor de aplicaciones valueA, en el puerto valueB
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            ChannelFactory<T> fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
            Channel = fabrica.CreateChannel();
        }
    }
}
