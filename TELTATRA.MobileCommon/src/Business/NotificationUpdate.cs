using System;
using System.Runtime.Serialization;
using TELTATRA.MobileCommon.Enumerations;

namespace TELTATRA.MobileCommon.Business
{
    /// <summary>
    /// One step in a notification's delivery history, stamped with its time.
    /// </summary>
    [DataContract]
    public class NotificationUpdate
    {
        [DataMember]
        public NotificationState Status { get; set; }

        [DataMember]
        public DateTime Timestamp { get; set; }
    }
}
