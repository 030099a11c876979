/*
 * Asks for one alarm by its Guid for a user, with a flag telling the receiver whether to update
 * the alarm's state.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    #region Types

    [DataContract]
    public class GetAlarmRequest
    {
        public GetAlarmRequest()
        {
            
        }

        /// <summary>
        /// The arguments map one to one onto the three data members.
        /// </summary>
        public GetAlarmRequest(Guid id, string userId, bool updateState)
        {
            Id = id;
            UserId = userId;
            UpdateState = updateState;
        }

        [DataMember(Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Order = 2)]
        public string UserId { get; set; }

        [DataMember(Order = 3)]
        public bool UpdateState { get; set; }
    }
    #endregion
}
