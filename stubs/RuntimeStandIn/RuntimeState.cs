// Part of the runtime stand-in (see Program.cs): the mobile module of a runtime, answering the
// hub's callbacks from its own in-memory state, built from the seed and from earlier calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TELTATRA.BusinessCore.DTOs;
using TELTATRA.BusinessCore.MessageData;
using TELTATRA.BusinessCore.MessageData.Requests;
using TELTATRA.Dispatcher.Contracts.NotificationSettings;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.ServiceContracts;

namespace RuntimeStandIn
{
    public class RuntimeState : IMobileModuleCallbackService, INotificationSettingCallbackService
    {
        private readonly object _lock = new object();
        private readonly Guid _runtimeId;
        private readonly string _gatewayName;
        private readonly DateTime _contractExpiration;
        private readonly int _smallReportItems;
        private readonly Seed _seed;

        private readonly Dictionary<Guid, BasicTacticDto> _tactics = new Dictionary<Guid, BasicTacticDto>();
        private readonly Dictionary<Guid, GeneralConnectionDto> _connections = new Dictionary<Guid, GeneralConnectionDto>();
        private readonly List<AlarmEvent> _history = new List<AlarmEvent>();
        private readonly Dictionary<Guid, AlarmRequest> _alarmRequests = new Dictionary<Guid, AlarmRequest>();
        private readonly Dictionary<Guid, List<AlarmEvent>> _eventSets = new Dictionary<Guid, List<AlarmEvent>>();
        private readonly List<ChatMessage> _messages = new List<ChatMessage>();
        private readonly Dictionary<string, DateTime> _doNotDisturb = new Dictionary<string, DateTime>();
        private readonly Dictionary<string, string> _sounds = new Dictionary<string, string>();
        private readonly Dictionary<string, List<FormatItem>> _pushFormats = new Dictionary<string, List<FormatItem>>();
        private readonly HashSet<string> _disabledUsers = new HashSet<string>();
        private readonly HashSet<string> _readReports = new HashSet<string>();

        public RuntimeState(Guid runtimeId, string gatewayName, DateTime contractExpiration, int smallReportItems, Seed seed)
        {
            _runtimeId = runtimeId;
            _gatewayName = gatewayName;
            _contractExpiration = contractExpiration;
            _smallReportItems = smallReportItems;
            _seed = seed;
            foreach (var label in seed.Labels) label.RuntimeId = runtimeId;
            foreach (var alarm in seed.Alarms)
            {
                alarm.RuntimeId = runtimeId;
                alarm.GatewayName = gatewayName;
                _history.Add(Copy(alarm));
            }
        }

        public ConcurrentBag<SignalRPushConfirmation> Confirmations { get; } = new ConcurrentBag<SignalRPushConfirmation>();

        #region Notification settings

        public Task<GenericResult<RuntimeResponse<List<BasicTacticDto>>>> GetAllBasicTactics(RequestParameter<string> userId) =>
            Answer(() => _tactics.Values.ToList());

        public Task<GenericResult<RuntimeResponse<List<KeyName>>>> GetBasicTacticNames(RequestParameter<string> userId) =>
            Answer(() => _tactics.Values.Select(t => new KeyName { Key = t.Id, Name = t.Name }).ToList());

        public Task<GenericResult<RuntimeResponse<BasicTacticDto>>> GetBasicTactic(MobileRequest<Guid> id)
        {
            lock (_lock)
            {
                return Task.FromResult(_tactics.TryGetValue(id.Request, out var tactic)
                    ? new GenericResult<RuntimeResponse<BasicTacticDto>>(new RuntimeResponse<BasicTacticDto>(_runtimeId, _gatewayName, tactic))
                    : new GenericResult<RuntimeResponse<BasicTacticDto>>(false, $"Tactic {id.Request} does not exist.")
                        { Result = new RuntimeResponse<BasicTacticDto>(_runtimeId, _gatewayName, null) });
            }
        }

        public Task<GenericResult<RuntimeResponse<List<GeneralConnectionDto>>>> GetAllGeneralConnections(RequestParameter<string> userId) =>
            Answer(() => _connections.Values.ToList());

        public Task<GenericResult<RuntimeResponse<List<RoleDto>>>> GetAllRoles(RequestParameter<string> userId) =>
            Answer(() => _seed.Roles.ToList());

        public Task<GenericResult<RuntimeResponse<List<ScheduleDto>>>> GetAllSchedule(RequestParameter<string> userId) =>
            Answer(() => _seed.Schedules.ToList());

        public Task<GenericResult> AddBasicTactic(MobileRequest<BasicTacticDto> request) =>
            Add(_tactics, request.Request, request.Request.Id == Guid.Empty ? request.Request.Id = Guid.NewGuid() : request.Request.Id, "Tactic");

        public Task<GenericResult> UpdateBasicTactic(MobileRequest<BasicTacticDto> request) =>
            Update(_tactics, request.Request, request.Request.Id, "Tactic");

        public Task<GenericResult> RemoveBasicTactic(MobileRequest<Guid> basicTacticId) =>
            Remove(_tactics, basicTacticId.Request, "Tactic");

        public Task<GenericResult> AddConnectionInfo(MobileRequest<GeneralConnectionDto> request) =>
            Add(_connections, request.Request, request.Request.Id == Guid.Empty ? request.Request.Id = Guid.NewGuid() : request.Request.Id, "Connection");

        public Task<GenericResult> UpdateConnectionInfo(MobileRequest<GeneralConnectionDto> request) =>
            Update(_connections, request.Request, request.Request.Id, "Connection");

        public Task<GenericResult> RemoveConnectionInfo(MobileRequest<Guid> connectionId) =>
            Remove(_connections, connectionId.Request, "Connection");

        public Task<GenericResult> TestConnection() => Task.FromResult(new GenericResult(true));

        private Task<GenericResult<RuntimeResponse<T>>> Answer<T>(Func<T> read)
        {
            lock (_lock)
                return Task.FromResult(new GenericResult<RuntimeResponse<T>>(new RuntimeResponse<T>(_runtimeId, _gatewayName, read())));
        }

        private Task<GenericResult> Add<T>(Dictionary<Guid, T> items, T item, Guid id, string kind)
        {
            lock (_lock)
            {
                if (items.ContainsKey(id)) return Task.FromResult(new GenericResult(false, $"{kind} {id} already exists."));
                items[id] = item;
                return Task.FromResult(new GenericResult(true));
            }
        }

        private Task<GenericResult> Update<T>(Dictionary<Guid, T> items, T item, Guid id, string kind)
        {
            lock (_lock)
            {
                if (!items.ContainsKey(id)) return Task.FromResult(new GenericResult(false, $"{kind} {id} does not exist."));
                items[id] = item;
                return Task.FromResult(new GenericResult(true));
            }
        }

        private Task<GenericResult> Remove<T>(Dictionary<Guid, T> items, Guid id, string kind)
        {
            lock (_lock)
                return Task.FromResult(items.Remove(id) ? new GenericResult(true) : new GenericResult(false, $"{kind} {id} does not exist."));
        }

        #endregion

        #region Alarms

        public Task<GenericResult<List<AckResponse>>> RequestAcknowledgement(AckRequest ackRequest)
        {
            lock (_lock)
            {
                var responses = ackRequest.Alarms.Select(id =>
                {
                    var alarm = _seed.Alarms.FirstOrDefault(a => a.AlarmLifetimeId == id.AlarmLifetimeId);
                    if (alarm == null)
                        return new AckResponse { AlarmId = id, RuntimeId = _runtimeId,
                            Response = new GenericResult<AlarmEvent>(false, $"Alarm {id.AlarmLifetimeId} does not exist.") };

                    alarm.State |= StateFlags.Acked;
                    alarm.Changes = ChangeFlags.State;
                    alarm.Actor = ackRequest.UserId;
                    alarm.Comment = ackRequest.Comment;
                    _history.Add(Copy(alarm));
                    return new AckResponse { AlarmId = id, RuntimeId = _runtimeId, IsAckAsyncAccepted = ackRequest.CanAckAsync,
                        Response = new GenericResult<AlarmEvent>(Copy(alarm)) };
                }).ToList();
                return Task.FromResult(new GenericResult<List<AckResponse>>(responses));
            }
        }

        public Task NotifySignalRClientMessageReceived(SignalRPushConfirmation confirmation)
        {
            Confirmations.Add(confirmation);
            return Task.CompletedTask;
        }

        public Task RegisterSound(SoundRegistration registration)
        {
            lock (_lock) _sounds[$"{registration.UserId}/{registration.Topic}"] = registration.SoundFile;
            return Task.CompletedTask;
        }

        public Task<Response<AlarmRequest>> RequestAlarms(AlarmRequest alarmRequest)
        {
            lock (_lock)
            {
                var alarms = _seed.Alarms.Where(a => Matches(a, alarmRequest.State) && a.Condition.Severity >= alarmRequest.MinSeverity &&
                    (alarmRequest.LabelIds == null || alarmRequest.LabelIds.Count == 0 || a.Labels.Any(l => alarmRequest.LabelIds.Contains(l.Id))))
                    .Select(Copy).ToList();
                if (alarmRequest.Id == Guid.Empty) alarmRequest.Id = Guid.NewGuid();
                alarmRequest.Count = alarms.Count;
                alarmRequest.IsComplete = true;
                alarmRequest.RuntimeId = _runtimeId;
                alarmRequest.GatewayName = _gatewayName;
                alarmRequest.HasUnseenAlarms = _seed.Alarms.Any(a => !a.HasSeen);
                _alarmRequests[alarmRequest.Id] = alarmRequest;
                _eventSets[alarmRequest.Id] = alarms;
                return Task.FromResult(new Response<AlarmRequest>(alarmRequest));
            }
        }

        public Task<GenericResult<List<LabelInfo>>> GetUsersLabels(RequestParameter<string> userId)
        {
            var labelIds = _seed.UserLabels.TryGetValue(userId.Parameter ?? string.Empty, out var ids) ? ids : new List<Guid>();
            return Task.FromResult(new GenericResult<List<LabelInfo>>(_seed.Labels.Where(l => labelIds.Contains(l.Id)).ToList()));
        }

        public Task<GenericResult<List<LabelInfo>>> GetAllLabels() =>
            Task.FromResult(new GenericResult<List<LabelInfo>>(_seed.Labels.ToList()));

        public Task<Response<AlarmRequest>> GetAlarmRequestResult(RequestParameter<Guid> requestId)
        {
            lock (_lock)
                return Task.FromResult(_alarmRequests.TryGetValue(requestId.Parameter, out var request)
                    ? new Response<AlarmRequest>(request)
                    : new Response<AlarmRequest>(false, $"Alarm request {requestId.Parameter} does not exist."));
        }

        public Task<Response<List<AlarmEvent>>> GetRequestedAlarms(GetRequestedAlarmRequest request) =>
            Page(request.Id, request.PageSize, request.Page);

        public Task<Response<SummaryDescription>> CreateSummary(CreateSummaryRequest request)
        {
            lock (_lock)
            {
                // The summary holds what is active or unacknowledged, and, when asked, what left it
                // (inactive and acknowledged) since the given time.
                var events = _seed.Alarms.Where(a => a.State != StateFlags.Acked ||
                        (request.IncludeDeletedSince.HasValue && a.Vtq.Time >= request.IncludeDeletedSince.Value))
                    .Select(Copy).ToList();
                return Task.FromResult(new Response<SummaryDescription>(CreateSet(events, request.PageSize)));
            }
        }

        public Task<Response<List<AlarmEvent>>> GetAlarmSummary(GetAlarmSummaryRequest request) =>
            Page(request.Id, request.PageSize, request.Page);

        public Task<Response<List<AlarmEvent>>> GetAlarmHistory(GetAlarmHistoryRequest request)
        {
            lock (_lock)
            {
                var events = _history.Where(e => string.IsNullOrEmpty(request.AlarmLifetimeId) || e.AlarmLifetimeId == request.AlarmLifetimeId);
                return Task.FromResult(new Response<List<AlarmEvent>>(PageOf(events.Reverse(), request.PageSize, request.Page)));
            }
        }

        public Task<Response<AlarmEvent>> GetAlarm(GetAlarmRequest request)
        {
            lock (_lock)
            {
                var alarm = _seed.Alarms.FirstOrDefault(a => a.AlarmEntryId == request.Id);
                if (alarm == null) return Task.FromResult(new Response<AlarmEvent>(false, $"Alarm {request.Id} does not exist."));
                if (request.UpdateState) alarm.HasSeen = true;
                return Task.FromResult(new Response<AlarmEvent>(Copy(alarm)));
            }
        }

        public Task<Response<AlarmEvent>> GetLatestAlarm(GetLatestAlarmRequest request)
        {
            lock (_lock)
            {
                var alarm = _history.LastOrDefault(a => a.AlarmLifetimeId == request.AlarmLifetimeId);
                return Task.FromResult(alarm == null
                    ? new Response<AlarmEvent>(false, $"Alarm {request.AlarmLifetimeId} does not exist.")
                    : new Response<AlarmEvent>(Copy(alarm)));
            }
        }

        public Task<Response<bool>> GetUnseenAlarms(RequestParameter<string> username)
        {
            lock (_lock) return Task.FromResult(new Response<bool>(_seed.Alarms.Any(a => !a.HasSeen)));
        }

        public Task<Response<List<ParticipantStatus>>> GetParticipantStatus(RequestParameter<string> alarmLifetimeId)
        {
            lock (_lock)
            {
                if (!_seed.Participants.TryGetValue(alarmLifetimeId.Parameter ?? string.Empty, out var participants))
                    return Task.FromResult(new Response<List<ParticipantStatus>>(new List<ParticipantStatus>()));

                foreach (var participant in participants) participant.DoNotDisturbMode = IsInDoNotDisturb(participant.UserId);
                return Task.FromResult(new Response<List<ParticipantStatus>>(participants.ToList()));
            }
        }

        public Task<Response<SummaryDescription>> CreateHistory(CreateHistoryRequest request)
        {
            lock (_lock)
            {
                var query = request.HistoryQuery ?? new HistoryQuery();
                var now = DateTime.UtcNow;
                var events = _history.Where(e =>
                    (query.StartDate == TimeSpan.Zero || e.ActiveTime >= now - query.StartDate) &&
                    (query.EndDate == TimeSpan.Zero || e.ActiveTime <= now - query.EndDate) &&
                    (string.IsNullOrEmpty(query.Tag) || e.Alarm.Name.Contains(query.Tag)) &&
                    (string.IsNullOrEmpty(query.Condition) || e.Condition.Name == query.Condition) &&
                    (string.IsNullOrEmpty(query.Actor) || e.Actor == query.Actor) &&
                    e.Condition.Severity >= query.Severity &&
                    (query.LabelIds == null || query.LabelIds.Count == 0 || e.Labels.Any(l => query.LabelIds.Contains(l.Id))));
                events = query.SortBy switch
                {
                    HistorySortType.TimeDesc => events.OrderByDescending(e => e.ActiveTime),
                    HistorySortType.Tag => events.OrderBy(e => e.Alarm.Name),
                    HistorySortType.Condition => events.OrderBy(e => e.Condition.Name),
                    HistorySortType.Severity => events.OrderByDescending(e => e.Condition.Severity),
                    _ => events.OrderBy(e => e.ActiveTime)
                };
                return Task.FromResult(new Response<SummaryDescription>(CreateSet(events.Select(Copy).ToList(), request.PageSize)));
            }
        }

        public Task<Response<List<AlarmEvent>>> GetHistory(GetHistoryRequest request) =>
            Page(request.HistoryId, request.PageSize, request.Page);

        private static bool Matches(AlarmEvent alarm, AlarmState state)
        {
            var active = alarm.State.HasFlag(StateFlags.Active);
            var acked = alarm.State.HasFlag(StateFlags.Acked);
            return state switch
            {
                AlarmState.Active => active,
                AlarmState.Inactive => !active,
                AlarmState.Acked => acked,
                AlarmState.Unacked => !acked,
                AlarmState.InactiveUnacked => !active && !acked,
                AlarmState.ActiveUnacked => active && !acked,
                AlarmState.ActiveAcked => active && acked,
                _ => true
            };
        }

        /// <summary>
        /// Keeps a set of events to be read page by page; the description carries its first page.
        /// </summary>
        private SummaryDescription CreateSet(List<AlarmEvent> events, int pageSize)
        {
            var id = Guid.NewGuid();
            _eventSets[id] = events;
            return new SummaryDescription(id, events.Count, PageOf(events, pageSize, 0));
        }

        /// <summary>
        /// Pages count from 0.
        /// </summary>
        private Task<Response<List<AlarmEvent>>> Page(Guid setId, int pageSize, int page)
        {
            lock (_lock)
                return Task.FromResult(_eventSets.TryGetValue(setId, out var events)
                    ? new Response<List<AlarmEvent>>(PageOf(events, pageSize, page))
                    : new Response<List<AlarmEvent>>(false, $"{setId} names no alarm request, summary or history."));
        }

        private static List<AlarmEvent> PageOf(IEnumerable<AlarmEvent> events, int pageSize, int page) =>
            events.Skip(pageSize * page).Take(pageSize).ToList();

        private static AlarmEvent Copy(AlarmEvent alarm) =>
            Newtonsoft.Json.JsonConvert.DeserializeObject<AlarmEvent>(Newtonsoft.Json.JsonConvert.SerializeObject(alarm));

        #endregion

        #region Reports

        public Task<GenericResult<List<ReportDescription>>> GetReportDescriptions(GetReportDescriptionsRequest request)
        {
            lock (_lock)
            {
                var descriptions = _seed.Reports.Skip(request.PageSize * request.Page).Take(request.PageSize)
                    .Select(r => new ReportDescription
                    {
                        Id = ReportId(r), Name = r.Name, Description = r.Description, Number = r.Number, IsPushed = r.IsPushed,
                        RuntimeId = _runtimeId, HasUnseenAlarms = _seed.Alarms.Any(a => !a.HasSeen),
                        HasUnseenReports = UnseenReports(request.UserId)
                    }).ToList();
                return Task.FromResult(new GenericResult<List<ReportDescription>>(descriptions));
            }
        }

        public Task<Response<Report>> GetReport(GetReportRequest request)
        {
            lock (_lock)
            {
                var seedReport = _seed.Reports.FirstOrDefault(r => r.Number == request.ReportNumber);
                // The hub reads the report's own results, so a missing report still travels as a Report.
                if (seedReport == null)
                    return Task.FromResult(new Response<Report>(new Report(new GenericResult(false, $"Report {request.ReportNumber} does not exist."))
                    {
                        RuntimeId = _runtimeId,
                        GatewayName = _gatewayName,
                        GenericResultForAdvanced = NoAdvancedReport
                    }));

                _readReports.Add($"{request.UserId}/{seedReport.Number}");
                var items = request.ReportSize == ReportSize.Small ? seedReport.Items.Take(_smallReportItems) : seedReport.Items;
                var report = new Report(seedReport.Name, seedReport.Number, seedReport.Description)
                {
                    TotalItems = seedReport.Items.Count,
                    RuntimeId = _runtimeId,
                    GatewayName = _gatewayName,
                    Items = items.ToList(),
                    GenericResult = new GenericResult(true),
                    GenericResultForAdvanced = NoAdvancedReport
                };
                return Task.FromResult(new Response<Report>(report));
            }
        }

        public Task<Response<Badge>> GetUnseenPushedReports(RequestParameter<string> username)
        {
            lock (_lock) return Task.FromResult(new Response<Badge>(UnseenReports(username.Parameter)));
        }

        private Badge UnseenReports(string user) => new Badge
        {
            HasUnseen = _seed.Reports.Any(r => r.IsPushed && !_readReports.Contains($"{user}/{r.Number}")),
            Time = DateTime.UtcNow,
            RuntimeId = _runtimeId
        };

        private static GenericResult NoAdvancedReport => new GenericResult(false, "No advanced report is kept for this report.");

        private static Guid ReportId(SeedReport report) => new Guid(report.Number, 0, 0, new byte[8]);

        #endregion

        #region Chat and user settings

        public Task<Response<List<ChatMessage>>> GetMessages(RequestParameter<string> channelId)
        {
            lock (_lock)
                return Task.FromResult(new Response<List<ChatMessage>>(
                    _messages.Where(m => m.ChannelId == channelId.Parameter).OrderBy(m => m.Created).ToList()));
        }

        public Task<Response<ChatMessage>> GetMessage(RequestParameter<Guid> messageId)
        {
            lock (_lock)
            {
                var message = _messages.FirstOrDefault(m => m.Id == messageId.Parameter);
                return Task.FromResult(message == null
                    ? new Response<ChatMessage>(false, $"Message {messageId.Parameter} does not exist.")
                    : new Response<ChatMessage>(message));
            }
        }

        public Task PostMessage(ChatMessage message)
        {
            lock (_lock)
            {
                if (message.Id == Guid.Empty) message.Id = Guid.NewGuid();
                if (message.Created == default) message.Created = DateTime.UtcNow;
                message.RuntimeId = _runtimeId;
                message.GatewayName = _gatewayName;
                _messages.Add(message);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// The enabled users who posted in the channel, with the chat sound they registered.
        /// </summary>
        public Task<Response<List<PushContact>>> GetParticipants(RequestParameter<string> channelId)
        {
            lock (_lock)
            {
                var contacts = _messages.Where(m => m.ChannelId == channelId.Parameter).Select(m => m.Poster).Distinct()
                    .Where(user => !_disabledUsers.Contains(user))
                    .Select(user => new PushContact
                    {
                        EmailAddress = new EmailAddress(user),
                        Sound = _sounds.TryGetValue($"{user}/{PushTopic.Chat}", out var sound) ? sound : "default",
                        PushLevel = IsInDoNotDisturb(user) ? PushLevel.InApp : PushLevel.Remote,
                        RuntimeId = _runtimeId,
                        GatewayName = _gatewayName
                    }).ToList();
                return Task.FromResult(new Response<List<PushContact>>(contacts));
            }
        }

        public Task<GenericResult> SetDoNotDisturb(NotificationSettingRequest settingRequest)
        {
            lock (_lock) _doNotDisturb[settingRequest.UserId] = settingRequest.SilentPeriod;
            return Task.FromResult(new GenericResult(true));
        }

        public Task<Response<SilenceSetting>> GetDoNotDisturb(RequestParameter<string> userId)
        {
            lock (_lock)
            {
                _doNotDisturb.TryGetValue(userId.Parameter ?? string.Empty, out var until);
                return Task.FromResult(new Response<SilenceSetting>(new SilenceSetting
                {
                    IsInDoNotDisturb = IsInDoNotDisturb(userId.Parameter),
                    DoNotDisturbExpiration = until
                }));
            }
        }

        public Task<GenericResult> UpdateEnability(UpdateEnabilityRequest request)
        {
            lock (_lock)
            {
                if (request.IsEnable) _disabledUsers.Remove(request.UserId);
                else _disabledUsers.Add(request.UserId);
            }
            return Task.FromResult(new GenericResult(true));
        }

        /// <summary>
        /// Answers whether the stored format changed.
        /// </summary>
        public Task<Response<bool>> UpdatePushFormat(PushFormatSetting pushFormatSetting)
        {
            lock (_lock)
            {
                var key = $"{pushFormatSetting.UserId}/{pushFormatSetting.FormatType}";
                var items = pushFormatSetting.FormatItems ?? new List<FormatItem>();
                var changed = !_pushFormats.TryGetValue(key, out var stored) ||
                    Newtonsoft.Json.JsonConvert.SerializeObject(stored) != Newtonsoft.Json.JsonConvert.SerializeObject(items);
                _pushFormats[key] = items;
                return Task.FromResult(new Response<bool>(changed));
            }
        }

        public Task<Response<DateTime>> GetContractExpiration() => Task.FromResult(new Response<DateTime>(_contractExpiration));

        private bool IsInDoNotDisturb(string user) =>
            user != null && _doNotDisturb.TryGetValue(user, out var until) && until > DateTime.UtcNow;

        #endregion
    }
}
