/*
 * Asks for one page of a previously identified history for a user.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    #region Types

    [DataContract]
    public class GetHistoryRequest
    {
        public GetHistoryRequest()
        {

        }

        /// <summary>
        /// Arguments are assigned in a different order from the one they are declared in, but each
        /// lands in its same-named property, so the result does not depend on that order.
        /// </summary>
        public GetHistoryRequest(Guid historyId, int pageSize, int page, string userId)
        {
            UserId = userId;
            PageSize = pageSize;
            Page = page;
            HistoryId = historyId;
        }

        [DataMember(Order = 1)]
        public Guid HistoryId { get; set; }

        [DataMember(Order = 2)]
        public int PageSize { get; set; }

        [DataMember(Order = 3)]
        public int Page { get; set; }

        [DataMember(Order = 4)]
        public string UserId { get; set; }
    }
    #endregion
}
