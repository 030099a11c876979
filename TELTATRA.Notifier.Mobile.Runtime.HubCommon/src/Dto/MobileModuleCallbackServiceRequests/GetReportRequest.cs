/*
 * Asks for a numbered report for a user at a given ReportSize, with a Timeout for the request.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class GetReportRequest
    {
        public GetReportRequest()
        {
            
        }

        /// <summary>
        /// The constructor takes reportSize before timeout, while the serialized Order puts Timeout
        /// third and ReportSize fourth, so positional arguments do not follow wire order.
        /// </summary>
        public GetReportRequest(int reportNumber, string userId, ReportSize reportSize, TimeSpan timeout)
        {
            ReportNumber = reportNumber;
            UserId = userId;
            ReportSize = reportSize;
            Timeout = timeout;
        }

        [DataMember(Order = 1)]
        public int ReportNumber { get; set; }

        [DataMember(Order = 2)]
        public string UserId { get; set; }

        [DataMember(Order = 3)]
        public TimeSpan Timeout { get; set; }

        [DataMember(Order = 4)]
        public ReportSize ReportSize { get; set; }

    }
}
