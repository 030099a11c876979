/*
 * Asks for one page of the history of a single alarm lifetime for a user.
 */
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    #region Types

    [DataContract]
    public class GetAlarmHistoryRequest
    {
        public GetAlarmHistoryRequest()
        {

        }

        /// <summary>
        /// Page and PageSize are stored as given, with no range check, so zero or negative values
        /// pass through to the receiver.
        /// </summary>
        public GetAlarmHistoryRequest(string userId, string alarmLifetimeId, int pageSize, int page)
        {
            UserId = userId;
            AlarmLifetimeId = alarmLifetimeId;
            PageSize = pageSize;
            Page = page;
        }

        [DataMember(Order = 1)]
        public string UserId { get; set; }

        [DataMember(Order = 2)]
        public string AlarmLifetimeId { get; set; }

        [DataMember(Order = 3)]
        public int PageSize { get; set; }

        [DataMember(Order = 4)]
        public int Page { get; set; }
    }
    #endregion
}
