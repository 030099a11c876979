/*
 * WCF service contract for hub configuration. UpdatePort takes the new port wrapped in a
 * RequestParameter and reports only success or failure; GetConnectedSites returns a HubState.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using TELTATRA.BusinessCore.MessageData;
using TELTATRA.BusinessCore.MessageData.Requests;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.ServiceContracts
{
    [ServiceContract]
    public interface IHubConfigurationService
    {
        [OperationContract] Task<GenericResult> UpdatePort(RequestParameter<int> port);

        [OperationContract] Task<GenericResult<HubState>> GetConnectedSites();
    }
}
