/*
 * Push platforms; Unspecified is 0 and therefore the default value.
 */
namespace TELTATRA.MobileCommon.Enumerations
{
    public enum PlatformType
    {
        Unspecified,
        Apple,
        Google,
        Windows,
        Baidu,
        Amazon,
        Firefox,
        Blackberry
    }
}
