/*
 * Keeps one SQLite connection to a file in the app data folder and offers generic reads and writes
 * for any mapped type. Each public call holds one lock, makes sure the type's table exists, and
 * writes each batch in one transaction. Saves choose insert, replace, or delete-then-insert by the
 * type's key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite;
using Xamarin.Essentials;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class DataAccess
    {
        /// <summary>
        /// Created on first use of Instance, so the database file opens then.
        /// </summary>
        private static readonly Lazy<DataAccess> LazyInstance = new Lazy<DataAccess>(() => new DataAccess());
        private readonly SQLiteConnection _db;
        /// <summary>
        /// Types whose table has already been created in this process, so CreateTable runs once per
        /// type.
        /// </summary>
        private readonly HashSet<Type> _createdTables = new HashSet<Type>();
        /// <summary>
        /// Guards all use of the connection; nested calls, such as Table inside a locked block,
        /// re-enter it on the same thread.
        /// </summary>
        private readonly object _lock = new object();

        public static DataAccess Instance => LazyInstance.Value;

        private DataAccess()
        {
            Directory.CreateDirectory(FileSystem.AppDataDirectory);
            _db = new SQLiteConnection(Path.Combine(FileSystem.AppDataDirectory, "SafetyProduct.db3"),
                SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
        }

        public List<T> GetItems<T>() where T : new()
        {
            lock (_lock)
            {
                Table(typeof(T));
                return _db.Table<T>().ToList();
            }
        }

        /// <summary>
        /// Loads the whole table, then filters it in memory.
        /// </summary>
        public List<T> GetItems<T>(Func<T, bool> predicate) where T : new()
        {
            return GetItems<T>().Where(predicate).ToList();
        }

        /// <summary>
        /// Looks up by the primary key, or else by a column mapped from a property named ID; a type
        /// with neither returns default.
        /// </summary>
        public T GetItem<T>(long id) where T : new()
        {
            return FindBy<T>(Key(Table(typeof(T)))?.Name, id);
        }

        public T GetOfflineFormItem<T>(long instanceId) where T : new()
        {
            return FindBy<T>(Table(typeof(T)).FindColumnWithPropertyName("InstanceID")?.Name, instanceId);
        }

        public int GetItemCount<T>() where T : new()
        {
            lock (_lock)
            {
                Table(typeof(T));
                return _db.Table<T>().Count();
            }
        }

        public void InsertItem<T>(T item)
        {
            // Maps by the item's runtime type, so a derived object goes to its own table.
            Write(new[] { item }, o => _db.Insert(o, Table(o.GetType()).MappedType));
        }

        public void InsertItems<T>(IEnumerable<T> items)
        {
            // a row of the same key, written meanwhile by another thread refilling the same table, is replaced rather than a failure
            Write(items, o => { var map = Table(o.GetType()); if (map.PK is { IsAutoInc: false }) _db.InsertOrReplace(o, map.MappedType); else _db.Insert(o, map.MappedType); });
        }

        public void SaveItem<T>(T item)
        {
            Write(new[] { item }, Upsert);
        }

        public void SaveItems<T>(IEnumerable<T> items)
        {
            Write(items, Upsert);
        }

        /// <summary>
        /// Replaces rows by a caller-chosen key in one transaction: stored rows whose key matches
        /// an incoming item are deleted, then every incoming item is saved. With stored keys 1, 2,
        /// 3 and incoming keys 2, 4, row 2 is rewritten, row 4 added, and rows 1 and 3 kept.
        /// </summary>
        public void SaveItems<T, TKey>(IEnumerable<T> items, Func<T, TKey> key) where T : new()
        {
            lock (_lock)
            {
                var list = items?.Where(i => i != null).ToList() ?? new List<T>();
                var keys = new HashSet<TKey>(list.Select(key));
                _db.RunInTransaction(() =>
                {
                    DeleteItems(GetItems<T>().Where(i => keys.Contains(key(i))));
                    SaveItems(list);
                });
            }
        }

        public void UpdateItem<T>(T item)
        {
            Write(new[] { item }, o =>
            {
                var map = Table(o.GetType());
                // Falls back to Upsert when the type has no primary key or no stored row matched.
                if (map.PK == null || _db.Update(o, map.MappedType) == 0)
                    Upsert(o);
            });
        }

        public void DeleteItem<T>(T item)
        {
            Write(new[] { item }, Delete);
        }

        public void DeleteItems<T>(IEnumerable<T> items)
        {
            Write(items, Delete);
        }

        public void DeleteTable<T>()
        {
            lock (_lock)
            {
                _db.DeleteAll(Table(typeof(T)));
            }
        }

        private TableMapping Table(Type type)
        {
            lock (_lock)
            {
                if (_createdTables.Add(type))
                    _db.CreateTable(type);
                return _db.GetMapping(type);
            }
        }

        private static TableMapping.Column Key(TableMapping map) => map.PK ?? map.FindColumnWithPropertyName("ID");

        private T FindBy<T>(string column, object value) where T : new()
        {
            if (column == null)
                return default;
            lock (_lock)
            {
                // Returns the first matching row, or default when none matches.
                return _db.Query<T>($"select * from \"{Table(typeof(T)).TableName}\" where \"{column}\" = ?", value).FirstOrDefault();
            }
        }

        private void Write<T>(IEnumerable<T> items, Action<object> write)
        {
            // Null items are dropped. With nothing left, the call returns before locking or
            // creating a table; otherwise one failing item rolls back the whole batch.
            var list = items?.Where(i => i != null).Cast<object>().ToList();
            if (list == null || list.Count == 0)
                return;
            lock (_lock)
            {
                _db.RunInTransaction(() => list.ForEach(write));
            }
        }

        private void Upsert(object item)
        {
            var map = Table(item.GetType());
            var key = Key(map);
            var keyValue = key?.GetValue(item);
            // An auto-increment key still at its default, such as ID 0, gets a plain insert so
            // SQLite assigns the key. Any other primary key gets insert-or-replace. With only an
            // ID column, rows with that ID are deleted first, then the item is inserted.
            if (key == null || (key.IsAutoInc && IsDefault(keyValue)))
                _db.Insert(item, map.MappedType);
            else if (map.PK != null)
                _db.InsertOrReplace(item, map.MappedType);
            else
            {
                Delete(item);
                _db.Insert(item, map.MappedType);
            }
        }

        private void Delete(object item)
        {
            var map = Table(item.GetType());
            var key = Key(map);
            if (key != null)
                _db.Execute($"delete from \"{map.TableName}\" where \"{key.Name}\" = ?", key.GetValue(item));
        }

        /// <summary>
        /// Compares with a new instance of the value's runtime type, so a long key of 0 counts as
        /// default.
        /// </summary>
        private static bool IsDefault(object value) => value == null || value.Equals(Activator.CreateInstance(value.GetType()));
    }
}
