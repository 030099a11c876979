/*
 * Declares the notification-setting data contracts. Tactics, connections, roles and schedules each
 * carry an Id and a Name plus the RuntimeId and GatewayName of IRuntimeInfo.
 * ConvertExtensions.SetRuntimeInfo fills those two fields in on a single object or on each item of
 * a list.
 */
using System;
using System.Runtime.Serialization;
using TELTATRA.MobileCommon.Contracts;

namespace TELTATRA.MobileCommon.Dispatcher
{
    [DataContract]
    public class BasicTacticDto : IRuntimeInfo
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public Guid RuntimeId { get; set; }
        [DataMember]
        public string GatewayName { get; set; }
    }

    [DataContract]
    public class KeyName
    {
        [DataMember]
        public Guid Key { get; set; }
        [DataMember]
        public string Name { get; set; }
    }

    [DataContract]
    public class GeneralConnectionDto : IRuntimeInfo
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public Guid RuntimeId { get; set; }
        [DataMember]
        public string GatewayName { get; set; }
    }

    [DataContract]
    public class RoleDto : IRuntimeInfo
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public Guid RuntimeId { get; set; }
        [DataMember]
        public string GatewayName { get; set; }
    }

    [DataContract]
    public class ScheduleDto : IRuntimeInfo
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public Guid RuntimeId { get; set; }
        [DataMember]
        public string GatewayName { get; set; }
    }
}
