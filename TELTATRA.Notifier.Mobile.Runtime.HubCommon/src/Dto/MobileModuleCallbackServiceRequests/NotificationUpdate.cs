/*
 * Records one notification status change with the time it occurred.
 */
using System;
using System.Runtime.Serialization;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class NotificationUpdate
    {
        [DataMember(Order = 1)]
        public NotificationState Status { get; set; }

        [DataMember(Order = 2)]
        public DateTime Timestamp { get; set; }
    }
}
