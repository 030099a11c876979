/*
 * Describes one element of a push message format: the data paths it draws on, its rank, a display
 * name and an Operation value.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class FormatItem
    {
        [DataMember(Order = 1)]
        public List<string> Paths { get; set; }
        [DataMember(Order = 2)]
        public int Rank { get; set; }
        [DataMember(Order = 3)]
        public string DisplayName { get; set; }

        [DataMember(Order = 4)]
        public Operation Operation { get; set; }
    }
}
