/*
 * Sets a silent period for one user's device on a runtime, so notifications can be held until the
 * given time.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class NotificationSettingRequest
    {
        public NotificationSettingRequest()
        {
            
        }

        /// <summary>
        /// GatewayName is not a constructor parameter, so it stays null unless set after
        /// construction.
        /// </summary>
        public NotificationSettingRequest(Guid runtimeId, string userId, string deviceId, DateTime silentPeriod)
        {
            RuntimeId = runtimeId;
            UserId = userId;
            DeviceId = deviceId;
            SilentPeriod = silentPeriod;
        }

        [DataMember(Order = 1)]
        public Guid RuntimeId { get; set; }

        [DataMember(Order = 2)]
        public string GatewayName { get; set; }

        [DataMember(Order = 3)]
        public string UserId { get; set; }

        [DataMember(Order = 4)]
        public string DeviceId { get; set; }

        /// <summary>
        /// SilentPeriod is a DateTime point in time, not a duration.
        /// </summary>
        [DataMember(Order = 5)]
        public DateTime SilentPeriod { get; set; }
    }
}
