/*
 * Carries a user's acknowledgement of one or more alarms on a given runtime and gateway, with a
 * comment and an option to acknowledge asynchronously. Each member's Order fixes its place in the
 * serialized contract, so reordering breaks peers built against the current order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TELTATRA.BusinessCore.MessageData;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    #region Types

    [DataContract]
    public class AckRequest
    {
        [DataMember(Order = 1)]
        public Guid RuntimeId { get; set; }

        [DataMember(Order = 2)]
        public string GatewayName { get; set; }

        [DataMember(Order = 3)]
        public string UserId { get; set; }

        [DataMember(Order = 4)]
        public List<UniqueAlarmId> Alarms { get; set; }

        /// <summary>
        /// Starts as an empty string rather than null on new instances, so an acknowledgement
        /// without a comment still sends a value.
        /// </summary>
        [DataMember(Order = 5)]
        public string Comment { get; set; } = String.Empty;

        [DataMember(Order = 6)]
        public bool CanAckAsync { get; set; }

        /// <summary>
        /// Every instance built with new gets its own fresh Guid unless the caller assigns one, so
        /// separate requests do not share an id by default.
        /// </summary>
        [DataMember(Order = 7)]
        public Guid AckAsyncId { get; set; } = Guid.NewGuid();

    }
    #endregion
}
