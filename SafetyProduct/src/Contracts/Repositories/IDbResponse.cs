/*
 * Declares the status that a local database response exposes.
 */
using SafetyProduct.Data.Local.Repositories;

namespace SafetyProduct.Contracts.Repositories
{
    public interface IDbResponse
    {
        EDbResponseStatus ResponseStatus { get; }
    }
}
