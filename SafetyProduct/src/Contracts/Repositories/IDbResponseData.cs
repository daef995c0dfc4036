/*
 * Extends the database response status with a typed data payload.
 */
namespace SafetyProduct.Contracts.Repositories
{
    public interface IDbResponseData<T> : IDbResponse
    {
        T Data { get; }
    }
}
