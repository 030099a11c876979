/*
 * Routes requests arriving at this WCF service back to one runtime over a callback channel. Each
 * public method converts its hub-side DTOs into the contract types of one of two callback services
 * and converts the reply back. CallDispatcher targets INotificationSettingCallbackService and
 * CallMobile targets IMobileModuleCallbackService. Both helpers end in a CallRuntime overload,
 * which reads the target runtime's id from the incoming "RuntimeId" message header, asks
 * ChannelProvider for a client bound to that runtime, and throws if either step fails. The service
 * runs as one instance with concurrent dispatch, so every call shares the same ChannelProvider and
 * Logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Threading.Tasks;
using TELTATRA.BusinessCore.Helpers;
using TELTATRA.BusinessCore.Interfaces;
using TELTATRA.Mobile.ModuleContract;
using TELTATRA.MobileCommon;
using TELTATRA.MobileCommon.Business;
using TELTATRA.MobileCommon.Business.Alarms;
using TELTATRA.MobileCommon.Business.History;
using TELTATRA.MobileCommon.Business.Settings;
using TELTATRA.MobileCommon.Contracts;
using TELTATRA.MobileCommon.Dispatcher;
using TELTATRA.MobileCommon.Enumerations;
using TELTATRA.MobileCommon.SignalR;
using TELTATRA.Notifier.Mobile.Runtime.Hub.Interfaces;
using TELTATRA.Notifier.Mobile.Runtime.Hub.WcfServiceExtensions;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.ServiceContracts;

namespace TELTATRA.Notifier.Mobile.Runtime.Hub.Services
{
    /// <summary>
    /// InstanceContextMode.Single with ConcurrencyMode.Multiple means one object serves all
    /// requests and may run several operations at once. Any state added to this class is therefore
    /// shared across concurrent calls and must tolerate parallel access.
    /// </summary>
    [ServiceErrorHandlerBehaviour]
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class CloudToRuntimeRouterService : IMobileModule, INotificationSettingCloudService
    {
        /// <summary>
        /// Source of per-runtime service clients used by every CallRuntime overload. It defaults to
        /// SiteManager.Singleton and is settable so another provider can be assigned. Because the
        /// instance is shared, a replacement takes effect for all later calls.
        /// </summary>
        public IChannelProvider ChannelProvider { get; set; } = SiteManager.Singleton;
        public ILogger Logger { get; set; } = new RuntimeLogger();

        /// <summary>
        /// Dispatcher replies carry a Response payload plus the RuntimeId and GatewayName of the
        /// answering runtime. The converter copies both onto the converted result so callers can
        /// tell which runtime answered. Succeeded and Error are filled in by CallRuntime, not here.
        /// </summary>
        public async Task<GenericResult<List<BasicTacticDto>>> GetAllBasicTactics(string userId)
        {
            return await CallDispatcher(service => service.GetAllBasicTactics(userId), response =>
            {
                var result = response.Result.Response.Convert<List<BasicTacticDto>>();
                result.SetRuntimeInfo(response.Result.RuntimeId, response.Result.GatewayName);
                return result;
            }).ConfigureAwait(false);
        }


        /// <summary>
        /// Same pattern as GetAllBasicTactics: convert the dispatcher Response to key/name pairs,
        /// then stamp runtime id and gateway name.
        /// </summary>
        public async Task<GenericResult<List<KeyName>>> GetBasicTacticNames(string userId)
        {

            return await CallDispatcher(service => service.GetBasicTacticNames(userId), 
                response =>
                {
                   
                    var result = response.Result.Response.Convert<List<KeyName>>();
                    result.SetRuntimeInfo(response.Result.RuntimeId, response.Result.GatewayName);
                    return result;
                }).ConfigureAwait(false);

           
        }

        /// <summary>
        /// The id travels inside a MobileRequest together with the user id rather than as a
        /// separate argument.
        /// </summary>
        public async Task<GenericResult<BasicTacticDto>> GetBasicTactic(Guid id, string userId)
        {

            return await CallDispatcher(service => service.GetBasicTactic(new MobileRequest<Guid>(userId, id)),
                response =>
                {

                    var result = response.Result.Response.Convert<BasicTacticDto>();
                    result.SetRuntimeInfo(response.Result.RuntimeId, response.Result.GatewayName);
                    return result;
                }).ConfigureAwait(false);


        }

        /// <summary>
        /// Returns the runtime's general connections, converted and stamped with runtime info like
        /// the other dispatcher reads.
        /// </summary>
        public async Task<GenericResult<List<GeneralConnectionDto>>> GetAllGeneralConnections(string userId)
        {
            return await CallDispatcher(service => service.GetAllGeneralConnections(userId),
                response =>
                {
                    var result = response.Result.Response.Convert<List<GeneralConnectionDto>>();
                    result.SetRuntimeInfo(response.Result.RuntimeId, response.Result.GatewayName);
                    return result;
                }).ConfigureAwait(false);
        }

        /// <summary>
        /// Same converter pattern as the other dispatcher reads, for roles.
        /// </summary>
        public async Task<GenericResult<List<RoleDto>>> GetAllRoles(string userId)
        {
            return await CallDispatcher(service => service.GetAllRoles(userId),
             response =>
             {
                 var result = response.Result.Response.Convert<List<RoleDto>>();
                 result.SetRuntimeInfo(response.Result.RuntimeId, response.Result.GatewayName);
                 return result;
             }).ConfigureAwait(false);
        }

        /// <summary>
        /// Same converter pattern as the other dispatcher reads, for schedules.
        /// </summary>
        public async Task<GenericResult<List<ScheduleDto>>> GetAllSchedule(string userId)
        {
           
            return await CallDispatcher(service => service.GetAllSchedule(userId),
             response =>
             {
                 var result = response.Result.Response.Convert<List<ScheduleDto>>();
                 result.SetRuntimeInfo(response.Result.RuntimeId, response.Result.GatewayName);
                 return result;
             }).ConfigureAwait(false);
        }

        /// <summary>
        /// Write operations use the single-argument CallDispatcher. Only Succeeded and Error of the
        /// runtime's reply are kept, so no runtime id or gateway name is attached. The DTO is first
        /// converted to the dispatcher contract's BasicTacticDto and wrapped with the user id.
        /// </summary>
        public async Task<GenericResult> UpdateBasicTactic(BasicTacticDto basicTactic, string userId)
        {
            return await CallDispatcher(service => service.UpdateBasicTactic(new MobileRequest<Dispatcher.Contracts.NotificationSettings.BasicTacticDto>(userId
                , basicTactic.Convert<Dispatcher.Contracts.NotificationSettings.BasicTacticDto>()))).

                ConfigureAwait(false);
        }

        /// <summary>
        /// Connection DTOs are converted to the BusinessCore contract type before being sent,
        /// unlike basic tactics, which use the dispatcher contract namespace.
        /// </summary>
        public async Task<GenericResult> UpdateConnectionInfo(GeneralConnectionDto connection, string userId)
        {
            return await CallDispatcher(service => service.UpdateConnectionInfo(new MobileRequest<BusinessCore.DTOs.GeneralConnectionDto>(userId
                , connection.Convert<BusinessCore.DTOs.GeneralConnectionDto>()))).

                ConfigureAwait(false);
        }

        /// <summary>
        /// Mirrors UpdateBasicTactic, calling the add operation instead.
        /// </summary>
        public async Task<GenericResult> AddBasicTactic(BasicTacticDto basicTactic, string userId)
        {
            return await CallDispatcher(service => service.AddBasicTactic(new MobileRequest<Dispatcher.Contracts.NotificationSettings.BasicTacticDto>(userId
                , basicTactic.Convert<Dispatcher.Contracts.NotificationSettings.BasicTacticDto>()))).

                ConfigureAwait(false);
        }

        /// <summary>
        /// Removal sends only the id and user id, so no DTO conversion is needed.
        /// </summary>
        public async Task<GenericResult> RemoveBasicTactic(Guid basicTacticId, string userId)
        {
            return await CallDispatcher(service => service.RemoveBasicTactic(new MobileRequest<Guid>(userId ,basicTacticId))).

                ConfigureAwait(false);
        }

        /// <summary>
        /// Mirrors UpdateConnectionInfo, calling the add operation instead.
        /// </summary>
        public async Task<GenericResult> AddConnectionInfo(GeneralConnectionDto connection, string userId)
        {
            return await CallDispatcher(service => service.AddConnectionInfo(new MobileRequest<BusinessCore.DTOs.GeneralConnectionDto>(userId
                , connection.Convert<BusinessCore.DTOs.GeneralConnectionDto>()))).

                ConfigureAwait(false);
        }

        /// <summary>
        /// Mirrors RemoveBasicTactic for connections.
        /// </summary>
        public async Task<GenericResult> RemoveConnectionInfo(Guid connectionId, string userId)
        {
            return await CallDispatcher(service => service.RemoveConnectionInfo(new MobileRequest<Guid>(userId, connectionId))).

                ConfigureAwait(false);
        }

        /// <summary>
        /// Uses the converting CallMobile overload. The returned GenericResult takes Succeeded and
        /// Error from the runtime's reply, and its Result is the reply's payload converted to
        /// AckResponse items.
        /// </summary>
        public async Task<GenericResult<List<AckResponse>>> RequestAcknowledgement(AckRequest ackRequest)
        {

            return await CallMobile(service => service.RequestAcknowledgement(ackRequest.Convert<Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.AckRequest>())
            , data =>
            {
                // CallRuntime runs this converter whether or not the reply succeeded, so it sees
                // the reply's Result as delivered even on failure.
                return data.Result.Convert<List<AckResponse>>();
            }
            ).ConfigureAwait(false);
        }

        /// <summary>
        /// Fire-and-forget style call with no return value. The returned Task completes when the
        /// runtime call completes, and channel failures surface as exceptions from CallRuntime.
        /// </summary>
        public async Task NotifySignalRClientMessageReceived(SignalRPushConfirmation confirmation)
        {
             await CallMobile(service => service.NotifySignalRClientMessageReceived( confirmation.Convert<Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.SignalRPushConfirmation>()))
            .ConfigureAwait(false);
        }

        /// <summary>
        /// Same no-result pattern as NotifySignalRClientMessageReceived.
        /// </summary>
        public async Task RegisterSound(SoundRegistration registration)
        {
             await CallMobile(service => service.RegisterSound(registration.Convert<Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.SoundRegistration>()))
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Here the whole service reply is awaited and only its Result is converted back to the
        /// hub's AlarmRequest. The reply's success flag is not examined on this path.
        /// </summary>
        public async Task<AlarmRequest> RequestAlarms(AlarmRequest alarmRequest)
        {
            return (await CallMobile(service => service.RequestAlarms(alarmRequest.Convert<Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.AlarmRequest>()))
                .ConfigureAwait(false)).Result.Convert<AlarmRequest>();
        }

        /// <summary>
        /// Label lists are wrapped in a GenericResult carrying the runtime's Succeeded and Error.
        /// </summary>
        public async Task<GenericResult<List<LabelInfo>>> GetUsersLabels(string userId)
        {
            return await CallMobile(service => service.GetUsersLabels(userId),
                data => { return data.Result.Convert<List<LabelInfo>>(); }).ConfigureAwait(false);
        }

        /// <summary>
        /// Same as GetUsersLabels but with no user filter argument.
        /// </summary>
        public async Task<GenericResult<List<LabelInfo>>> GetAllLabels()
        {
            return await CallMobile(service => service.GetAllLabels(),
                data => { return data.Result.Convert<List<LabelInfo>>(); }).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads back the outcome of a previous alarm request by its id. Only the reply's Result is
        /// converted.
        /// </summary>
        public async Task<AlarmRequest> GetAlarmRequestResult(Guid requestId)
        {
            return (await CallMobile(service => service.GetAlarmRequestResult(requestId))
                .ConfigureAwait(false)).Result.Convert<AlarmRequest>();
        }

        /// <summary>
        /// Paging values are passed through unchanged inside GetRequestedAlarmRequest. No bounds
        /// are checked on this side.
        /// </summary>
        public async Task<List<AlarmEvent>> GetRequestedAlarms(Guid id, int pageSize, int page)
        {
            return (await CallMobile(service => service.GetRequestedAlarms(new Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.GetRequestedAlarmRequest(id, pageSize, page)))
                .ConfigureAwait(false)).Result.Convert<List<AlarmEvent>>();
        }

        /// <summary>
        /// Builds a summary on the runtime. A null includeDeletedSince is forwarded as null inside
        /// the request.
        /// </summary>
        public async Task<SummaryDescription> CreateSummary(string userId, int pageSize, DateTime? includeDeletedSince)
        {
            return (await CallMobile(service => service.CreateSummary(new Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.CreateSummaryRequest(userId, pageSize, includeDeletedSince))).ConfigureAwait(false)).Result.Convert<SummaryDescription>();
        }

        /// <summary>
        /// Pages through a summary previously created by CreateSummary, identified by its id.
        /// </summary>
        public async Task<List<AlarmEvent>> GetAlarmSummary(Guid id, int pageSize, int page, string userId)
        {
            return (await CallMobile(service => service.GetAlarmSummary(new Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.GetAlarmSummaryRequest(id, pageSize, page, userId))).ConfigureAwait(false)).Result.Convert<List<AlarmEvent>>();
        }
        /// <summary>
        /// Gets the alarm history.
        /// </summary>
        /// <param name="userId">Get the alarms and events that the user could see.</param>
        /// <param name="alarmLifetimeId">Optionally specify an alarm lifetime identifier. This will return all the associated
        /// events for a single alarm identifier.</param>
        /// <param name="pageSize">The maximum amount of events to return.</param>
        /// <param name="page">The page number.</param>
        public async Task<List<AlarmEvent>> GetAlarmHistory(string userId, string alarmLifetimeId, int pageSize, int page)
        {
            // alarmLifetimeId is forwarded as given inside the request, and the reply's Result is
            // converted to hub AlarmEvent objects.
            return (await CallMobile(service => service.GetAlarmHistory(new Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.GetAlarmHistoryRequest(userId, alarmLifetimeId, pageSize, page))).ConfigureAwait(false)).Result.Convert<List<AlarmEvent>>();
        }

        /// <summary>
        /// The request object takes pageSize, page and userId in that order, matching this method's
        /// parameters.
        /// </summary>
        public async Task<GenericResult<List<ReportDescription>>> GetReportDescriptions(int pageSize, int page, string userId)
        {
            return await CallMobile(service => service.GetReportDescriptions(new Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.GetReportDescriptionsRequest(pageSize, page, userId)),
                data => { return data.Result.Convert<List<ReportDescription>>(); }).ConfigureAwait(false);
        }

        /// <summary>
        /// Kept as a shorthand that always requests a Normal-sized report through GetReportV2.
        /// </summary>
        public Task<MobileCommon.Business.Report> GetReport(int reportNumber, string userId, TimeSpan timeout)
        {
            return GetReportV2(reportNumber, userId, ReportSize.Normal, timeout);
        }

        /// <summary>
        /// Fetches a report from the runtime and rebuilds it field by field as a hub Report. The
        /// size enum is mapped with GetReportSize and the timeout is passed through in the request.
        /// </summary>
        public async Task<MobileCommon.Business.Report> GetReportV2(int reportNumber, string userId, ReportSize reportSize, TimeSpan timeout)
        {
            // The reply's Result is the runtime-side report. Its Succeeded flag is not consulted;
            // the GenericResult values inside the report are copied instead.
            var report = (await CallMobile(
                service => service.GetReport(new Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.GetReportRequest(reportNumber, userId, GetReportSize(reportSize), timeout))
            ).ConfigureAwait(false)).Result;

                // Scalar fields are copied directly and the two GenericResult values are rebuilt
                // from their Succeeded and Error. A null Attachments list becomes an empty list.
                // Items starts empty and is filled below, so a report with null Items still
                // returns a non-null empty list.
                var convertedReport = new MobileCommon.Business.Report()
                {
                    Attachments = report.Attachments == null ? new List<AttachmentInfo>() : report.Attachments.Convert<List<AttachmentInfo>>(),
                    Description = report.Description,
                    GatewayName = report.GatewayName,
                    GenericResult = new MobileCommon.GenericResult(report.GenericResult.Succeeded, report.GenericResult.Error),
                    Items = new List<ReportItem>(),
                    Name = report.Name,
                    Number = report.Number,
                    RuntimeId = report.RuntimeId,
                    TotalItems = report.TotalItems,
                    GenericResultForAdvanced = new MobileCommon.GenericResult(report.GenericResultForAdvanced.Succeeded, report.GenericResultForAdvanced.Error),
                    IsAdvancedReport = report.IsAdvancedReport,
                    AdvancedReport = report.AdvancedReport
                };
                // Nothing to convert, so the report is returned with an empty Items list.
                if (report.Items == null)
                {
                    return convertedReport;
                }
            // Items are polymorphic, so each one is converted according to its runtime type.
            foreach (var item in report.Items)
            {
                // Pattern matching on the concrete item type picks the matching hub type. An item
                // of any type other than AlarmItem or DataItem matches no case and is not added.
                switch (item)
                {
                    // AlarmItem maps to the hub AlarmItem.
                    case Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.AlarmItem alarm:
                        convertedReport.Items.Add(alarm.Convert<MobileCommon.Business.AlarmItem>());
                        break;
                    // DataItem maps to the hub DataItem.
                    case Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.DataItem data:
                        convertedReport.Items.Add(data.Convert<MobileCommon.Business.DataItem>());
                        break;
                }
            }

            return convertedReport;
        }

        /// <summary>
        /// The updateState flag is passed to the runtime as part of GetAlarmRequest. What it
        /// changes is decided by the runtime.
        /// </summary>
        public async Task<AlarmEvent> GetAlarm(Guid id, string userId, bool updateState)
        {
            return (await CallMobile(service => service.GetAlarm(new Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.GetAlarmRequest(id, userId, updateState))).ConfigureAwait(false)).Result.Convert<AlarmEvent>();
        }

        /// <summary>
        /// Gets the latest alarm for a given alarm lifetime identifier and user.
        /// </summary>
        /// <param name="alarmLifetimeId">The alarm lifetime identifier of the alarm.</param>
        /// <param name="userId">Get the latest alarm event that the user could see.</param>
        public async Task<AlarmEvent> GetLatestAlarm(string alarmLifetimeId, string userId)
        {
            // The request carries the lifetime id and user id, and the reply's Result is converted
            // to one hub AlarmEvent.
            return (await CallMobile(service => service.GetLatestAlarm(new Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.GetLatestAlarmRequest(alarmLifetimeId, userId))).ConfigureAwait(false)).Result.Convert<AlarmEvent>();
        }

        public async Task<GenericResult> SetDoNotDisturb(NotificationSettingRequest settingRequest)
        {
            // The single-argument, non-generic CallMobile overload is chosen here, so the result
            // is a new GenericResult built from the reply's Succeeded and Error.
            return await CallMobile(service => service.SetDoNotDisturb(
                settingRequest.Convert<Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.NotificationSettingRequest>())
            ).ConfigureAwait(false);
        }

        public async Task<SilenceSetting> GetDoNotDisturb(string userId)
        {
            // Returns the runtime's do-not-disturb setting converted to the hub SilenceSetting.
            return (await CallMobile(service => service.GetDoNotDisturb(userId)).ConfigureAwait(false)).Result.Convert<SilenceSetting>();
        }

        public async Task<bool> GetUnseenAlarms(string username)
        {
            // The reply's Result is already a bool, so it is returned without conversion.
            return (await CallMobile(service => service.GetUnseenAlarms(username)).ConfigureAwait(false)).Result;
        }

        public async Task<Badge> GetUnseenPushedReports(string username)
        {
            // Unseen pushed-report counts come back as a Badge after conversion.
            return (await CallMobile(service => service.GetUnseenPushedReports(username)).ConfigureAwait(false)).Result.Convert<Badge>();
        }

        public async Task<List<ParticipantStatus>> GetParticipantStatus(string alarmLifetimeId)
        {
            // Participant statuses are looked up by the alarm lifetime id.
            return (await CallMobile(service => service.GetParticipantStatus(alarmLifetimeId)).ConfigureAwait(false)).Result.Convert<List<ParticipantStatus>>();
        }

        public async Task<DateTime> GetContractExpiration()
        {
            // The expiration DateTime is returned directly from the reply's Result.
            return (await CallMobile(service => service.GetContractExpiration()).ConfigureAwait(false)).Result;
        }

        public async Task<IEnumerable<ChatMessage>> GetMessages(string channelId)
        {
            // The converted list is returned as an IEnumerable of hub ChatMessage objects.
            return (await CallMobile(service => service.GetMessages(channelId)).ConfigureAwait(false)).Result.Convert<List<ChatMessage>>();
        }

        public async Task<ChatMessage> GetMessage(Guid messageId)
        {
            // Fetches one chat message by id and converts it to the hub type.
            return (await CallMobile(service => service.GetMessage(messageId)).ConfigureAwait(false)).Result.Convert<ChatMessage>();
        }

        public async Task PostMessage(ChatMessage message)
        {
            // The message is converted to the callback contract's ChatMessage before posting. No
            // result is returned.
            await CallMobile(service => service.PostMessage(message.Convert<Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.ChatMessage>())).ConfigureAwait(false);
        }
        /// <summary>
        /// Participants of a channel are converted to the MobileCommon PushContact list.
        /// </summary>
        public async Task<List<MobileCommon.PushContact>> GetParticipants(string channelId)
        {
            return (await CallMobile(service => service.GetParticipants(channelId)).ConfigureAwait(false)).Result.Convert<List<MobileCommon.PushContact>>();
        }
        /// <summary>
        /// The user id and flag are packed into UpdateEnabilityRequest. The runtime's Succeeded and
        /// Error come back as a new GenericResult.
        /// </summary>
        public async Task<GenericResult> UpdateEnability(string userId, bool isEnable)
        {
           

            return await CallMobile(service => service.UpdateEnability(new Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.UpdateEnabilityRequest(userId, isEnable))).
                ConfigureAwait(false);
        }

        public async Task<bool> UpdatePushFormat(PushFormatSetting pushFormatSetting)
        {
            // The reply's Result is returned as the bool answer without conversion.
            return (await CallMobile(service => service.UpdatePushFormat(pushFormatSetting.Convert<Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.PushFormatSetting>())).ConfigureAwait(false)).Result;
        }

        public async Task<SummaryDescription> CreateHistory(string userId, int pageSize, HistoryQuery historyQuery)
        {
            // The history query is converted to the callback contract type and sent with userId
            // and pageSize. The returned SummaryDescription identifies the history set read later
            // by GetHistory.
            return (await CallMobile(service => service.CreateHistory(new
                Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.CreateHistoryRequest(userId, pageSize, historyQuery.Convert<Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.HistoryQuery>()))).ConfigureAwait(false)).Result.Convert<SummaryDescription>();
        }

        /// <summary>
        /// Gets the remote alarms.
        /// </summary>
        /// <param name="historyId">The identifier of a previously created history set</param>
        /// <param name="pageSize">The maximum amount of events to return.</param>
        /// <param name="page">The page number.</param>
        /// <param name="userId">Get the alarms and events that the user could see.</param>
        public async Task<List<AlarmEvent>> GetHistory(Guid historyId, int pageSize, int page, string userId)
        {
            // The history id comes from a SummaryDescription returned by CreateHistory.
            return (await CallMobile(service => service.GetHistory(new Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.GetHistoryRequest(historyId, pageSize, page, userId))).ConfigureAwait(false)).Result.Convert<List<AlarmEvent>>();
        }

        /// <summary>
        /// Identifies which runtime the current WCF request is for by reading the "RuntimeId"
        /// header, with an empty namespace, from the current operation's incoming message. It reads
        /// OperationContext.Current, and each CallRuntime overload calls it before its first await.
        /// </summary>
        private static Guid GetRuntimeId()
        {
            var headers = OperationContext.Current.IncomingMessageHeaders;
            // FindHeader returns a negative index when the header is absent. Guid.Empty is then
            // returned as the "no runtime" marker, because GetHeader would throw instead.
            if (headers.FindHeader("RuntimeId", string.Empty) < 0)
            {
                return Guid.Empty;
            }

            return headers.GetHeader<Guid>("RuntimeId", string.Empty);
        }

        /// <summary>
        /// Converting variant: it resolves the runtime, obtains a client of TService for it, and
        /// invokes the call. It then returns a hub GenericResult whose Succeeded and Error come
        /// from the service reply and whose Result is produced by convert.
        /// </summary>
        private async Task<GenericResult<TResponse>> CallRuntime<TService, TServiceResponse, TResponse>(Func<TService, Task<BusinessCore.MessageData.GenericResult<TServiceResponse>>> call,
            Func<BusinessCore.MessageData.GenericResult<TServiceResponse>, TResponse> convert) where TService : class
        {
            // A missing header yields Guid.Empty, which is treated as "no target runtime" and ends
            // the call with an exception.
            var runtimeId = GetRuntimeId();
            if (runtimeId == Guid.Empty)
            {
                throw new Exception($"Unable to get a callback channel to communicate with runtime {runtimeId}");
            }
            // ChannelProvider returns a result wrapper instead of throwing. Its Error text is
            // included in the exception message below.
            var channelResult = await ChannelProvider.GetServiceClient<TService>(runtimeId).ConfigureAwait(false);

            if (!channelResult.Succeeded)
            {
                throw new Exception($"Unable to get a callback channel to communicate with runtime {runtimeId}: {channelResult.Error}");
            }

            // The service call runs only after a channel has been obtained. Exceptions thrown by
            // the call itself propagate unchanged.
            var result = await call.Invoke(channelResult.Result).ConfigureAwait(false);

            // convert is invoked unconditionally, even when result.Succeeded is false, so every
            // converter must cope with a failed reply.
            var response = new GenericResult<TResponse>(result.Succeeded, result.Error)
            {
                Result =
                    convert.Invoke(result)
            };
            return response;
        }

        /// <summary>
        /// Non-generic variant for operations whose reply carries only a success flag and error. It
        /// rebuilds a hub GenericResult from those two values.
        /// </summary>
        private async Task<GenericResult> CallRuntime<TService>(Func<TService, Task<BusinessCore.MessageData.GenericResult>> call) where TService : class
        {
            var runtimeId = GetRuntimeId();
            if (runtimeId == Guid.Empty)
            {
                throw new Exception($"Unable to get a callback channel to communicate with runtime {runtimeId}");
            }
            var channelResult = await ChannelProvider.GetServiceClient<TService>(runtimeId).ConfigureAwait(false);

            if (!channelResult.Succeeded)
            {
                throw new Exception($"Unable to get a callback channel to communicate with runtime {runtimeId}: {channelResult.Error}");
            }

            var result = await call.Invoke(channelResult.Result).ConfigureAwait(false);

            return new GenericResult(result.Succeeded, result.Error);
        }

        /// <summary>
        /// Pass-through variant: it returns the service reply exactly as received. Callers then
        /// read its Result themselves without any success check here.
        /// </summary>
        private async Task<TResponse> CallRuntime<TService, TResponse>(Func<TService, Task<TResponse>> call) where TService : class
        {
            var runtimeId = GetRuntimeId();
            if (runtimeId == Guid.Empty)
            {
                throw new Exception($"Unable to get a callback channel to communicate with runtime {runtimeId}");
            }
            var channelResult = await ChannelProvider.GetServiceClient<TService>(runtimeId).ConfigureAwait(false);

            if (!channelResult.Succeeded)
            {
                throw new Exception($"Unable to get a callback channel to communicate with runtime {runtimeId}: {channelResult.Error}");
            }

            var result = await call.Invoke(channelResult.Result).ConfigureAwait(false);

            return result;
        }

        /// <summary>
        /// No-result variant: it only awaits the service call after the same runtime and channel
        /// checks.
        /// </summary>
        private async Task CallRuntime<TService>(Func<TService, Task> call) where TService : class
        {
            var runtimeId = GetRuntimeId();
            if (runtimeId == Guid.Empty)
            {
                throw new Exception($"Unable to get a callback channel to communicate with runtime {runtimeId}");
            }
            var channelResult = await ChannelProvider.GetServiceClient<TService>(runtimeId).ConfigureAwait(false);

            if (!channelResult.Succeeded)
            {
                throw new Exception($"Unable to get a callback channel to communicate with runtime {runtimeId}: {channelResult.Error}");
            }

            await call.Invoke(channelResult.Result).ConfigureAwait(false);

        }

        /// <summary>
        /// Fixes TService to INotificationSettingCallbackService so the lambdas in the
        /// notification-setting methods bind to that contract. The work is done in CallRuntime.
        /// </summary>
        private async Task<GenericResult<TResponse>> CallDispatcher<TServiceResponse, TResponse>(Func<INotificationSettingCallbackService, Task<BusinessCore.MessageData.GenericResult<TServiceResponse>>> call, Func<BusinessCore.MessageData.GenericResult<TServiceResponse>, TResponse> convert)
        {
            return await CallRuntime(call, convert).ConfigureAwait(false);
        }

        /// <summary>
        /// Non-generic dispatcher call used by the add, update and remove operations.
        /// </summary>
        private async Task<GenericResult> CallDispatcher(Func<INotificationSettingCallbackService, Task<BusinessCore.MessageData.GenericResult>> call)
        {
            return await CallRuntime(call).ConfigureAwait(false);
        }

        /// <summary>
        /// Fixes TService to IMobileModuleCallbackService, the contract used by the alarm, report,
        /// chat and label operations.
        /// </summary>
        private async Task<GenericResult<TResponse>> CallMobile<TServiceResponse, TResponse>(Func<IMobileModuleCallbackService, Task<BusinessCore.MessageData.GenericResult<TServiceResponse>>> call, Func<BusinessCore.MessageData.GenericResult<TServiceResponse>, TResponse> convert)
        {
            return await CallRuntime(call, convert).ConfigureAwait(false);
        }

        /// <summary>
        /// Chosen when the service returns a non-generic GenericResult, as in SetDoNotDisturb and
        /// UpdateEnability.
        /// </summary>
        private async Task<GenericResult> CallMobile(Func<IMobileModuleCallbackService, Task<BusinessCore.MessageData.GenericResult>> call)
        {
            return await CallRuntime(call).ConfigureAwait(false);
        }

        /// <summary>
        /// Chosen when no converter is given and the reply is returned as is. The caller reads its
        /// Result directly.
        /// </summary>
        private async Task<TResponse> CallMobile<TResponse>(Func<IMobileModuleCallbackService, Task<TResponse>> call)
        {
            return await CallRuntime(call).ConfigureAwait(false);
        }

        /// <summary>
        /// Chosen for service operations that return a plain Task.
        /// </summary>
        private async Task CallMobile(Func<IMobileModuleCallbackService, Task> call)
        {
            await CallRuntime(call).ConfigureAwait(false);
        }

        /// <summary>
        /// Maps the hub ReportSize to the callback contract's ReportSize one to one. Any value
        /// outside Normal, Small and Large throws ArgumentOutOfRangeException before any runtime
        /// call is made.
        /// </summary>
        private Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.ReportSize GetReportSize(ReportSize size)
        {
            switch (size)
            {
                case ReportSize.Normal:
                    return Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.ReportSize.Normal;
                case ReportSize.Small:
                    return Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.ReportSize.Small;
                case ReportSize.Large:
                    return Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests.ReportSize.Large;
                default:
                    throw new ArgumentOutOfRangeException(nameof(size), size, null);
            }
        }
    }
}
