/*
 * Outcome codes for responses. Ok is the zero value, so an unset code reads as Ok.
 */
namespace SafetyProduct
{
    public enum EResponseCode
    {
        Ok,
        NoDataFound,
        NoConnection,
        Unauthorized,
        BadRequest,
        ServerError,
        JsonFail,
        Exception,
        Unknown
    }
}
