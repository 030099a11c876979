/*
 * Exposes two hub configuration operations: changing the relay listening port, and reporting the
 * connected sites together with the current port. Both go through the relay endpoint manager of
 * the channel provider, which defaults to the SiteManager singleton. Both turn exceptions into a
 * logged result carrying the exception message instead of throwing.
 */
using System;
using System.Threading.Tasks;
using TELTATRA.BusinessCore.Helpers;
using TELTATRA.BusinessCore.Interfaces;
using TELTATRA.BusinessCore.MessageData;
using TELTATRA.BusinessCore.MessageData.Requests;
using TELTATRA.Notifier.Mobile.Runtime.Hub.Interfaces;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.ServiceContracts;

namespace TELTATRA.Notifier.Mobile.Runtime.Hub.Services
{
    public class HubConfigurationService : IHubConfigurationService
    {
        /// <summary>
        /// Settable, so a different provider or logger can be supplied; otherwise the process-wide
        /// SiteManager instance and a new RuntimeLogger are used.
        /// </summary>
        public IChannelProvider ChannelProvider { get; set; } = SiteManager.Singleton;
        public ILogger Logger { get; set; } = new RuntimeLogger();

        public async Task<GenericResult> UpdatePort(RequestParameter<int> port)
        {
            try
            {
                // The manager's result is returned as is; only exceptions are converted into an
                // error result.
                return await ChannelProvider.RelayEndpointManager.UpdatePort(port.Parameter);
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                return new GenericResult{Error = exception.Message};
            }
        }

        /// <summary>
        /// Runs synchronously and wraps its result in an already completed task. Both reads share
        /// one try, so a failure in either yields only an error result and no partial state.
        /// </summary>
        public Task<GenericResult<HubState>> GetConnectedSites()
        {
            try
            {
                var connectedSites = ChannelProvider.RelayEndpointManager.GetConnectedHubs();
                var portNumber = ChannelProvider.RelayEndpointManager.GetPort();

                return Task.FromResult(new GenericResult<HubState>
                {
                    Succeeded = true,
                    Result = new HubState
                    {
                        ConnectedSites = connectedSites,
                        PortNumber = portNumber,
                    },
                });
            }
            catch (Exception exception)
            {
                Logger.LogException(exception);
                return Task.FromResult(new GenericResult<HubState>{Error = exception.Message});
            }
        }
    }
}
