/*
 * WCF contract for the hub's own operations. It initializes the hub, forwards an HTTP request and
 * returns its HttpResponse, and starts, reinforces or stops a relay endpoint. Start and reinforce
 * wrap a RelayStateType in a GenericResult. Stop returns a bare Task, so the caller gets no state
 * back.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using TELTATRA.BusinessCore.MessageData;
using TELTATRA.BusinessCore.MessageData.Requests;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.ServiceContracts
{
    [ServiceContract]
    public interface IHubService
    {
        [OperationContract] Task<GenericResult> InitializeHub(InitializeHubRequest initializeHubRequest);

        [OperationContract] Task<HttpResponse> MakeHttpRequest(HttpRequest request);

        [OperationContract] Task<GenericResult<RelayStateType>> StartRelayServiceEndpoint(RelayServiceEndpoint endpoint);

        /// <summary>
        /// Addresses the connection only by runtime id, given as a Guid.
        /// </summary>
        [OperationContract] Task<GenericResult<RelayStateType>> ReinforceDuplexConnection(RequestParameter<Guid> runtimeId);

        [OperationContract] Task StopRelayServiceEndpoint(RequestParameter<Guid> runtimeId);
    }
}
