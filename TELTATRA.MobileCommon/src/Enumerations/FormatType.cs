/*
 * Summary or detail formats for alarms and reports, numbered from 0.
 */
namespace TELTATRA.MobileCommon.Enumerations
{
    public enum FormatType
    {
        AlarmSummary = 0,
        AlarmDetail,
        ReportSummary,
        ReportDetail
    }
}
