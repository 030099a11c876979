/*
 * Summary entry for a report: id, name, description, number, whether it is pushed, its runtime,
 * and its unseen-alarm and unseen-report markers.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.MobileCommon.Business
{
    [DataContract]
    public class ReportDescription
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public int Number { get; set; }
        [DataMember]
        public bool IsPushed { get; set; }
        [DataMember]
        public Guid RuntimeId { get; set; }
        [DataMember]
        public bool HasUnseenAlarms { get; set; }
        /// <summary>
        /// Despite the Has prefix, this is a Badge rather than a bool, unlike HasUnseenAlarms
        /// above.
        /// </summary>
        [DataMember]
        public Badge HasUnseenReports { get; set; }
    }
}
