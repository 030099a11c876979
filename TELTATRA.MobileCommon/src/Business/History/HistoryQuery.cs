/*
 * Filter and sort settings for a history request on one runtime: a time window, tag, condition,
 * actor, severity and label ids, ordered by a HistorySortType.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TELTATRA.MobileCommon.Enumerations;

namespace TELTATRA.MobileCommon.Business.History
{
    [DataContract]
    public class HistoryQuery
    {
        [DataMember]
        public HistorySortType SortBy { get; set; }

        /// <summary>
        /// StartDate and EndDate are TimeSpan values rather than DateTime, so they hold durations,
        /// not calendar dates.
        /// </summary>
        [DataMember]
        public TimeSpan StartDate { get; set; }

        [DataMember]
        public TimeSpan EndDate { get; set; }

        [DataMember]
        public string Tag { get; set; }

        [DataMember]
        public string Condition { get; set; }

        [DataMember]
        public string Actor { get; set; }

        [DataMember]
        public int Severity { get; set; }

        /// <summary>
        /// LabelIds has no initializer and stays null until it is set.
        /// </summary>
        [DataMember]
        public List<Guid> LabelIds { get; set; }

        [DataMember]
        public Guid RuntimeId { get; set; }
    }
}
