/*
 * Key names for Firebase Cloud Messaging payloads. They carry alarm state and ids, unseen markers,
 * report, chat and runtime fields, plus section names such as notification, android, adm and data,
 * and message fields such as title, body and ttl.
 */
namespace TELTATRA.MobileCommon
{
    public static class FCMConsts
    {
        public const string AlarmId = "alarm_id";
        public const string AckComment = "ack_comment";
        public const string AlarmEvent = "alarm_event";
        public const string IsActive = "is_active";
        public const string IsAcked = "is_acked";
        public const string PushType = "push_type";
        /// <summary>
        /// Unlike the underscore keys around it, this one uses hyphens and has the same value as
        /// APNConsts.AlarmRecordId.
        /// </summary>
        public const string AlarmRecordId = "alarm-record-id";
        public const string UniqueAlarmId = "unique_alarm_id";
        public const string AlarmBadge = "alarm_badge";
        public const string UnseenAlarm = "alarm_unseen";
        public const string UnseenReport = "report_unseen";
        public const string UnseenReportDate = "report_unseenDate";
        public const string ReportNumber = "report_number";
        public const string ReportTitle = "report_title";
        public const string ChatMessageId = "message_id";
        public const string ChatChannelId = "channel_id";
        public const string ChatMessage = "chat_message";
        public const string TagName = "tag_name";
        /// <summary>
        /// Same value as APNConsts.RuntimeId, so both channels carry the runtime id under one key.
        /// </summary>
        public const string RuntimeId = "teltatra_system_id";
        public const string Notification = "notification";
        /// <summary>
        /// Camel case, unlike the snake case keys around it.
        /// </summary>
        public const string PushTopic = "pushTopic";
        public const string Priority = "priority";
        public const string Android = "android";
        public const string TimeToLive = "ttl";
        public const string MessageTitle = "title";
        public const string MessageDescription = "description";
        public const string CustomContent = "custom_content";
        public const string NotificationBuilderId = "notification_builder_id";
        public const string MessageBody = "body";
        public const string Adm = "adm";
        public const string Data = "data";
    }
}
