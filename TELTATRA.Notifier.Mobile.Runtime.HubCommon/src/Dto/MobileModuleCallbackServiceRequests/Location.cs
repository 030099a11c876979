/*
 * A place given both as a text address and as latitude and longitude.
 */
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class Location
    {
        [DataMember(Order = 1)]
        public string Address { get; set; }

        /// <summary>
        /// Plain doubles with no range check.
        /// </summary>
        [DataMember(Order = 2)]
        public double Latitude { get; set; }

        [DataMember(Order = 3)]
        public double Longitude { get; set; }
    }
}
