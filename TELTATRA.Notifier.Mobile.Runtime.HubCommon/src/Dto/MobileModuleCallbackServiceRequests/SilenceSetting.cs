/*
 * Do-not-disturb state as returned by GetDoNotDisturb: whether it is on, when it expires, and a
 * text slot for an error.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class SilenceSetting
    {
        [DataMember(Order = 1)] public string ErrorResult { get; set; }

        [DataMember(Order = 2)] public bool IsInDoNotDisturb { get; set; }

        [DataMember(Order = 3)] public DateTime DoNotDisturbExpiration { get; set; }
    }
}
