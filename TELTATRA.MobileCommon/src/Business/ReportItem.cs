/*
 * Abstract base for report entries. KnownType registers AlarmItem and DataItem so that
 * DataContract serialization can handle either one behind a ReportItem reference.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace TELTATRA.MobileCommon.Business
{
    [DataContract]
    [KnownType(typeof(AlarmItem))]
    [KnownType(typeof(DataItem))]
    public abstract class ReportItem
    {
        protected ReportItem()
        {
        }
        /// <summary>
        /// Mapped to $type, the key Newtonsoft.Json uses for type names when TypeNameHandling is
        /// enabled; each subclass constructor sets it.
        /// </summary>
        [DataMember]
        [JsonProperty(PropertyName = "$type")]
        public string Type { get; set; }
        [DataMember]
        public int Index { get; set; }
        [DataMember]
        public GenericResult GenericResult { get; set; }
        [DataMember]
        public VTQ Vtq { get; set; }
        [DataMember]
        public AlarmEntityInfo ItemInfo { get; set; }
        [DataMember]
        public string EngineeringUnits { get; set; }
        [DataMember]
        public Guid RuntimeId { get; set; }
        [DataMember]
        public string GatewayName { get; set; }
        /// <summary>
        /// Starts as an empty list on construction, though not when DataContractSerializer creates
        /// the object.
        /// </summary>
        [DataMember]
        public List<LabelInfo> Labels { get; set; } = new List<LabelInfo>();
    }
}
