/*
 * Alarm, report and history display targets for PushFormatSetting, numbered from 0.
 */
namespace TELTATRA.MobileCommon.Enumerations
{
    public enum DisplaySettingsType
    {
        AlarmDetails = 0,
        AlarmSummary,
        ReportSummary,
        ReportDataItemDetails,
        ReportAlarmItemDetails,
        HistoryDetails,
        HistorySummary
    }
}
