/*
 * Push notification for a report, addressed by runtime and email address, carrying the alert text,
 * badge counts, sound and unseen markers.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.MobileCommon.Business
{
    [DataContract]
    public class ReportPush
    {
        /// <summary>
        /// Sets runtime, address, text and report number. The badges stay 0, the flags false, and
        /// GatewayName and HasUnseenReports keep their defaults.
        /// </summary>
        public ReportPush(Guid runtimeId, EmailAddress emailAddress, string text, int reportNumber)
        {
            RuntimeId = runtimeId;
            EmailAddress = emailAddress;
            Text = text;
            ReportNumber = reportNumber;
        }

        [DataMember]
        public int Badge { get; set; }
        [DataMember]
        public int ReportBadge { get; set; }
        [DataMember]
        public int ReportNumber { get; set; }
        /// <summary>
        /// Is "default" only for objects built by the constructor, since DataContract
        /// deserialization skips initializers.
        /// </summary>
        [DataMember]
        public string Sound { get; set; } = "default";
        [DataMember]
        public bool InAppOnly { get; set; }
        [DataMember]
        public string Text { get; set; }
        [DataMember]
        public Guid RuntimeId { get; set; }
        [DataMember]
        public string GatewayName { get; set; }
        [DataMember]
        public EmailAddress EmailAddress { get; set; }
        [DataMember]
        public bool HasUnseenAlarms { get; set; }
        [DataMember]
        public Badge HasUnseenReports { get; set; }
    }
}
