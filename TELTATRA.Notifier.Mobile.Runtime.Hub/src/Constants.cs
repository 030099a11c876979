/*
 * Fixed log messages that the hub service manager writes when its services begin and finish
 * starting and stopping.
 */
namespace TELTATRA.Notifier.Mobile.Runtime.Hub;

public static class Constants
{
    public const string MessageStartingMobileHubService = "Starting Mobile Hub Service...";
    public const string MessageStartedMobileHubService = "Mobile Hub Service Started";
    public const string MessageStoppingMobileHubService = "Stopping Mobile Hub Service...";
    public const string MessageStoppedMobileHubService = "Mobile Hub Service Stopped.";
}
