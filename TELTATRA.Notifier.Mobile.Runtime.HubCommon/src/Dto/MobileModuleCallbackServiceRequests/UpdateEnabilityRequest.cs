/*
 * Request for UpdateEnability that turns one user on or off.
 */
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class UpdateEnabilityRequest
    {
        public UpdateEnabilityRequest()
        {
        }

        /// <summary>
        /// Sets both members, so no separate property assignments are needed.
        /// </summary>
        public UpdateEnabilityRequest(string userId, bool isEnable)
        {
            UserId = userId;
            IsEnable = isEnable;
        }

        [DataMember(Order = 1)]
        public string UserId { get; set; }

        [DataMember(Order = 2)]
        public bool IsEnable { get; set; }
    }
}
