// Stand-in for SQLiteNetExtensionsAsync.Extensions: the SQLiteNetExtensions read on an SQLiteAsyncConnection, run under its lock.
using System.Collections.Generic;
using System.Threading.Tasks;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace SQLiteNetExtensionsAsync.Extensions
{
    public static class ReadOperations
    {
        public static Task<List<T>> GetAllWithChildrenAsync<T>(this SQLiteAsyncConnection conn) where T : new() => Task.Run(() =>
        {
            var c = conn.GetConnection();
            using (c.Lock()) return c.GetAllWithChildren<T>();
        });
    }
}
