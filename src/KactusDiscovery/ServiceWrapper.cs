// ServiceWrapper<T>: abre el canal WCF de cliente del contrato T hacia el servicio
// publicado bajo la direccion base del servidor de aplicaciones de Kactus.
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string direccion, string servicio)
        {
            EndpointAddress extremo = new EndpointAddress(direccion.TrimEnd('/') + "/" + servicio);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), extremo).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
