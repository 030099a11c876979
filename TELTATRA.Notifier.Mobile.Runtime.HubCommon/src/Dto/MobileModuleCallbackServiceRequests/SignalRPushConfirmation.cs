/*
 * Confirmation sent through NotifySignalRClientMessageReceived. It identifies the runtime, the
 * notification that was delivered over SignalR and the recipient's email.
 */
using System;
using System.Runtime.Serialization;
using TELTATRA.BusinessCore.MessageData;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class SignalRPushConfirmation
    {
        [DataMember(Order = 1)]
        public Guid RuntimeId { get; set; }

        [DataMember(Order = 2)]
        public Guid NotificationId { get; set; }

        [DataMember(Order = 3)]
        public string Email { get; set; }
    }
}
