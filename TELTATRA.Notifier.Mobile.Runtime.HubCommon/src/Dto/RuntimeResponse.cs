/*
 * Generic envelope that tags any response payload with the runtime id and gateway name it came
 * from.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto
{
    [DataContract]
    public class RuntimeResponse<TResponse> 
    {
        /// <summary>
        /// The three arguments fill the three members directly; the empty constructor leaves them
        /// at their defaults.
        /// </summary>
        public RuntimeResponse(Guid runtimeId, string gatewayName, TResponse response)
        {
            RuntimeId = runtimeId;
            GatewayName = gatewayName;
            Response = response;
        }

        public RuntimeResponse()
        {
        }

        [DataMember(Order = 1)]
        public Guid RuntimeId { get; set; }
        [DataMember(Order = 2)]
        public string GatewayName { get; set; }
        [DataMember(Order = 3)]
        public TResponse Response { get; set; }
    }
}
