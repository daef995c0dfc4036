/*
 * Outcome of a call: success flag, response code, error and title messages.
 */
namespace SafetyProduct
{
    public interface IResponse
    {
        bool IsSuccess { get; }
        EResponseCode Code { get; }
        string ErrorMessage { get; }
        string TitleMessage { get; }
    }
}
