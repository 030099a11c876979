/*
 * Operation choices. None is value 0, so an unset field reads as None.
 */
namespace TELTATRA.Notifier.Mobile.Runtime.HubCommon.Enumerations
{
    public enum Operation
    {
        None,
        Fallback,
        Concatenate
    }
}
