/*
 * Push kinds; where PushTopic has Team, this has Broadcast instead.
 */
namespace TELTATRA.MobileCommon.Enumerations
{
    public enum PushType
    {
        Unknown,
        Alarm,
        Report,
        Chat,
        Broadcast
    }
}
