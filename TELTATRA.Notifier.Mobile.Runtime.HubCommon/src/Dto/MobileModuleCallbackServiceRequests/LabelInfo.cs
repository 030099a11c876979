/*
 * A label attached to alarms, with its id, name, description, background and foreground colours,
 * and owning runtime.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class LabelInfo
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }

        [DataMember(Order = 2)]
        public string Name { get; set; }

        [DataMember(Order = 3)]
        public string Description { get; set; }

        /// <summary>
        /// Colours are free-form strings; nothing here checks their format.
        /// </summary>
        [DataMember(Order = 4)]
        public string BackgroundColor { get; set; }

        [DataMember(Order = 5)]
        public string ForegroundColor { get; set; }

        [DataMember(Order = 6)]
        public Guid RuntimeId { get; set; }

    }
}
