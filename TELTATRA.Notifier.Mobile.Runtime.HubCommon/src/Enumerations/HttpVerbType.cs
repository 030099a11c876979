/*
 * HTTP verbs as a data contract enum. EnumMember on each value lets the data contract serializer
 * send that value.
 */
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations
{
    [DataContract]
    public enum HttpVerbType
    {
        [EnumMember]
        Get,
        [EnumMember]
        Post,
        [EnumMember]
        Put,
        [EnumMember]
        Delete
    }
}
