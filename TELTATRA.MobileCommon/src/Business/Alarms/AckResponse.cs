/*
 * Result of acknowledging one alarm on one runtime, together with whether the asynchronous
 * acknowledgement was accepted.
 */
using System;

namespace TELTATRA.MobileCommon.Business.Alarms
{
    public class AckResponse
    {
        public UniqueAlarmId AlarmId { get; set; }
        public Guid RuntimeId { get; set; }
        public GenericResult<AlarmEvent> Response { get; set; }
        public bool IsAckAsyncAccepted { get; set; }
    }
}
