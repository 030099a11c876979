/*
 * Carries one report as a data contract: its name, number and description, the runtime and gateway
 * it came from, its ReportItem entries and attachments, two GenericResult slots and a raw byte
 * payload. GetReport returns it inside a Response. The constructors fill only a few members, so
 * callers set the rest, such as TotalItems, afterwards.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TELTATRA.BusinessCore.MessageData;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto.MobileModuleCallbackServiceRequests
{
    [DataContract]
    public class Report
    {
        /// <summary>
        /// Sets only the three header fields. TotalItems stays 0 and RuntimeId stays Guid.Empty
        /// until set.
        /// </summary>
        public Report(string name, int number, string description)
        {
            this.Name = name;
            this.Number = number;
            this.Description = description;
        }

        /// <summary>
        /// Sets only GenericResult and leaves every other member at its default.
        /// </summary>
        public Report(GenericResult genericResult)
        {
            GenericResult = genericResult;
        }

        public Report() { }

        [DataMember(Order = 1)] public int TotalItems { get; set; }

        [DataMember(Order = 2)] public string Name { get; set; }

        [DataMember(Order = 3)] public int Number { get; set; }

        [DataMember(Order = 4)] public string Description { get; set; }

        [DataMember(Order = 5)] public Guid RuntimeId { get; set; }

        [DataMember(Order = 6)] public string GatewayName { get; set; }

        /// <summary>
        /// Starts as an empty list, so an object built by a constructor never holds a null Items;
        /// the same holds for Attachments.
        /// </summary>
        [DataMember(Order = 7)] public List<ReportItem> Items { get; set; } = new List<ReportItem>();

        [DataMember(Order = 8)] public List<AttachmentInfo> Attachments { get; set; } = new List<AttachmentInfo>();

        [DataMember(Order = 9)] public GenericResult GenericResult { get; set; }
        
        [DataMember(Order = 10)] public GenericResult GenericResultForAdvanced { get; set; }
        
        [DataMember(Order= 11)] public bool IsAdvancedReport { get; set; }
        
        [DataMember(Order = 12)] public byte[] AdvancedReport { get; set; }
    }
}
