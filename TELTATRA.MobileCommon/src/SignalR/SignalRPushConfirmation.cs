/*
 * Data contract passed to NotifySignalRClientMessageReceived. It names a notification by runtime
 * id, notification id and e-mail address.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.MobileCommon.SignalR
{
    [DataContract]
    public class SignalRPushConfirmation
    {
        [DataMember]
        public Guid RuntimeId { get; set; }
        [DataMember]
        public Guid NotificationId { get; set; }
        [DataMember]
        public string Email { get; set; }
    }
}
