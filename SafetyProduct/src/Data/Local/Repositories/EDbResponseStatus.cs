/*
 * Database outcome codes. Ok is the zero value, so an unset status reads as Ok.
 */
namespace SafetyProduct.Data.Local.Repositories
{
    public enum EDbResponseStatus
    {
        Ok,
        NotFound,
        Error
    }
}
