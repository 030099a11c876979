/*
 * Filter for building an alarm history: sort order, a start and end bound, tag, condition and
 * actor text, a severity, label ids and the runtime to search. Each member is serialized at its
 * fixed Order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    #region Types

    [DataContract]
    public class HistoryQuery
    {
        [DataMember(Order = 1)]
        public HistorySortType SortBy { get; set; }

        /// <summary>
        /// StartDate and EndDate are TimeSpan values, not DateTime, so callers must supply
        /// durations.
        /// </summary>
        [DataMember(Order = 2)]
        public TimeSpan StartDate { get; set; }

        [DataMember(Order = 3)]
        public TimeSpan EndDate { get; set; }

        [DataMember(Order = 4)]
        public string Tag { get; set; }

        [DataMember(Order = 5)]
        public string Condition { get; set; }

        [DataMember(Order = 6)]
        public string Actor { get; set; }

        [DataMember(Order = 7)]
        public int Severity { get; set; }

        /// <summary>
        /// Null unless the sender sets it; no list is created by default.
        /// </summary>
        [DataMember(Order = 8)]
        public List<Guid> LabelIds { get; set; }

        [DataMember(Order = 9)]
        public Guid RuntimeId { get; set; }
    }
    #endregion
}
