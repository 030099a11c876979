/*
 * A chat message posted to a channel, with its id, body, creation time, poster and connection
 * name, tagged with the runtime and gateway it belongs to.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    #region Types
    [DataContract]
    public class ChatMessage
    {
        [DataMember(Order = 1)]
        public string ChannelId { get; set; }

        [DataMember(Order = 2)]
        public Guid Id { get; set; }

        [DataMember(Order = 3)]
        public string Body { get; set; }

        [DataMember(Order = 4)]
        public DateTime Created { get; set; }

        [DataMember(Order = 5)]
        public string Poster { get; set; }

        [DataMember(Order = 6)]
        public string ConnectionName { get; set; }

        [DataMember(Order = 7)]
        public Guid RuntimeId { get; set; }

        [DataMember(Order = 8)]
        public string GatewayName { get; set; }
    }
    #endregion
}
