/*
 * Features a runtime may use, with explicit values from 0 to 4.
 */
namespace TELTATRA.MobileCommon
{
    public enum FeatureType
    {
        AlarmRequestFeatureIsUsed = 0,
        ChatFeatureIsUsed = 1,
        DoNotDisturbFeatureIsUsed = 2,
        ReportRequestFeatureIsUsed = 3,
        TeamFeatureIsUsed = 4,

    }
}
