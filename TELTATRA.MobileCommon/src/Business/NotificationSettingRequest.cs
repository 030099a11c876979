/*
 * Request to set a silent period for one user and device on one runtime.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.MobileCommon.Business
{
    [DataContract]
    public class NotificationSettingRequest
    {
        /// <summary>
        /// Fills every member except GatewayName, which stays null until it is assigned.
        /// DataContractSerializer does not call constructors, so deserialization does not need a
        /// parameterless one.
        /// </summary>
        public NotificationSettingRequest(Guid runtimeId, string userId, string deviceId, DateTime silentPeriod)
        {
            RuntimeId = runtimeId;
            UserId = userId;
            DeviceId = deviceId;
            SilentPeriod = silentPeriod;
        }

        [DataMember]
        public Guid RuntimeId { get; set; }
        [DataMember]
        public string GatewayName { get; set; }
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public string DeviceId { get; set; }
        [DataMember]
        public DateTime SilentPeriod { get; set; }
    }
}
