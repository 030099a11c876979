/*
 * Asks a user's page of an alarm summary identified by a Guid, giving the page size and page
 * number.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    #region Types

    [DataContract]
    public class GetAlarmSummaryRequest
    {
        public GetAlarmSummaryRequest()
        {

        }

        /// <summary>
        /// The constructor argument order (id, page size, page, user) matches the serialized Order
        /// of the members.
        /// </summary>
        public GetAlarmSummaryRequest(Guid id, int pageSize, int page, string userId)
        {
            Id = id;
            PageSize = pageSize;
            Page = page;
            UserId = userId;
        }

        [DataMember(Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Order = 2)]
        public int PageSize { get; set; }

        [DataMember(Order = 3)]
        public int Page { get; set; }

        [DataMember(Order = 4)]
        public string UserId { get; set; }
    }
    #endregion
}
