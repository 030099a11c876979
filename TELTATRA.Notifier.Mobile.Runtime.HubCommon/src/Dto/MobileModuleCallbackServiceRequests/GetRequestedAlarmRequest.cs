/*
 * Asks for one page of a requested alarm by Guid; unlike its sibling requests, it carries no user
 * id.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    #region Types

    [DataContract]
    public class GetRequestedAlarmRequest
    {
        public GetRequestedAlarmRequest()
        {
            
        }

        /// <summary>
        /// PageSize and Page are stored as given, with no check of their range.
        /// </summary>
        public GetRequestedAlarmRequest(Guid id, int pageSize, int page)
        {
            Id = id;
            PageSize = pageSize;
            Page = page;
        }

        [DataMember(Order = 1)]
        public Guid Id { get; set; }
        [DataMember(Order = 2)]
        public int PageSize { get; set; }
        [DataMember(Order = 3)]
        public int Page { get; set; }
    }
    #endregion
}
