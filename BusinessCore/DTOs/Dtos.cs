using System;
using System.Runtime.Serialization;

namespace TELTATRA.BusinessCore.DTOs
{
    [DataContract]
    public class GeneralConnectionDto
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Order = 2)]
        public string Name { get; set; }
    }

    [DataContract]
    public class RoleDto
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Order = 2)]
        public string Name { get; set; }
    }

    [DataContract]
    public class ScheduleDto
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Order = 2)]
        public string Name { get; set; }
    }
}
