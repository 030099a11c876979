/*
 * Report sizes; Large is 0 and so is the default, not Normal.
 */
namespace TELTATRA.MobileCommon.Enumerations
{
    public enum ReportSize
    {
        Large,
        Medium,
        Small,
        Normal
    }
}
