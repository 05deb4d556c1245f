using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens the channel of contract T to the application server at
    /// net.tcp://{host}:{port}/{contract name}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string host, string port)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
