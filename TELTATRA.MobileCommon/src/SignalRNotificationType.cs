/*
 * Kinds of SignalR notifications, with explicit values from 0 to 9 that fix each member's number.
 */
namespace TELTATRA.MobileCommon
{
    public enum SignalRNotificationType
    {
        GeneralMessage = 0,
        AlarmPush = 1,
        AlarmExpiredPush = 2,
        AlarmRequestCompleted = 3,
        TeamUpdatedPush = 4,
        ReportPush = 5,
        ChatMessage = 6,
        GatewayNameUpdated = 7,
        RequestRefresh = 8,
        AckAsyncCompleted = 9
    }
}
