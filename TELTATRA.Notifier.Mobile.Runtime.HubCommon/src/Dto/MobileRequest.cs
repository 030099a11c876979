/*
 * Generic envelope that pairs any request payload with the id of the user sending it.
 */
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto
{
    #region Types
    [DataContract]
    public class MobileRequest<TRequest> 
    {
        public MobileRequest() { }

        /// <summary>
        /// Both values are stored as given; neither is checked for null.
        /// </summary>
        public MobileRequest(string userId, TRequest request)
        {
            UserId = userId;
            Request = request;
        }

        [DataMember(Order = 1)]
        public string UserId { get; set; }
        [DataMember(Order = 2)]
        public TRequest Request { get; set; }
    }
    #endregion
}
