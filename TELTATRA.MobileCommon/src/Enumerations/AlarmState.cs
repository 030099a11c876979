/*
 * Alarm state filter values; All is 0, and the combined states come after the single ones.
 */
namespace TELTATRA.MobileCommon.Enumerations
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
