/*
 * Per-user display format for one runtime and one DisplaySettingsType. It is held as a list of
 * FormatItem entries, each with source paths, a rank, a display name and an Operation.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TELTATRA.MobileCommon.Enumerations;

namespace TELTATRA.MobileCommon.Business.Settings
{
    [DataContract]
    public class PushFormatSetting
    {
        [DataMember]
        public Guid RuntimeId { get; set; }

        [DataMember]
        public string UserId { get; set; }

        [DataMember]
        public DisplaySettingsType FormatType { get; set; }

        [DataMember]
        public List<FormatItem> FormatItems { get; set; }
    }

    /// <summary>
    /// FormatItem has no initializers, so Paths is null until it is set; FormatItems above is the
    /// same.
    /// </summary>
    [DataContract]
    public class FormatItem
    {
        [DataMember]
        public List<string> Paths { get; set; }

        [DataMember]
        public int Rank { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public Operation Operation { get; set; }
    }
}
