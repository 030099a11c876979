/*
 * Request for RegisterSound: it assigns a sound file to one user and device, for one push topic on
 * a given runtime.
 */
using System;
using System.Runtime.Serialization;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class SoundRegistration
    {
        [DataMember(Order = 1)]
        public Guid RuntimeId { get; set; }
        [DataMember(Order = 2)]
        public string UserId { get; set; }
        [DataMember(Order = 3)]
        public string SoundFile { get; set; }
        /// <summary>
        /// An unset Topic stays at PushTopic.Unknown, the enum's zero value.
        /// </summary>
        [DataMember(Order = 4)]
        public PushTopic Topic { get; set; }
        [DataMember(Order = 5)]
        public string DeviceId { get; set; }
    }
}
