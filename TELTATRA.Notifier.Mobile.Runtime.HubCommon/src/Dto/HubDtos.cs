using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations;

namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto
{
    /// <summary>
    /// Sent by a runtime when it joins the hub.
    /// </summary>
    [DataContract]
    public class InitializeHubRequest
    {
        [DataMember(Order = 1)]
        public Guid RuntimeId { get; set; }

        [DataMember(Order = 2)]
        public string Gateway { get; set; }
    }

    /// <summary>
    /// An HTTP request that the hub makes for a runtime.
    /// </summary>
    [DataContract]
    public class HttpRequest
    {
        [DataMember(Order = 1)]
        public HttpVerbType Verb { get; set; }

        [DataMember(Order = 2)]
        public string Url { get; set; }

        [DataMember(Order = 3)]
        public string Body { get; set; }
    }

    [DataContract]
    public class HttpResponse
    {
        [DataMember(Order = 1)]
        public int StatusCode { get; set; }

        [DataMember(Order = 2)]
        public string Body { get; set; }
    }

    /// <summary>
    /// The relays the hub holds and the port its runtime server listens on.
    /// </summary>
    [DataContract]
    public class HubState
    {
        [DataMember(Order = 1)]
        public List<string> ConnectedSites { get; set; }

        [DataMember(Order = 2)]
        public int PortNumber { get; set; }
    }
}
