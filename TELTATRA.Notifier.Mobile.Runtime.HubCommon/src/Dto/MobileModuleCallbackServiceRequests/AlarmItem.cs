/*
 * Report item for an alarm, adding condition, state flags, actor and comment to the members
 * inherited from ReportItem.
 */
using System.Runtime.Serialization;
using TELTATRA.BusinessCore.MessageData;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class AlarmItem:ReportItem
    {
        [DataMember(Order = 1)]
        public ConditionInfo ConditionInfo { get; set; }
        [DataMember(Order = 2)]
        public StateFlags State { get; set; }
        [DataMember(Order = 3)]
        public string Actor { get; set; }
        [DataMember(Order = 4)]
        public string Comment { get; set; }

        public AlarmItem()
        {
            // Sets the inherited Type to a name in "type, assembly" form whenever an instance is
            // built with new; it is what marks this ReportItem as an alarm item.
            Type = "TELTATRA.MobileCommon.Business.AlarmItem, Mobile";
        }
    }
}
