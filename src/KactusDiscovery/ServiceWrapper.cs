// ServiceWrapper<T>: abre el canal WCF de cliente del contrato T hacia el servicio valueB
// publicado bajo la direccion base valueA del servidor de aplicaciones de Kactus.
using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string valueA, string valueB)
        {
            EndpointAddress direccion = new EndpointAddress(valueA.TrimEnd('/') + "/" + valueB);
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), direccion).CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
