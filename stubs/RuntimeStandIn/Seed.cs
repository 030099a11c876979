// Part of the runtime stand-in (see Program.cs): the data that no call can add, read from seed.json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using TELTATRA.BusinessCore.DTOs;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests;

namespace RuntimeStandIn
{
    public class Seed
    {
        public List<LabelInfo> Labels { get; set; } = new List<LabelInfo>();
        public Dictionary<string, List<Guid>> UserLabels { get; set; } = new Dictionary<string, List<Guid>>();
        public List<AlarmEvent> Alarms { get; set; } = new List<AlarmEvent>();
        public Dictionary<string, List<ParticipantStatus>> Participants { get; set; } = new Dictionary<string, List<ParticipantStatus>>();
        public List<SeedReport> Reports { get; set; } = new List<SeedReport>();
        public List<RoleDto> Roles { get; set; } = new List<RoleDto>();
        public List<ScheduleDto> Schedules { get; set; } = new List<ScheduleDto>();

        public static Seed Load(string file)
        {
            return JsonConvert.DeserializeObject<Seed>(File.ReadAllText(file),
                new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
        }
    }

    public class SeedReport
    {
        public string Name { get; set; }
        public int Number { get; set; }
        public string Description { get; set; }
        public bool IsPushed { get; set; }
        public List<ReportItem> Items { get; set; } = new List<ReportItem>();
    }
}
