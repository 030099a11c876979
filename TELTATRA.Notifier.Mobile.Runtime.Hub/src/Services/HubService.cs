/*
 * Implements the hub operations a runtime calls: initializing the hub, proxying HTTP requests, and
 * starting, checking and stopping relay endpoints for a runtime. Starting a relay first opens a
 * gRPC channel back to the runtime and proves it with a test call. It then asks the relay endpoint
 * manager to host the relay, and only when both steps succeed does it register the channel under
 * the runtime id. Stopping undoes both steps. Dependencies default to the SiteManager singleton
 * and can be replaced through the properties.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Grpc.Core.Interceptors;
using ProtoBuf.Grpc.Client;
using TELTATRA.BusinessCore.Helpers;
using TELTATRA.BusinessCore.Interfaces;
using TELTATRA.BusinessCore.MessageData;
using TELTATRA.BusinessCore.MessageData.Requests;
using TELTATRA.ContractsCore.Interceptors;
using TELTATRA.Notifier.Mobile.Runtime.Hub.Interfaces;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Contracts;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.ServiceContracts;

namespace TELTATRA.Notifier.Mobile.Runtime.Hub.Services
{
    public class HubService : IHubService
    {
        public IHttpCall HttpCall { get; set; } = SiteManager.Singleton;
        /// <summary>
        /// Captured from the singleton when this instance is constructed; later changes to the
        /// singleton's manager do not affect this instance.
        /// </summary>
        public IRelayServiceEndpointManager RelayEndpointManager { get; set; } = SiteManager.Singleton.RelayEndpointManager;
        public IChannelProvider ChannelProvider { get; set; } = SiteManager.Singleton;
        public ILogger Logger { get; set; } = new RuntimeLogger();

        public Task<GenericResult> InitializeHub(InitializeHubRequest initializeHubRequest)
        {
            try
            {
                // The runtime id and gateway from the request go straight to the singleton; any
                // exception becomes a failed result carrying its message.
                SiteManager.Singleton.InitializeHub(initializeHubRequest.RuntimeId, initializeHubRequest.Gateway);
                return Task.FromResult(new GenericResult(true));
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                return Task.FromResult(new GenericResult(exception.Message));
            }
        }

        public async Task<HttpResponse> MakeHttpRequest(HttpRequest request)
        {
            // Unlike the other operations there is no try here, so exceptions from the HTTP call
            // propagate to the caller.
            return await HttpCall.Request(request).ConfigureAwait(false);
        }

        public async Task<GenericResult<RelayStateType>> StartRelayServiceEndpoint(RelayServiceEndpoint relayServiceEndpoint)
        {
            // A null endpoint yields a null task result rather than a failed GenericResult, so
            // callers must check for null.
            if (relayServiceEndpoint == null)
            {
                return null;
            }

            var channelResult = ChannelProvider.CreateChannel(relayServiceEndpoint.MachineName, relayServiceEndpoint.Port, relayServiceEndpoint.Pem);
            if (!channelResult.Succeeded)
            {
                // Channel creation failed, so nothing has been opened yet; the failure is copied
                // into a result whose state is Failed.
                return new GenericResult<RelayStateType>(channelResult)
                {
                    Result = RelayStateType.Failed,
                };
            }

            var testEndpointResult = await TestEndpoint(channelResult.Result).ConfigureAwait(false);
            if (!testEndpointResult.Succeeded)
            {
                // The channel proved unusable and will never be registered, so it is shut down
                // here before returning.
                await channelResult.Result.ShutdownAsync().ConfigureAwait(false);
                return new GenericResult<RelayStateType>(testEndpointResult)
                {
                    Result = RelayStateType.Failed,
                };
            }

            var response = RelayEndpointManager.StartRelayServiceEndpoint(relayServiceEndpoint);
            if (!response.Succeeded)
            {
                // Relay hosting failed, so the tested channel is shut down and the manager's own
                // result, including its state, is returned unchanged.
                await channelResult.Result.ShutdownAsync().ConfigureAwait(false);
                return response;
            }

            // Registration comes last, so a channel is stored only for a runtime whose test call
            // and relay start both succeeded.
            ChannelProvider.AddOrUpdateChannel(
                relayServiceEndpoint.RuntimeId, new ChannelInfo(relayServiceEndpoint.MachineName,
                relayServiceEndpoint.Port,
                relayServiceEndpoint.Pem,
                channelResult.Result));

            return response;
        }

        public Task<GenericResult<RelayStateType>> ReinforceDuplexConnection(RequestParameter<Guid> runtimeId)
        {
            // Only reports the manager's current relay state for the runtime; nothing is reopened
            // here.
            return Task.FromResult(new GenericResult<RelayStateType>(RelayEndpointManager.GetRelayState(runtimeId.Parameter)));
        }

        public Task StopRelayServiceEndpoint(RequestParameter<Guid> runtimeId)
        {
            // The relay is stopped before its channel is removed. Both calls are synchronous,
            // which is why an already completed task is returned.
            RelayEndpointManager.StopRelayEndpoint(runtimeId.Parameter);
            ChannelProvider.RemoveChannel(runtimeId.Parameter);
            return Task.CompletedTask;
        }

        private async Task<GenericResult> TestEndpoint(Grpc.Core.Channel channel)
        {
            try
            {
                // The test call goes through a TargetModuleInterceptor tagged with module type
                // Mobile. Any exception, including a connection failure, becomes a failed result
                // with a prefixed message instead of propagating.
                return await channel.Intercept(new TargetModuleInterceptor(
                    new ModuleInformation
                    {
                        Type = "Mobile",
                    },
                    new RuntimeLogger())).CreateGrpcService<INotificationSettingCallbackService>().TestConnection()
                    .ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                var errorMessage = $"Failed to perform Test Connection on Mobile Runtime: {exception.Message}";
                Logger.LogException(exception, message: errorMessage);
                return new GenericResult(errorMessage);
            }
        }
    }
}
