/*
 * Alarm list exchange between a mobile device and a runtime: the request names the user,
 * connection, device, wanted alarm state, label filter and minimum severity. The same object also
 * carries results back, as errors, a count, a completion flag and unseen markers. Badge records
 * whether something is unseen, when, and for which runtime.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class AlarmRequest
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Order = 2)]
        public string UserId { get; set; }

        [DataMember(Order = 3)]
        public Guid ConnectionId { get; set; }

        [DataMember(Order = 4)]
        public string DeviceId { get; set; }

        [DataMember(Order = 5)]
        public AlarmState State { get; set; }

        /// <summary>
        /// LabelIds and Errors have no initializer, so they are null unless the sender fills them.
        /// </summary>
        [DataMember(Order = 6)]
        public List<Guid> LabelIds { get; set; }

        [DataMember(Order = 7)]
        public int MinSeverity { get; set; }

        [DataMember(Order = 8)]
        public List<string> Errors { get; set; }

        [DataMember(Order = 9)]
        public int Count { get; set; }

        /// <summary>
        /// IsComplete and Count are set on the reply path rather than by the requester.
        /// </summary>
        [DataMember(Order = 10)]
        public bool IsComplete { get; set; }

        [DataMember(Order = 11)]
        public Guid RuntimeId { get; set; }

        [DataMember(Order = 12)]
        public string GatewayName { get; set; }

        [DataMember(Order = 13)]
        public bool HasUnseenAlarms { get; set; }

        /// <summary>
        /// Despite its name, HasUnseenReports holds a Badge object rather than a bool, so readers
        /// must check Badge.HasUnseen and may get null.
        /// </summary>
        [DataMember(Order = 14)]
        public Badge HasUnseenReports{ get; set; }
    }
    [DataContract]
    public class Badge
    {
        [DataMember(Order = 1)]
        public bool HasUnseen { get; set; }

        [DataMember(Order = 2)]
        public DateTime Time { get; set; }

        [DataMember(Order = 3)]
        public Guid RuntimeId { get; set; }
    }
}
