/*
 * Alarm states, from All (value 0) through states that combine active or inactive with acked or
 * unacked.
 */
namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations
{
    public enum AlarmState
    {
        All,
        Active,
        Inactive,
        Acked,
        Unacked,
        InactiveUnacked,
        ActiveUnacked,
        ActiveAcked
    }
}
