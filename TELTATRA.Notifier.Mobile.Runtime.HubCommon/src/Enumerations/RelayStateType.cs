/*
 * Relay connection states, returned by StartRelayServiceEndpoint and ReinforceDuplexConnection.
 * EnumMember on each value lets the serializer send it, and Ok is the default at value 0.
 */
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations
{
    [DataContract]
    public enum RelayStateType
    {
        [EnumMember]
        Ok,
        [EnumMember]
        Reinitialize,
        [EnumMember]
        RefreshToken,
        [EnumMember]
        Connected,
        [EnumMember]
        Disconnected,
        [EnumMember]
        Failed,
        [EnumMember]
        TokenExpired
    }
}
