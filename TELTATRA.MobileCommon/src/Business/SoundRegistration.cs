/*
 * Registers a sound file for one PushTopic for one user and device on one runtime.
 */
using System;
using System.Runtime.Serialization;
using TELTATRA.MobileCommon.Enumerations;

namespace TELTATRA.MobileCommon.Business
{
    [DataContract]
    public class SoundRegistration
    {
        [DataMember]
        public Guid RuntimeId { get; set; }

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public string SoundFile { get; set; }

        [DataMember]
        public PushTopic Topic { get; set; }

        [DataMember]
        public string DeviceId { get; set; }
    }
}
