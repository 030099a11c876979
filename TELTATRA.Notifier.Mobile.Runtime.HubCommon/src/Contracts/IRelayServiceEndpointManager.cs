using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TELTATRA.BusinessCore.MessageData;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Contracts
{
    /// <summary>
    /// Keeps the cloud relay of each runtime and the port that runtimes reach the hub on.
    /// </summary>
    public interface IRelayServiceEndpointManager
    {
        GenericResult<RelayStateType> StartRelayServiceEndpoint(RelayServiceEndpoint endpoint);
        void StopRelayEndpoint(Guid runtimeId);
        RelayStateType GetRelayState(Guid runtimeId);
        List<string> GetConnectedHubs();
        int GetPort();
        Task<GenericResult> UpdatePort(int port);
    }
}
