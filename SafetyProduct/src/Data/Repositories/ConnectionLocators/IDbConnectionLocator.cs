/*
 * Contract that exposes an asynchronous SQLite connection through a get-only property.
 */
using SQLite;

namespace SafetyProduct.Data.Repositories.ConnectionLocators
{
    public interface IDbConnectionLocator
    {
        SQLiteAsyncConnection Connection { get; }
    }
}
