/*
 * Report entry for a data value; its constructor sets the inherited $type name.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.MobileCommon.Business
{
    [DataContract]
    public class DataItem : ReportItem
    {
        public DataItem()
        {
            Type = "TELTATRA.MobileCommon.Business.DataItem, Mobile";
        }
    }
}
