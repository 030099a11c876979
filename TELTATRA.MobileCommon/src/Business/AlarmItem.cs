/*
 * Report entry for one alarm, adding condition info, state flags, actor and comment to the fields
 * it inherits from ReportItem.
 */
using System;
using System.Runtime.Serialization;
using TELTATRA.MobileCommon.Enumerations;

namespace TELTATRA.MobileCommon.Business
{
    [DataContract]
    public class AlarmItem : ReportItem
    {
        [DataMember]
        public ConditionInfo ConditionInfo { get; set; }
        [DataMember]
        public StateFlags State { get; set; }
        [DataMember]
        public string Actor { get; set; }
        [DataMember]
        public string Comment { get; set; }

        public AlarmItem()
        {
            // Sets the inherited Type, which is serialized as the JSON $type key, to this class's
            // assembly-qualified name.
            Type = "TELTATRA.MobileCommon.Business.AlarmItem, Mobile";
        }
    }
}
