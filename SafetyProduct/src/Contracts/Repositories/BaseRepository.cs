/*
 * Base for SQLite repositories. A locator supplies the async connection, and each helper wraps a
 * table operation in a DbResponseData that carries the data and a status. Every helper catches
 * SQLiteException and returns Error instead of throwing, so callers check ResponseStatus rather
 * than handle exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SQLite;
using SQLiteNetExtensions.Extensions;
using SafetyProduct.Data.Local.Repositories;
using SafetyProduct.Data.Repositories.ConnectionLocators;

namespace SafetyProduct.Contracts.Repositories
{
    public abstract class BaseRepository<TLocator> where TLocator : IDbConnectionLocator
    {
        private readonly TLocator _locator;

        protected BaseRepository(TLocator locator)
        {
            _locator = locator;
        }

        /// <summary>
        /// The locator is read on every access, so the connection is whichever one it holds at that
        /// moment.
        /// </summary>
        protected SQLiteAsyncConnection Connection => _locator.Connection;

        protected async Task<IDbResponseData<List<T>>> GetAll<T>() where T : new()
        {
            try
            {
                var items = await Connection.Table<T>().ToListAsync();
                // An empty table gives NotFound with an empty list, not an error; three rows give
                // Ok with Count 3.
                return new DbResponseData<List<T>>(items, items.Count > 0 ? EDbResponseStatus.Ok : EDbResponseStatus.NotFound);
            }
            catch (SQLiteException)
            {
                // Even on error, Data is a non-null empty list, so callers can enumerate it
                // without a null check.
                return new DbResponseData<List<T>>(new List<T>(), EDbResponseStatus.Error);
            }
        }

        protected async Task<IDbResponse> InsertAsync<T>(T item)
        {
            try
            {
                await Connection.InsertAsync(item);
                return new DbResponseData<T>(item, EDbResponseStatus.Ok);
            }
            catch (SQLiteException)
            {
                return new DbResponseData<T>(item, EDbResponseStatus.Error);
            }
        }

        protected async Task<IDbResponse> DeleteItem<T>(T item)
        {
            try
            {
                var deleted = await Connection.DeleteAsync(item);
                // DeleteAsync returns the number of rows removed; zero means no row matched the
                // item's primary key.
                return new DbResponseData<T>(item, deleted > 0 ? EDbResponseStatus.Ok : EDbResponseStatus.NotFound);
            }
            catch (SQLiteException)
            {
                return new DbResponseData<T>(item, EDbResponseStatus.Error);
            }
        }

        protected async Task<IDbResponse> ResetTableAsync<T>(IEnumerable<T> items)
        {
            // Null input becomes an empty list and null elements are dropped, so passing null just
            // empties the table.
            var list = items?.Where(i => i != null).ToList() ?? new List<T>();
            try
            {
                // Delete and insert share one transaction, so a failed insert rolls back the
                // delete and the old rows stay.
                await Connection.RunInTransactionAsync(db =>
                {
                    db.DeleteAll<T>();
                    db.InsertAllWithChildren(list);
                });
                return new DbResponseData<List<T>>(list, EDbResponseStatus.Ok);
            }
            catch (SQLiteException)
            {
                return new DbResponseData<List<T>>(list, EDbResponseStatus.Error);
            }
        }

        /// <summary>
        /// Keeps the status of a database response while swapping in data that is already mapped to
        /// domain types.
        /// </summary>
        protected IDbResponseData<TDomain> MapResponseDataToDomain<TDomain, TDb>(IDbResponseData<TDb> response, TDomain data)
        {
            return new DbResponseData<TDomain>(data, response.ResponseStatus);
        }
    }
}
