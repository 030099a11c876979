using System;
using System.Runtime.Serialization;

namespace TELTATRA.BusinessCore.MessageData
{
    /// <summary>
    /// Value, time and quality of a tag.
    /// </summary>
    [DataContract]
    public class VTQ
    {
        [DataMember(Order = 1)]
        public string Value { get; set; }

        [DataMember(Order = 2)]
        public DateTime Time { get; set; }

        [DataMember(Order = 3)]
        public int Quality { get; set; }
    }

    [Flags]
    public enum StateFlags
    {
        None = 0,
        Active = 1,
        Acked = 2
    }

    [Flags]
    public enum ChangeFlags
    {
        None = 0,
        State = 1,
        Comment = 2
    }

    [DataContract]
    public class ConditionInfo
    {
        [DataMember(Order = 1)]
        public string Name { get; set; }

        [DataMember(Order = 2)]
        public int Severity { get; set; }
    }

    /// <summary>
    /// The source of an alarm or a report item.
    /// </summary>
    [DataContract]
    public class AlarmEntityInfo
    {
        [DataMember(Order = 1)]
        public string Name { get; set; }

        [DataMember(Order = 2)]
        public string Description { get; set; }
    }

    [DataContract]
    public class AttachmentInfo
    {
        [DataMember(Order = 1)]
        public string Name { get; set; }

        [DataMember(Order = 2)]
        public string Url { get; set; }
    }

    /// <summary>
    /// Identifies one alarm of a runtime by its lifetime id.
    /// </summary>
    [DataContract]
    public class UniqueAlarmId
    {
        [DataMember(Order = 1)]
        public string AlarmLifetimeId { get; set; }

        [DataMember(Order = 2)]
        public Guid RuntimeId { get; set; }
    }

    [DataContract]
    public class KeyName
    {
        [DataMember(Order = 1)]
        public Guid Key { get; set; }

        [DataMember(Order = 2)]
        public string Name { get; set; }
    }
}
