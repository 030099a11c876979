/*
 * Asks for one page of report descriptions for a user.
 */
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class GetReportDescriptionsRequest
    {
        public GetReportDescriptionsRequest()
        {
            
        }

        /// <summary>
        /// Page size comes before page here and in the serialized Order, so positional callers and
        /// the contract agree.
        /// </summary>
        public GetReportDescriptionsRequest(int pageSize,  int page, string userId)
        {
            PageSize = pageSize;
            Page = page;
            UserId = userId;
        }

        [DataMember(Order = 1)]
        public int PageSize { get; set; }

        [DataMember(Order = 2)]
        public int Page { get; set; }

        [DataMember(Order = 3)]
        public string UserId { get; set; }
    }
}
