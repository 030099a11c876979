using System;
using System.Runtime.Serialization;

namespace TELTATRA.MobileCommon
{
    /// <summary>
    /// Outcome of a call made by the mobile app: whether it succeeded and, when not, why.
    /// </summary>
    [DataContract(Namespace = "TELTATRA.BusinessCore.MessageData")]
    public class GenericResult
    {
        public GenericResult()
        {
        }

        public GenericResult(bool succeeded, string error)
        {
            Succeeded = succeeded;
            Error = error;
        }

        public GenericResult(bool succeeded, Exception ex) : this(succeeded, ex?.Message)
        {
        }

        [DataMember]
        public bool Succeeded { get; set; }

        [DataMember]
        public string Error { get; set; }
    }
}
