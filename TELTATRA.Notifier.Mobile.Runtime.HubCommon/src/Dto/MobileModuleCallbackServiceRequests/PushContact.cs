/*
 * A push contact: sound, email address, push level, and the runtime and gateway it belongs to.
 */
using System;
using System.Runtime.Serialization;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    #region Types

    [DataContract]
    public class PushContact
    {
        [DataMember(Order = 1)]
        public string Sound { get; set; }

        /// <summary>
        /// Validity of the address is only checked when EmailAddress.IsValid is read, never on
        /// assignment.
        /// </summary>
        [DataMember(Order = 2)]
        public EmailAddress EmailAddress { get; set; }

        [DataMember(Order = 3)]
        public PushLevel PushLevel { get; set; }

        [DataMember(Order = 4)]
        public Guid RuntimeId { get; set; }

        [DataMember(Order = 5)]
        public string GatewayName { get; set; }
    }
    #endregion
}
