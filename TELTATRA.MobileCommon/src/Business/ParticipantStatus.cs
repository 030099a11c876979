/*
 * Status of one participant: connection and user ids, display name, do-not-disturb and seen flags,
 * and the list of NotificationUpdate records for that participant.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TELTATRA.MobileCommon.Business
{
    [DataContract]
    public class ParticipantStatus
    {
        [DataMember]
        public Guid ConnectionId { get; set; }

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public bool DoNotDisturbMode { get; set; }

        [DataMember]
        public bool HasSeen { get; set; }

        /// <summary>
        /// No initializer, so this list is null until it is set.
        /// </summary>
        [DataMember]
        public List<NotificationUpdate> NotificationUpdates { get; set; }
    }
}
