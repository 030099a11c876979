/*
 * Connection details for reaching a runtime through a relay service: name, runtime id, namespace,
 * access policy key name and shared key, send and receive timeouts, machine, port and a PEM
 * string.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto
{
    #region Types

    [DataContract]
    public class RelayServiceEndpoint
    {
        [DataMember(Order = 1)]
        public string Name { get; set; }
        [DataMember(Order = 2)]
        public Guid RuntimeId { get; set; }
        [DataMember(Order = 3)]
        public string Namespace { get; set; }
        [DataMember(Order = 4)]
        public string AccessPolicyKeyName { get; set; }
        /// <summary>
        /// SharedKey and Pem are data members, so they are serialized along with the rest of the
        /// endpoint.
        /// </summary>
        [DataMember(Order = 5)]
        public string SharedKey { get; set; }
        [DataMember(Order = 6)]
        public TimeSpan SendTimeout { get; set; }
        [DataMember(Order = 7)]
        public TimeSpan ReceiveTimeout { get; set; }
        [DataMember(Order = 8)]
        public string MachineName { get; set; }
        /// <summary>
        /// Port is a plain int with no range check.
        /// </summary>
        [DataMember(Order = 9)]
        public int Port { get; set; }
        [DataMember(Order = 10)]
        public string Pem { get; set; }
    }
    #endregion
}
