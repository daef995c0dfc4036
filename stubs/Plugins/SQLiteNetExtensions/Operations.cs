// Stand-in for SQLiteNetExtensions.Extensions: reading and writing [TextBlob] properties (JSON in a text column) over sqlite-net.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        /// <summary>
        /// Only [TextBlob] properties are filled in: relationship properties such as [OneToMany]
        /// stay unloaded, where the plugin reads the related rows too.
        /// </summary>
        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn) where T : new()
        {
            var list = conn.Table<T>().ToList();
            foreach (var item in list) Blobs.Read(item);
            return list;
        }
    }

    public static class WriteOperations
    {
        /// <summary>
        /// Likewise only the given rows go in, without the related objects the plugin would insert
        /// with them.
        /// </summary>
        public static void InsertAllWithChildren(this SQLiteConnection conn, IEnumerable elements)
        {
            void Insert()
            {
                var done = new HashSet<object>(ReferenceEqualityComparer.Instance);
                foreach (var e in elements)
                {
                    if (e == null || !done.Add(e)) continue;
                    Blobs.Write(e);
                    conn.Insert(e, e.GetType());
                }
            }
            if (conn.IsInTransaction) Insert(); else conn.RunInTransaction(Insert);
        }
    }

    static class Blobs
    {
        static IEnumerable<(PropertyInfo Prop, PropertyInfo Text)> Of(Type type)
            => type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => (p, p.GetCustomAttribute<TextBlobAttribute>(true))).Where(x => x.Item2 != null)
                .Select(x => (x.p, type.GetProperty(x.Item2.TextProperty)));

        public static void Read(object o)
        {
            foreach (var (prop, text) in Of(o.GetType()))
            {
                var json = text?.GetValue(o) as string;
                prop.SetValue(o, string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject(json, prop.PropertyType));
            }
        }

        public static void Write(object o)
        {
            foreach (var (prop, text) in Of(o.GetType()))
            {
                var value = prop.GetValue(o);
                text.SetValue(o, value == null ? null : JsonConvert.SerializeObject(value));
            }
        }
    }
}
