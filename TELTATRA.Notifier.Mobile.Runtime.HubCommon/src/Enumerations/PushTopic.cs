/*
 * Topics a push can belong to. Unknown is the default at value 0.
 */
namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations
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
