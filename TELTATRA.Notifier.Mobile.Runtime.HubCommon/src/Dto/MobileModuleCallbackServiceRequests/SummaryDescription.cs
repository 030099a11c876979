/*
 * Result returned by CreateSummary and CreateHistory: an id, a count and the alarm events.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class SummaryDescription
    {
        /// <summary>
        /// Count is passed in on its own and is not taken from events.Count, so the two can differ.
        /// The list is stored as given.
        /// </summary>
        public SummaryDescription(Guid summaryId, int count, List<AlarmEvent> events)
        {
            Id = summaryId;
            Count = count;
            Events = events;
        }

        /// <summary>
        /// Leaves Events null, because the property has no initializer.
        /// </summary>
        public SummaryDescription()
        {
        }

        [DataMember(Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Order = 2)] 
        public int Count { get; set; }

        [DataMember(Order = 3)] 
        public List<AlarmEvent> Events { get; set; }

    }
}
