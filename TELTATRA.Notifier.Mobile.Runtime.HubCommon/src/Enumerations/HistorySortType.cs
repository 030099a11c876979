/*
 * Sort orders: by time in either direction, or by tag, condition or severity.
 */
namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations
{
    public enum HistorySortType
    {
        TimeAsc,
        TimeDesc,
        Tag,
        Condition,
        Severity
    }
}
