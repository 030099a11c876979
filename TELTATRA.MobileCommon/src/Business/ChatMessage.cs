/*
 * One chat message for DataContract serialization: channel, id, body, creation time, poster and
 * connection name, plus the runtime id and gateway name it belongs to.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.MobileCommon.Business
{
    [DataContract]
    public class ChatMessage
    {
        [DataMember]
        public string ChannelId { get; set; }
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string Body { get; set; }
        [DataMember]
        public DateTime Created { get; set; }
        [DataMember]
        public string Poster { get; set; }
        [DataMember]
        public string ConnectionName { get; set; }
        [DataMember]
        public Guid RuntimeId { get; set; }
        [DataMember]
        public string GatewayName { get; set; }
    }
}
