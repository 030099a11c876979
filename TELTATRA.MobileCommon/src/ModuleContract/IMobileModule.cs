/*
 * Defines the WCF contracts for calls the mobile app makes to a runtime.
 * INotificationSettingCloudService covers tactics, connections, roles and schedules, and each of
 * its calls takes a userId. IMobileModule inherits those calls and adds alarms, acknowledgement,
 * summaries, history, reports, do-not-disturb, chat and push settings. Every operation returns a
 * Task, and many wrap their data in GenericResult so that a failure comes back as a value. Alarm
 * lists use two steps: a create or request call returns a descriptor, then paged calls take a Guid
 * id with a page size and a page number.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using TELTATRA.MobileCommon;
using TELTATRA.MobileCommon.Business;
using TELTATRA.MobileCommon.Business.Alarms;
using TELTATRA.MobileCommon.Business.History;
using TELTATRA.MobileCommon.Business.Settings;
using TELTATRA.MobileCommon.Dispatcher;
using TELTATRA.MobileCommon.Enumerations;
using TELTATRA.MobileCommon.SignalR;

namespace TELTATRA.Mobile.ModuleContract
{
    /// <summary>
    /// Notification tactic and connection calls that the mobile app makes through the relay.
    /// </summary>
    [ServiceContract]
    public interface INotificationSettingCloudService
    {
        [OperationContract] Task<GenericResult<List<BasicTacticDto>>> GetAllBasicTactics(string userId);
        [OperationContract] Task<GenericResult<List<KeyName>>> GetBasicTacticNames(string userId);
        [OperationContract] Task<GenericResult<BasicTacticDto>> GetBasicTactic(Guid id, string userId);
        [OperationContract] Task<GenericResult<List<GeneralConnectionDto>>> GetAllGeneralConnections(string userId);
        [OperationContract] Task<GenericResult<List<RoleDto>>> GetAllRoles(string userId);
        [OperationContract] Task<GenericResult<List<ScheduleDto>>> GetAllSchedule(string userId);
        /// <summary>
        /// Update and Add calls send the whole DTO, while Remove calls send only its Guid.
        /// </summary>
        [OperationContract] Task<GenericResult> UpdateBasicTactic(BasicTacticDto basicTactic, string userId);
        [OperationContract] Task<GenericResult> UpdateConnectionInfo(GeneralConnectionDto connection, string userId);
        [OperationContract] Task<GenericResult> AddBasicTactic(BasicTacticDto basicTactic, string userId);
        [OperationContract] Task<GenericResult> RemoveBasicTactic(Guid basicTacticId, string userId);
        [OperationContract] Task<GenericResult> AddConnectionInfo(GeneralConnectionDto connection, string userId);
        [OperationContract] Task<GenericResult> RemoveConnectionInfo(Guid connectionId, string userId);
    }

    /// <summary>
    /// The calls that the mobile app makes to a runtime through the relay.
    /// </summary>
    [ServiceContract]
    public interface IMobileModule : INotificationSettingCloudService
    {
        /// <summary>
        /// Acknowledges a batch. AckRequest lists the alarms as lifetime and runtime id pairs, and
        /// the reply is a single wrapped list of AckResponse.
        /// </summary>
        [OperationContract] Task<GenericResult<List<AckResponse>>> RequestAcknowledgement(AckRequest ackRequest);
        [OperationContract] Task NotifySignalRClientMessageReceived(SignalRPushConfirmation confirmation);
        [OperationContract] Task RegisterSound(SoundRegistration registration);
        /// <summary>
        /// Takes and returns an AlarmRequest, so the reply can carry progress fields such as Count
        /// and IsComplete. GetAlarmRequestResult reads it again by its Guid.
        /// </summary>
        [OperationContract] Task<AlarmRequest> RequestAlarms(AlarmRequest alarmRequest);
        [OperationContract] Task<GenericResult<List<LabelInfo>>> GetUsersLabels(string userId);
        [OperationContract] Task<GenericResult<List<LabelInfo>>> GetAllLabels();
        [OperationContract] Task<AlarmRequest> GetAlarmRequestResult(Guid requestId);
        /// <summary>
        /// Fetches the events of an earlier request by its id, one page at a time.
        /// </summary>
        [OperationContract] Task<List<AlarmEvent>> GetRequestedAlarms(Guid id, int pageSize, int page);
        /// <summary>
        /// includeDeletedSince is nullable, so a summary can be created with no deleted-alarm
        /// cut-off.
        /// </summary>
        [OperationContract] Task<SummaryDescription> CreateSummary(string userId, int pageSize, DateTime? includeDeletedSince);
        [OperationContract] Task<List<AlarmEvent>> GetAlarmSummary(Guid id, int pageSize, int page, string userId);
        [OperationContract] Task<List<AlarmEvent>> GetAlarmHistory(string userId, string alarmLifetimeId, int pageSize, int page);
        [OperationContract] Task<GenericResult<List<ReportDescription>>> GetReportDescriptions(int pageSize, int page, string userId);
        /// <summary>
        /// Both report calls send a TimeSpan timeout with the request, and GetReportV2 also adds a
        /// ReportSize.
        /// </summary>
        [OperationContract] Task<Report> GetReport(int reportNumber, string userId, TimeSpan timeout);
        [OperationContract] Task<Report> GetReportV2(int reportNumber, string userId, ReportSize reportSize, TimeSpan timeout);
        [OperationContract] Task<AlarmEvent> GetAlarm(Guid id, string userId, bool updateState);
        [OperationContract] Task<AlarmEvent> GetLatestAlarm(string alarmLifetimeId, string userId);
        [OperationContract] Task<GenericResult> SetDoNotDisturb(NotificationSettingRequest settingRequest);
        [OperationContract] Task<SilenceSetting> GetDoNotDisturb(string userId);
        /// <summary>
        /// These two calls take a username rather than a userId.
        /// </summary>
        [OperationContract] Task<bool> GetUnseenAlarms(string username);
        [OperationContract] Task<Badge> GetUnseenPushedReports(string username);
        [OperationContract] Task<List<ParticipantStatus>> GetParticipantStatus(string alarmLifetimeId);
        [OperationContract] Task<DateTime> GetContractExpiration();
        /// <summary>
        /// Chat calls address messages by channel id or by message Guid. PostMessage returns no
        /// result value.
        /// </summary>
        [OperationContract] Task<IEnumerable<ChatMessage>> GetMessages(string channelId);
        [OperationContract] Task<ChatMessage> GetMessage(Guid messageId);
        [OperationContract] Task PostMessage(ChatMessage message);
        [OperationContract] Task<List<PushContact>> GetParticipants(string channelId);
        /// <summary>
        /// UpdateEnability returns a GenericResult, while UpdatePushFormat returns only a bool.
        /// </summary>
        [OperationContract] Task<GenericResult> UpdateEnability(string userId, bool isEnable);
        [OperationContract] Task<bool> UpdatePushFormat(PushFormatSetting pushFormatSetting);
        /// <summary>
        /// CreateHistory mirrors CreateSummary but takes a HistoryQuery filter, and GetHistory
        /// pages through events by a history id.
        /// </summary>
        [OperationContract] Task<SummaryDescription> CreateHistory(string userId, int pageSize, HistoryQuery historyQuery);
        [OperationContract] Task<List<AlarmEvent>> GetHistory(Guid historyId, int pageSize, int page, string userId);
    }
}
