using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using TELTATRA.BusinessCore.Helpers;

namespace TELTATRA.Notifier.Mobile.Runtime.Hub.WcfServiceExtensions;

/// <summary>
/// Logs the faults of a WCF service's calls through Logger.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ServiceErrorHandlerBehaviourAttribute : Attribute, IServiceBehavior, IErrorHandler
{
    public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
    {
        // The handler is added to every ChannelDispatcher. Dispatchers of other types are skipped.
        foreach (ChannelDispatcherBase channelDispatcher in serviceHostBase.ChannelDispatchers)
            (channelDispatcher as ChannelDispatcher)?.ErrorHandlers.Add(this);
    }

    public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase,
        Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
    {
    }

    public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
    {
    }

    public bool HandleError(Exception error)
    {
        Logger.LogException(error, message: $"A routed call failed: {error.Message}");
        // Returning false tells WCF the error was not handled, so its default session handling
        // still applies.
        return false;
    }

    /// <summary>
    /// With an empty body, the fault WCF built reaches the client unchanged.
    /// </summary>
    public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
    {
    }
}
