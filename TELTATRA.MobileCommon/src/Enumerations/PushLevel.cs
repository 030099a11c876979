/*
 * Push delivery levels; Unknown is 0, followed by InApp and Remote.
 */
namespace TELTATRA.MobileCommon.Enumerations
{
    public enum PushLevel
    {
        Unknown,
        InApp,
        Remote
    }
}
