/*
 * Request by a user for one report number on one runtime, identified by a string Id and marked by
 * IsCompleted.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.MobileCommon.Business
{
    [DataContract]
    public class ReportRequest
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public int ReportNumber { get; set; }
        [DataMember]
        public string User { get; set; }
        [DataMember]
        public bool IsCompleted { get; set; }
        [DataMember]
        public Guid RuntimeId { get; set; }
        [DataMember]
        public string GatewayName { get; set; }
    }
}
