/*
 * Abstract base for the entries of a Report. Each entry holds a type string, an index, its value
 * and quality (Vtq), labels, alarm entity data and its source runtime and gateway. The
 * ProtoInclude attributes register AlarmItem and DataItem, so protobuf-net can write the concrete
 * subtype and rebuild it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;
using TELTATRA.BusinessCore.MessageData;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    [Serializable]
    [ProtoContract]
    [ProtoInclude(100, typeof(AlarmItem))]
    [ProtoInclude(200, typeof(DataItem))]
    public abstract class ReportItem
    {
        [DataMember(Order = 1)]
        public string Type { get; set; }

        [DataMember(Order = 2)]
        public int Index { get; set; }
        
        [DataMember(Order = 3)]
        public GenericResult GenericResult { get; set; }

        [DataMember(Order = 4)]
        public VTQ Vtq { get; set; }

        /// <summary>
        /// Labels is declared above ItemInfo but has Order 6, so ItemInfo (Order 5) comes first.
        /// Wire order follows Order, not the order of declaration.
        /// </summary>
        [DataMember(Order = 6)]
        public List<LabelInfo> Labels { get; set; } = new List<LabelInfo>();

        [DataMember(Order = 5)] public AlarmEntityInfo ItemInfo { get; set; }

        [DataMember(Order = 7)] public string EngineeringUnits { get; set; }

        [DataMember(Order = 8)] public Guid RuntimeId { get; set; }

        [DataMember(Order = 9)] public string GatewayName { get; set; }
    }
}
