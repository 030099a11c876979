using System;
using System.Runtime.Serialization;

namespace TELTATRA.Dispatcher.Contracts.NotificationSettings
{
    /// <summary>
    /// A notification tactic as the dispatcher keeps it.
    /// </summary>
    [DataContract]
    public class BasicTacticDto
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Order = 2)]
        public string Name { get; set; }
    }
}
