/*
 * Summarizes one report without its items, as listed by GetReportDescriptions. It records the
 * report's id, name, number and runtime, and whether the report was pushed or has unseen content.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class ReportDescription
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Order = 2)]
        public string Name { get; set; }

        [DataMember(Order = 3)]
        public string Description { get; set; }

        [DataMember(Order = 4)]
        public int Number { get; set; }

        [DataMember(Order = 5)]
        public bool IsPushed { get; set; }

        [DataMember(Order = 6)]
        public Guid RuntimeId { get; set; }

        [DataMember(Order = 7)]
        public bool HasUnseenAlarms { get; set; }

        /// <summary>
        /// Unlike HasUnseenAlarms, which is a bool, this member is a Badge, the same type that
        /// GetUnseenPushedReports returns.
        /// </summary>
        [DataMember(Order = 8)] public Badge HasUnseenReports { get; set; }
    }
}
