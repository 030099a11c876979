// Stand-in for the cloud relay of Microsoft.ServiceBus, whose package is not served here. A relay
// endpoint listens on this machine over net.tcp, at the port of the "RelayPort" setting, under
// /{namespace}/{path}; the shared key of an endpoint must equal the "RelaySharedKey:{namespace}"
// setting, else opening the host fails with AuthorizationFailedException.
using System;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Microsoft.ServiceBus.Messaging;

namespace Microsoft.ServiceBus
{
    /// <summary>
    /// The relay's settings, read from the program's configuration file each time.
    /// </summary>
    internal static class Settings
    {
        public static string Read(string key) => ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap { ExeConfigFilename = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile },
                ConfigurationUserLevel.None)
            .AppSettings.Settings[key]?.Value;
    }

    public class NetTcpRelayBinding : NetTcpBinding
    {
        public NetTcpRelayBinding() : base(SecurityMode.None)
        {
        }
    }

    public static class ServiceBusEnvironment
    {
        public static Uri CreateServiceUri(string scheme, string serviceNamespace, string servicePath)
        {
            var port = Settings.Read("RelayPort") ?? "9351";
            return new Uri($"net.tcp://localhost:{port}/{serviceNamespace}/{servicePath}");
        }
    }

    public class TokenProvider
    {
        public string KeyName { get; private set; }
        public string SharedAccessKey { get; private set; }

        public static TokenProvider CreateSharedAccessSignatureTokenProvider(string keyName, string sharedAccessKey)
        {
            return new TokenProvider { KeyName = keyName, SharedAccessKey = sharedAccessKey };
        }
    }

    /// <summary>
    /// Authorizes an endpoint with its token provider when its host opens.
    /// </summary>
    public class TransportClientEndpointBehavior : IEndpointBehavior
    {
        public TokenProvider TokenProvider { get; set; }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            var serviceNamespace = endpoint.Address.Uri.Segments[1].TrimEnd('/');
            var expectedKey = Settings.Read("RelaySharedKey:" + serviceNamespace);
            var key = TokenProvider?.SharedAccessKey;

            if (string.IsNullOrEmpty(key) || key != expectedKey)
            {
                var exception = new AuthorizationFailedException(
                    $"The shared access key of '{TokenProvider?.KeyName}' is not valid for namespace '{serviceNamespace}'.");
                endpoint.Behaviors.Find<ConnectionStatusBehavior>()?.OnOffline(this, exception);
                throw exception;
            }
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }

    /// <summary>
    /// Reports the state of the relay listener: Connecting while it opens, Online once it listens,
    /// Offline when it closes or fails.
    /// </summary>
    public class ConnectionStatusBehavior : IEndpointBehavior
    {
        public event EventHandler Connecting;
        public event EventHandler Online;
        public event EventHandler Offline;

        public Exception LastError { get; private set; }

        internal void OnOffline(object sender, Exception error)
        {
            LastError = error ?? LastError;
            Offline?.Invoke(this, EventArgs.Empty);
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            var listener = endpointDispatcher.ChannelDispatcher;
            listener.Opening += (sender, args) => Connecting?.Invoke(this, EventArgs.Empty);
            listener.Opened += (sender, args) => Online?.Invoke(this, EventArgs.Empty);
            listener.Closed += (sender, args) => OnOffline(sender, null);
            listener.Faulted += (sender, args) =>
                OnOffline(sender, new CommunicationException($"The relay listener at {endpoint.Address.Uri} failed."));
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}

namespace Microsoft.ServiceBus.Messaging
{
    public class AuthorizationFailedException : Exception
    {
        public AuthorizationFailedException(string message) : base(message)
        {
        }
    }
}
