/*
 * Operation applied by a FormatItem; None is 0 and therefore the default.
 */
namespace TELTATRA.MobileCommon.Enumerations
{
    public enum Operation
    {
        None = 0,
        Fallback,
        Concatenate,
    }
}
