/*
 * Handles relay endpoint start, reconnection and stop calls in a per-session WCF service that
 * allows concurrent calls. Starting or reinforcing stores the caller's current OperationContext in
 * the shared ContextMap under the runtime id, replacing any earlier entry, so the caller's channel
 * can later be found by that id. Stopping removes the entry, then closes and aborts its channel.
 * The default dependencies come from SiteManager.Singleton.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;

using TELTATRA.BusinessCore.Interfaces;
using TELTATRA.BusinessCore.Helpers;
using TELTATRA.Notifier.Mobile.Runtime.Hub.Interfaces;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Contracts;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.ServiceExtensions;

namespace TELTATRA.Notifier.Mobile.Runtime.Hub.Services
{
    [ServiceBehaviorAttribute(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Multiple)]
    [ServiceErrorHandlerBehaviourAttribute]
    public class HubRelayService : IHubRelayService
    {
        public IRelayServiceEndpointManager RelayEndpointManager { get; set; } = SiteManager.Singleton.RelayEndpointManager;
        public IContextProvider ContextProvider { get; set; } = SiteManager.Singleton;
        public ILogger Logger { get; set; } = new RuntimeLogger();

        public Task<Response<RelayStateType>> StartRelayServiceEndpoint(RelayServiceEndpoint endpoint)
        {
            // A null endpoint yields a completed task whose result is null, not a failed Response.
            if (endpoint == null) return Task.FromResult<Response<RelayStateType>>(null);

            var response = RelayEndpointManager.StartRelayServiceEndpoint(endpoint);

            // A failed start leaves any existing context entry for this runtime untouched.
            if (!response.IsSucceeded) return Task.FromResult(response);

            OperationContext context = OperationContext.Current;
            ContextProvider.ContextMap.AddOrUpdate(endpoint.RuntimeId, context, (key, oldContext) => context);

            return Task.FromResult(response);
        }

        public Task<Response<RelayStateType>> ReinforceDuplexConnection(Guid runtimeId)
        {
            OperationContext context = OperationContext.Current;
            // Overwrites any stored context, so the channel of the latest call is the one kept for
            // this runtime id; this happens without checking relay state first.
            ContextProvider.ContextMap.AddOrUpdate(runtimeId, context, (key, oldContext) => context);

            var state = RelayEndpointManager.GetRelayState(runtimeId);

            return Task.FromResult(new Response<RelayStateType>(true, null) { Content = state });
        }

        public void StopRelayServiceEndpoint(Guid runtimeId)
        {
            RelayEndpointManager.StopRelayEndpoint(runtimeId);

            if (!ContextProvider.ContextMap.TryRemove(runtimeId, out OperationContext context)) return;

            try
            {
                // Abort runs after Close even when Close succeeds; its exceptions are swallowed,
                // while an exception from Close still propagates.
                context.Channel.Close();
            }
            finally
            {
                try
                {
                    context.Channel.Abort();
                }
                catch
                {
                    // suppress
                }
            }
        }
    }
}
