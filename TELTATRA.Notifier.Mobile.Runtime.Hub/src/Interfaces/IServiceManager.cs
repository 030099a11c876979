/*
 * Start and stop contract implemented by the hub manager and its Windows service host.
 */
namespace TELTATRA.Notifier.Mobile.Runtime.Hub.Interfaces;

public interface IServiceManager
{
    void Start();
    void Stop();
}
