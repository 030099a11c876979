/*
 * Four report sizes, numbered Large as 0 through Normal as 3.
 */
namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests

{
    public enum ReportSize
    {
        Large,
        Medium,
        Small,
        Normal
    }
}
