namespace KactusDiscovery
{
    using System.ServiceModel;

    // Abre el canal WCF de tipo T hacia el servidor de aplicaciones: net.tcp://servidor:puerto/NOMBRE,
    // NOMBRE es el nombre de T sin la I inicial.
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string puerto)
        {
            EndpointAddress direccion = new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/" + typeof(T).Name.Substring(1));
            // No connection is made until the first call on the channel.
            this.Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), direccion).CreateChannel();
        }
    }
}
