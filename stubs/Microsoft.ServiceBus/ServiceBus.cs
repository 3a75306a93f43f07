// Stand-in for Microsoft.ServiceBus, the cloud relay, which cannot be had here: the relay binding
// is plain net.tcp without security, and a relay address is a net.tcp address on this machine, so
// that the relayed service can be called from here.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace Microsoft.ServiceBus
{
    public class NetTcpRelayBinding : NetTcpBinding
    {
        public NetTcpRelayBinding() : base(SecurityMode.None)
        {
        }
    }

    public static class ServiceBusEnvironment
    {
        /// <summary>
        /// The port of the loopback relay.
        /// </summary>
        public const int RelayPort = 9351;

        public static Uri CreateServiceUri(string scheme, string serviceNamespace, string servicePath)
        {
            return new Uri(string.Format("net.tcp://localhost:{0}/{1}/{2}", RelayPort, serviceNamespace, servicePath));
        }
    }

    public class TokenProvider
    {
        public static TokenProvider CreateSharedSecretTokenProvider(string issuerName, string issuerSecret)
        {
            return new TokenProvider();
        }
    }

    /// <summary>
    /// Carries the relay credentials; the loopback relay asks for none.
    /// </summary>
    public class TransportClientEndpointBehavior : IEndpointBehavior
    {
        public TokenProvider TokenProvider { get; set; }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
