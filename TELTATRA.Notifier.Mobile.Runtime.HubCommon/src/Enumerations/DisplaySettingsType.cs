/*
 * Kinds of display settings, each covering an alarm, report or history view in detail or summary
 * form.
 */
namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations
{
    public enum DisplaySettingsType
    {
        AlarmDetails,
        AlarmSummary,
        ReportSummary,
        ReportDataItemDetails,
        ReportAlarmItemDetails,
        HistoryDetails,
        HistorySummary
    }
}
