/*
 * Asks for a history to be built for a user from a HistoryQuery filter, with results paged at
 * PageSize.
 */
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    #region Types

    [DataContract]
    public class CreateHistoryRequest
    {

        /// <summary>
        /// The empty constructor lets serializers and object initializers create the instance;
        /// members then keep their defaults until set.
        /// </summary>
        public CreateHistoryRequest()
        {

        }

        public CreateHistoryRequest(string userId, int pageSize, HistoryQuery historyQuery)
        {
            UserId = userId;
            PageSize = pageSize;
            HistoryQuery = historyQuery;
        }

        [DataMember(Order = 1)]
        public string UserId { get; set; }

        [DataMember(Order = 2)]
        public int PageSize { get; set; }

        [DataMember(Order = 3)]
        public HistoryQuery HistoryQuery { get; set; }
    }
    #endregion
}
