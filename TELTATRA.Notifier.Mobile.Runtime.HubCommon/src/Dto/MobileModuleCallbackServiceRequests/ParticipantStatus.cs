/*
 * Shows one participant's state on a connection: user, display name, do-not-disturb and seen
 * flags, and the timeline of notification status updates.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class ParticipantStatus
    {
        [DataMember(Order = 1)]
        public Guid ConnectionId { get; set; }

        [DataMember(Order = 2)]
        public string UserId { get; set; }

        [DataMember(Order = 3)]
        public string DisplayName { get; set; }

        [DataMember(Order = 4)]
        public bool DoNotDisturbMode { get; set; }

        [DataMember(Order = 5)]
        public bool HasSeen { get; set; }

        /// <summary>
        /// Null unless the sender fills it; no empty list is created by default.
        /// </summary>
        [DataMember(Order = 6)]
        public List<NotificationUpdate> NotificationUpdates { get; set; }
    }
}
