using System.ServiceModel;

namespace KactusDiscovery {
    /// <summary>
    /// Crea en tiempo de ejecucion, sin archivo de configuracion, el canal net.tcp hacia el app server valueA:valueB
    /// </summary>
    public class ServiceWrapper<T> {
        private ChannelFactory<T> factory;

        public ServiceWrapper(string valueA, string valueB) {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name));
        }

        public T Channel {
            get { return factory.CreateChannel(); }
        }
    }
}
