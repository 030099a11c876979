/*
 * Topics used by SoundRegistration; Unknown is 0 and therefore the default.
 */
namespace TELTATRA.MobileCommon.Enumerations
{
    public enum PushTopic
    {
        Unknown,
        Alarm,
        Report,
        Chat,
        Team
    }
}
