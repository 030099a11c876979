/*
 * A report that can be built three ways: from its name, number and description, from a
 * GenericResult alone, or empty. It also carries its items, attachments, runtime, gateway and an
 * optional advanced report held as raw bytes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TELTATRA.MobileCommon.Business
{
    [DataContract]
    public class Report
    {
        public Report(string name, int number, string description)
        {
            Name = name;
            Number = number;
            Description = description;
        }

        /// <summary>
        /// Only GenericResult is filled here; Name and Description stay null and Number stays 0.
        /// </summary>
        public Report(GenericResult genericResult)
        {
            GenericResult = genericResult;
        }

        public Report()
        {
        }

        [DataMember]
        public int TotalItems { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public int Number { get; set; }
        [DataMember]
        public string Description { get; set; }
        /// <summary>
        /// Items and Attachments start empty under every constructor, because property initializers
        /// run before constructor bodies. DataContractSerializer skips both, so after
        /// deserialization they are null when the input lacks them.
        /// </summary>
        [DataMember]
        public List<ReportItem> Items { get; set; } = new List<ReportItem>();
        [DataMember]
        public Guid RuntimeId { get; set; }
        [DataMember]
        public string GatewayName { get; set; }
        [DataMember]
        public GenericResult GenericResult { get; set; }
        [DataMember]
        public List<AttachmentInfo> Attachments { get; set; } = new List<AttachmentInfo>();
        /// <summary>
        /// The advanced part has its own result, separate from GenericResult, alongside
        /// IsAdvancedReport and the AdvancedReport bytes.
        /// </summary>
        [DataMember]
        public GenericResult GenericResultForAdvanced { get; set; }
        [DataMember]
        public bool IsAdvancedReport { get; set; }
        [DataMember]
        public byte[] AdvancedReport { get; set; }
    }
}
