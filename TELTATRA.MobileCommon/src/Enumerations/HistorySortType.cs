/*
 * Sort orders for HistoryQuery; TimeAsc is 0 and therefore the default.
 */
namespace TELTATRA.MobileCommon.Enumerations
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
