/*
 * A user's push display format on one runtime: the format type and the ordered items that build
 * it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class PushFormatSetting
    {
        [DataMember(Order = 1)]
        public Guid RuntimeId { get; set; }

        [DataMember(Order = 2)]
        public string UserId { get; set; }

        [DataMember(Order = 3)]
        public DisplaySettingsType FormatType { get; set; }

        /// <summary>
        /// Each FormatItem carries its own Rank, so list position need not match display order.
        /// </summary>
        [DataMember(Order = 4)]
        public List<FormatItem> FormatItems { get; set; }
    }
}
