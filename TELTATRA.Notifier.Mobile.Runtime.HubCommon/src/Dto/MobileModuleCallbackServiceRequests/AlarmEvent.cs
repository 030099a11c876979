/*
 * Describes one alarm occurrence as sent to mobile clients: its lifetime id and activation time,
 * alarm and condition details, value data, state and change flags, labels, attachments, who acted
 * with what comment, an optional location, and the runtime and gateway it came from. HasSeen marks
 * whether the alarm has been viewed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TELTATRA.BusinessCore.MessageData;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    #region Types

    [DataContract]
    public class AlarmEvent
    {
        [DataMember(Order = 1)]
        public string AlarmLifetimeId { get; set; }

        [DataMember(Order = 2)]
        public DateTime ActiveTime { get; set; }

        [DataMember(Order = 3)]
        public AlarmEntityInfo Alarm { get; set; }

        [DataMember(Order = 4)]
        public ConditionInfo Condition { get; set; }

        [DataMember(Order = 5)]
        public VTQ Vtq { get; set; }

        [DataMember(Order = 6)]
        public StateFlags State { get; set; }

        [DataMember(Order = 7)]
        public ChangeFlags Changes { get; set; }

        /// <summary>
        /// Labels and Attachments start as empty lists on new instances, so code building an event
        /// can add to them without a null check; a serializer or caller may still set them to null.
        /// </summary>
        [DataMember(Order = 8)]
        public List<LabelInfo> Labels { get; set; } = new List<LabelInfo>();

        [DataMember(Order = 9)]
        public List<AttachmentInfo> Attachments { get; set; } = new List<AttachmentInfo>();

        [DataMember(Order = 10)]
        public string Actor { get; set; }

        [DataMember(Order = 11)]
        public string Comment { get; set; }

        [DataMember(Order = 12)]
        public Location Location { get; set; }

        /// <summary>
        /// AlarmEntryId is a Guid, separate from the string AlarmLifetimeId above; the two are
        /// distinct identifiers and are not interchangeable.
        /// </summary>
        [DataMember(Order = 13)]
        public Guid AlarmEntryId { get; set; }

        [DataMember(Order = 14)]
        public Guid RuntimeId { get; set; }

        [DataMember(Order = 15)]
        public string GatewayName { get; set; }

        [DataMember(Order = 16)]
        public bool HasSeen { get; set; }
    }
    #endregion
}
