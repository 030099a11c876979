/*
 * Key names and category names for Apple push notification payloads. They cover the standard aps
 * dictionary (alert, title, body, sound, thread-id, category) and custom keys that sit next to it.
 * Those custom keys carry alarm, report, chat and broadcast ids, unseen markers and the runtime
 * id.
 */
namespace TELTATRA.MobileCommon
{
    public static class APNConsts
    {
        /// <summary>
        /// Same value as FCMConsts.RuntimeId, so both push channels carry the runtime id under one
        /// key.
        /// </summary>
        public const string RuntimeId = "teltatra_system_id";
        public const string AlarmCategory = "alarm_category";
        public const string AckableAlarmCategory = "ackable_alarm_category";
        public const string ChatCategory = "chat_msg_category";
        public const string ReportCategory = "report_category";
        public const string BroadcastCategory = "broadcast_category";


        //For broadcast
        public const string BroadcastAlarms = "broadcast_alarms";
        public const string BroadcastReports = "broadcast_reports";
        public const string BroadcastChats = "broadcast_chats";

        /// <summary>
        /// mutable-content and content-available are flags that Apple's aps format defines itself,
        /// unlike most keys further down.
        /// </summary>
        public const string MutableContent = "mutable-content";
        public const string AckIdentifier = "ack";
        public const string ChatIdentifier = "send_chat";
        public const string Aps = "aps";
        public const string Dto = "data-object";
        public const string ContentAvailable = "content-available";

        public const string Category = "category";
        public const string Alert = "alert";
        public const string Title = "title";
        public const string Body = "body";
        /// <summary>
        /// The unseen keys use hyphens, while the FCMConsts counterparts use underscores, so each
        /// channel must read its own constant.
        /// </summary>
        public const string UnseenAlarm = "alarm-hasUnseen";
        public const string UnseenReport = "report-hasUnseen";
        public const string UnseenReportDate = "report-hasUnseenDate";
        public const string BroadcastBadge = "broadcast-badge";
        public const string Sound = "sound";
        public const string ThreadId = "thread-id";
        public const string AlarmId = "alarm-id";
        public const string SourceName = "source-name";
        public const string SourceType = "source-type";
        public const string SubSystem = "sub-system";
        public const string AlarmRecordId = "alarm-record-id";
        public const string AlarmLifetimeId = "alarm-lifetime-id";
        public const string MessageId = "message-id";
        public const string ChannelId = "channel-id";
        public const string ReportNumber = "report-number";
        public const string AlarmInfo = "alarm-info";


    }
}
