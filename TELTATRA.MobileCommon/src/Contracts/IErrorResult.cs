/*
 * Contract for types that carry error text in ErrorResult, as SilenceSetting does.
 */
namespace TELTATRA.MobileCommon.Contracts
{
    public interface IErrorResult
    {
        string ErrorResult { get; set; }
    }
}
