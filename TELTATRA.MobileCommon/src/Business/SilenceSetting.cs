/*
 * Do-not-disturb flag and its expiry time, plus the ErrorResult string that IErrorResult requires.
 */
using System;
using System.Runtime.Serialization;
using TELTATRA.MobileCommon.Contracts;

namespace TELTATRA.MobileCommon.Business
{
    [DataContract]
    public class SilenceSetting : IErrorResult
    {
        [DataMember]
        public string ErrorResult { get; set; }

        [DataMember]
        public bool IsInDoNotDisturb { get; set; }

        [DataMember]
        public DateTime DoNotDisturbExpiration { get; set; }
    }
}
