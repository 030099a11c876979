/*
 * States a notification can be in. Unknown is the zero value and therefore the default.
 */
namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations
{
    public enum NotificationState
    {
        Unknown,
        Dispatched,
        PushError,
        SentToCloud,
        Pushed,
        Delivered,
        Downloaded,
        AckRequested,
        Acknowledged
    }
}
