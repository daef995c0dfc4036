// Stand-in for SQLiteNetExtensionsAsync.Extensions: the SQLiteNetExtensions operations on an SQLiteAsyncConnection, run under its lock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace SQLiteNetExtensionsAsync.Extensions
{
    public static class ReadOperations
    {
        public static Task GetChildrenAsync<T>(this SQLiteAsyncConnection conn, T element, bool recursive = false) => Locked.Run(conn, c => { c.GetChildren(element, recursive); return 0; });
        public static Task<T> GetWithChildrenAsync<T>(this SQLiteAsyncConnection conn, object pk, bool recursive = false) where T : new() => Locked.Run(conn, c => c.GetWithChildren<T>(pk, recursive));
        public static Task<T> FindWithChildrenAsync<T>(this SQLiteAsyncConnection conn, object pk, bool recursive = false) where T : new() => Locked.Run(conn, c => c.FindWithChildren<T>(pk, recursive));
        public static Task<List<T>> GetAllWithChildrenAsync<T>(this SQLiteAsyncConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
            => Locked.Run(conn, c => c.GetAllWithChildren(filter, recursive));
    }

    public static class WriteOperations
    {
        public static Task InsertWithChildrenAsync(this SQLiteAsyncConnection conn, object element, bool recursive = false) => Locked.Run(conn, c => { c.InsertWithChildren(element, recursive); return 0; });
        public static Task InsertOrReplaceWithChildrenAsync(this SQLiteAsyncConnection conn, object element, bool recursive = false) => Locked.Run(conn, c => { c.InsertOrReplaceWithChildren(element, recursive); return 0; });
        public static Task InsertAllWithChildrenAsync(this SQLiteAsyncConnection conn, IEnumerable elements, bool recursive = false) => Locked.Run(conn, c => { c.InsertAllWithChildren(elements, recursive); return 0; });
        public static Task InsertOrReplaceAllWithChildrenAsync(this SQLiteAsyncConnection conn, IEnumerable elements, bool recursive = false) => Locked.Run(conn, c => { c.InsertOrReplaceAllWithChildren(elements, recursive); return 0; });
        public static Task UpdateWithChildrenAsync(this SQLiteAsyncConnection conn, object element) => Locked.Run(conn, c => { c.UpdateWithChildren(element); return 0; });
        public static Task DeleteAsync(this SQLiteAsyncConnection conn, object element, bool recursive) => Locked.Run(conn, c => { c.Delete(element, recursive); return 0; });
        public static Task DeleteAllAsync(this SQLiteAsyncConnection conn, IEnumerable elements, bool recursive = false) => Locked.Run(conn, c => { c.DeleteAll(elements, recursive); return 0; });
    }

    static class Locked
    {
        public static Task<T> Run<T>(SQLiteAsyncConnection conn, Func<SQLiteConnection, T> action) => Task.Run(() =>
        {
            var c = conn.GetConnection();
            using (c.Lock()) return action(c);
        });
    }
}
