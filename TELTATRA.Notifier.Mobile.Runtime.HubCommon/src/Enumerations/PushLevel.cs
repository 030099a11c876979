/*
 * Push levels, in-app or remote. Unknown is the default zero value.
 */
namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations
{
    public enum PushLevel
    {
        Unknown,
        InApp,
        Remote
    }
}
