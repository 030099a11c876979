/*
 * Asks for the latest alarm in one alarm lifetime for a user.
 */
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    #region Types

    [DataContract]
    public class GetLatestAlarmRequest
    {
        public GetLatestAlarmRequest()
        {

        }

        /// <summary>
        /// The lifetime id comes first and the user second, the same order as the serialized
        /// members.
        /// </summary>
        public GetLatestAlarmRequest(string alarmLifetimeId, string userId )
        {
            AlarmLifetimeId = alarmLifetimeId;
            UserId = userId;
        }

        [DataMember(Order = 1)]
        public string AlarmLifetimeId { get; set; }

        [DataMember(Order = 2)]
        public string UserId { get; set; }
    }
    #endregion
}
