/*
 * Reports the outcome of acknowledging one alarm: which alarm and runtime it concerns, a result
 * wrapping the updated alarm event, and whether an asynchronous acknowledgement was accepted.
 */
using System;
using System.Runtime.Serialization;
using TELTATRA.BusinessCore.MessageData;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    #region Types

    [DataContract]
    public class AckResponse
    {
        [DataMember(Order = 1)]
        public UniqueAlarmId AlarmId { get; set; }

        [DataMember(Order = 2)]
        public Guid RuntimeId { get; set; }

        [DataMember(Order = 3)]
        public GenericResult<AlarmEvent> Response { get; set; }

        [DataMember(Order = 4)]
        public bool IsAckAsyncAccepted { get; set; }

    }
    #endregion
}
