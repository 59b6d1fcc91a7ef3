using System.ServiceModel;

namespace KactusDiscovery {
    /// <summary>
    /// Crea en tiempo de ejecucion, sin archivo de configuracion, el canal net.tcp hacia el app server host:port
    /// </summary>
    public class ServiceWrapper<T> {
        private ChannelFactory<T> factory;

        public ServiceWrapper(string host, string port) {
            factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
        }

        public T Channel {
            // Each read creates a new channel.
            get { return factory.CreateChannel(); }
        }
    }
}
