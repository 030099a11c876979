/*
 * Declares the data contracts for alarm traffic. AlarmEvent describes one alarm occurrence with
 * its state, labels, attachments and origin. UniqueAlarmId and AckRequest name the alarms to
 * acknowledge. AlarmRequest carries a query's filters together with its progress.
 * SummaryDescription groups events under an id and a count.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TELTATRA.MobileCommon.Enumerations;

namespace TELTATRA.MobileCommon.Business.Alarms
{
    [DataContract]
    public class AlarmEvent
    {
        [DataMember]
        public string AlarmLifetimeId { get; set; }
        [DataMember]
        public DateTime ActiveTime { get; set; }
        [DataMember]
        public AlarmEntityInfo Alarm { get; set; }
        [DataMember]
        public ConditionInfo Condition { get; set; }
        [DataMember]
        public VTQ Vtq { get; set; }
        /// <summary>
        /// State and Changes are flag enums, so an event can be both Active and Acked, and one
        /// change can cover both state and comment.
        /// </summary>
        [DataMember]
        public StateFlags State { get; set; }
        [DataMember]
        public ChangeFlags Changes { get; set; }
        /// <summary>
        /// DataContractSerializer does not run property initializers, so a deserialized event that
        /// lacks these members has null lists instead of empty ones.
        /// </summary>
        [DataMember]
        public List<LabelInfo> Labels { get; set; } = new List<LabelInfo>();
        [DataMember]
        public List<AttachmentInfo> Attachments { get; set; } = new List<AttachmentInfo>();
        [DataMember]
        public string Actor { get; set; }
        [DataMember]
        public string Comment { get; set; }
        [DataMember]
        public Location Location { get; set; }
        [DataMember]
        public Guid AlarmEntryId { get; set; }
        [DataMember]
        public Guid RuntimeId { get; set; }
        [DataMember]
        public string GatewayName { get; set; }
        [DataMember]
        public bool HasSeen { get; set; }
    }

    [DataContract]
    public class UniqueAlarmId
    {
        [DataMember]
        public string AlarmLifetimeId { get; set; }
        [DataMember]
        public Guid RuntimeId { get; set; }
    }

    [DataContract]
    public class AckRequest
    {
        [DataMember]
        public Guid RuntimeId { get; set; }
        [DataMember]
        public string GatewayName { get; set; }
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public List<UniqueAlarmId> Alarms { get; set; }
        /// <summary>
        /// Comment starts empty rather than null for requests built in code.
        /// </summary>
        [DataMember]
        public string Comment { get; set; } = string.Empty;
        [DataMember]
        public bool CanAckAsync { get; set; }
        /// <summary>
        /// A request built in code gets a fresh Guid here. A deserialized request instead holds the
        /// sender's value, or Guid.Empty when the member is absent.
        /// </summary>
        [DataMember]
        public Guid AckAsyncId { get; set; } = Guid.NewGuid();
    }

    [DataContract]
    public class AlarmRequest
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string UserId { get; set; }
        [DataMember]
        public Guid ConnectionId { get; set; }
        [DataMember]
        public string DeviceId { get; set; }
        [DataMember]
        public AlarmState State { get; set; }
        [DataMember]
        public List<Guid> LabelIds { get; set; }
        [DataMember]
        public int MinSeverity { get; set; }
        [DataMember]
        public List<string> Errors { get; set; }
        [DataMember]
        public int Count { get; set; }
        [DataMember]
        public bool IsComplete { get; set; }
        [DataMember]
        public Guid RuntimeId { get; set; }
        [DataMember]
        public string GatewayName { get; set; }
        [DataMember]
        public bool HasUnseenAlarms { get; set; }
        [DataMember]
        public Badge HasUnseenReports { get; set; }
    }

    [DataContract]
    public class SummaryDescription
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public int Count { get; set; }
        [DataMember]
        public List<AlarmEvent> Events { get; set; }
    }
}
