/*
 * WCF contract that the mobile side calls back on. It covers acknowledgements, push confirmations
 * and sound registration, alarm queries, summaries and history, reports, do-not-disturb, unseen
 * badges, chat and participants, enablement and push format. Most reads wrap their data in
 * Response or GenericResult. PostMessage, RegisterSound and NotifySignalRClientMessageReceived
 * return a bare Task, so they send back no result.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using TELTATRA.BusinessCore.MessageData;
using TELTATRA.BusinessCore.MessageData.Requests;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.ServiceContracts
{
    [ServiceContract]
    public interface IMobileModuleCallbackService
    {
        /// <summary>
        /// A single AckRequest can produce several AckResponse entries, returned as a list.
        /// </summary>
        [OperationContract] Task<GenericResult<List<AckResponse>>> RequestAcknowledgement(AckRequest ackRequest);

        [OperationContract] Task NotifySignalRClientMessageReceived(SignalRPushConfirmation confirmation);

        [OperationContract] Task RegisterSound(SoundRegistration registration);

        /// <summary>
        /// Returns the AlarmRequest type it was given, wrapped in a Response. GetAlarmRequestResult
        /// later fetches an AlarmRequest again by its Guid request id.
        /// </summary>
        [OperationContract] Task<Response<AlarmRequest>> RequestAlarms(AlarmRequest alarmRequest);

        [OperationContract] Task<GenericResult<List<LabelInfo>>> GetUsersLabels(RequestParameter<string> userId);

        [OperationContract] Task<GenericResult<List<LabelInfo>>> GetAllLabels();

        [OperationContract] Task<Response<AlarmRequest>> GetAlarmRequestResult(RequestParameter<Guid> requestId);

        [OperationContract] Task<Response<List<AlarmEvent>>> GetRequestedAlarms(
            GetRequestedAlarmRequest getRequestedAlarmRequest);

        /// <summary>
        /// Both this method and CreateHistory return a SummaryDescription, whose Count is set apart
        /// from its Events.
        /// </summary>
        [OperationContract] Task<Response<SummaryDescription>> CreateSummary(CreateSummaryRequest createSummaryRequest);

        [OperationContract] Task<Response<List<AlarmEvent>>> GetAlarmSummary(
            GetAlarmSummaryRequest getAlarmSummaryRequest);

        [OperationContract] Task<Response<List<AlarmEvent>>> GetAlarmHistory(
            GetAlarmHistoryRequest getAlarmHistoryRequest);

        /// <summary>
        /// Report descriptions come wrapped in GenericResult, while GetReport wraps its Report in
        /// Response.
        /// </summary>
        [OperationContract] Task<GenericResult<List<ReportDescription>>> GetReportDescriptions(GetReportDescriptionsRequest getReportDescriptionsRequest);

        [OperationContract] Task<Response<Report>> GetReport(GetReportRequest getReportRequest);

        [OperationContract] Task<Response<AlarmEvent>> GetAlarm(GetAlarmRequest getAlarmRequest);

        [OperationContract]
        Task<Response<AlarmEvent>> GetLatestAlarm(GetLatestAlarmRequest getLatestAlarmRequest);

        [OperationContract] Task<GenericResult> SetDoNotDisturb(NotificationSettingRequest settingRequest);

        /// <summary>
        /// Looks up the setting by user id and returns the SilenceSetting, which carries any error
        /// as text.
        /// </summary>
        [OperationContract] Task<Response<SilenceSetting>> GetDoNotDisturb(RequestParameter<string> userId);

        /// <summary>
        /// Unseen alarms come back as a bool and unseen pushed reports as a Badge, matching the two
        /// flags on ReportDescription.
        /// </summary>
        [OperationContract] Task<Response<bool>> GetUnseenAlarms(RequestParameter<string> username);

        [OperationContract] Task<Response<Badge>> GetUnseenPushedReports(RequestParameter<string> username);

        [OperationContract] Task<Response<List<ParticipantStatus>>> GetParticipantStatus(RequestParameter<string> alarmLifetimeId);

        [OperationContract] Task<Response<DateTime>> GetContractExpiration();

        /// <summary>
        /// Messages are listed by a string channel id, and a single message is fetched by its Guid.
        /// </summary>
        [OperationContract] Task<Response<List<ChatMessage>>> GetMessages(RequestParameter<string> channelId);

        [OperationContract] Task<Response<ChatMessage>> GetMessage(RequestParameter<Guid> messageId);

        [OperationContract] Task PostMessage(ChatMessage message);

        [OperationContract] Task<Response<List<PushContact>>> GetParticipants(RequestParameter<string> channelId);

        /// <summary>
        /// Returns only a GenericResult, with no value on success.
        /// </summary>
        [OperationContract] Task<GenericResult> UpdateEnability(UpdateEnabilityRequest updateEnabilityRequest);

        [OperationContract] Task<Response<bool>> UpdatePushFormat(PushFormatSetting pushFormatSetting);
        
        [OperationContract] Task<Response<SummaryDescription>> CreateHistory(CreateHistoryRequest createHistoryRequest);

        [OperationContract] Task<Response<List<AlarmEvent>>> GetHistory(GetHistoryRequest getHistoryRequest);
    }
}
