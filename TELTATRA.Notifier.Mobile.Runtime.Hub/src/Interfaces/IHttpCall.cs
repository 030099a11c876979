using System.Threading.Tasks;
using TELTATRA.Notifier.Mobile.Runtime.HubCommon.Dto;

namespace TELTATRA.Notifier.Mobile.Runtime.Hub.Interfaces;

/// <summary>
/// Makes HTTP requests on behalf of runtimes.
/// </summary>
public interface IHttpCall
{
    Task<HttpResponse> Request(HttpRequest request);
}
