/*
 * Data contract type with no members and only an empty constructor.
 */
using System.Runtime.Serialization;

namespace TELTATRA.MobileCommon.Business.Alarms
{
    [DataContract]
    public class LiteAlarmObject
    {
        public LiteAlarmObject()
        {
        }
    }
}
