/*
 * Data contract for a push participant: a sound name, an e-mail address wrapped in EmailAddress, a
 * PushLevel, and the runtime and gateway it belongs to. GetParticipants returns a list of these.
 */
using System;
using System.Runtime.Serialization;
using TELTATRA.MobileCommon.Business;
using TELTATRA.MobileCommon.Enumerations;

namespace TELTATRA.MobileCommon
{
    [DataContract]
    public class PushContact
    {
        [DataMember]
        public string Sound { get; set; }
        [DataMember]
        public EmailAddress EmailAddress { get; set; }
        [DataMember]
        public PushLevel PushLevel { get; set; }
        [DataMember]
        public Guid RuntimeId { get; set; }
        [DataMember]
        public string GatewayName { get; set; }
    }
}
