/*
 * Declares plain data-contract types that carry alarm details between services: labels,
 * attachments, a reading with its time and quality, conditions, alarm entities, locations, e-mail
 * addresses and an unseen badge. Only members marked DataMember are serialized. The classes hold
 * no logic.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRA.MobileCommon.Business
{
    [DataContract]
    public class LabelInfo
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string BackgroundColor { get; set; }
        [DataMember]
        public string ForegroundColor { get; set; }
        /// <summary>
        /// Like several contracts here and in the alarm types, a label carries a RuntimeId
        /// alongside its own Id.
        /// </summary>
        [DataMember]
        public Guid RuntimeId { get; set; }
    }

    [DataContract]
    public class AttachmentInfo
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Url { get; set; }
    }

    [DataContract]
    public class VTQ
    {
        [DataMember]
        public string Value { get; set; }
        [DataMember]
        public DateTime Time { get; set; }
        [DataMember]
        public int Quality { get; set; }
    }

    [DataContract]
    public class ConditionInfo
    {
        [DataMember]
        public string Name { get; set; }
        /// <summary>
        /// Severity is an integer, and AlarmRequest filters on an integer MinSeverity.
        /// </summary>
        [DataMember]
        public int Severity { get; set; }
    }

    [DataContract]
    public class AlarmEntityInfo
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string Description { get; set; }
    }

    [DataContract]
    public class Location
    {
        [DataMember]
        public string Address { get; set; }
        /// <summary>
        /// Coordinates are plain doubles with no range checks. Address is a separate free-text
        /// string.
        /// </summary>
        [DataMember]
        public double Latitude { get; set; }
        [DataMember]
        public double Longitude { get; set; }
    }

    [DataContract]
    public class EmailAddress
    {
        [DataMember]
        public string Email { get; set; }
    }

    [DataContract]
    public class Badge
    {
        [DataMember]
        public bool HasUnseen { get; set; }
        [DataMember]
        public DateTime Time { get; set; }
        [DataMember]
        public Guid RuntimeId { get; set; }
    }
}
