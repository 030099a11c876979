/*
 * Report item for plain data, differing from ReportItem only by the Type name set in its
 * constructor.
 */
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class DataItem:ReportItem
    {
        public DataItem()
        {
            Type = "TELTATRA.MobileCommon.Business.DataItem, Mobile";
        }
    }
}
