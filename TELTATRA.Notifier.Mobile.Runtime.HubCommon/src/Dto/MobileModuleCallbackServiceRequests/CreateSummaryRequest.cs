/*
 * Asks for a summary to be built for a user, paged at PageSize. IncludeDeletedSince is nullable.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class CreateSummaryRequest
    {
        public CreateSummaryRequest()
        {

        }

        public CreateSummaryRequest(string userId, int pageSize, DateTime? includeDeletedSince)
        {
            UserId = userId;
            PageSize = pageSize;
            IncludeDeletedSince = includeDeletedSince;
        }

        [DataMember(Order = 1)]
        public string UserId { get; set; }

        [DataMember(Order = 2)]
        public int PageSize { get; set; }

        /// <summary>
        /// Null leaves the cut-off date unset, which is distinct from any DateTime value.
        /// </summary>
        [DataMember(Order = 3)]
        public DateTime? IncludeDeletedSince { get; set; }
    }
}
