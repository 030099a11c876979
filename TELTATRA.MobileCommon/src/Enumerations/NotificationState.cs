/*
 * States recorded in NotificationUpdate; Unknown is 0 and therefore the default value.
 */
namespace TELTATRA.MobileCommon.Enumerations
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
