// Stand-in for SQLiteNetExtensions.Extensions: reading and writing [TextBlob] (JSON), [OneToMany] and [ManyToOne] properties over sqlite-net.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Attributes;

namespace SQLiteNetExtensions.Extensions
{
    public static class ReadOperations
    {
        public static void GetChildren<T>(this SQLiteConnection conn, T element, bool recursive = false)
            => Relations.Read(conn, element, recursive, new Dictionary<(Type, object), object>());

        public static T GetWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : new()
        {
            var element = conn.Get<T>(pk);
            conn.GetChildren(element, recursive);
            return element;
        }

        public static T FindWithChildren<T>(this SQLiteConnection conn, object pk, bool recursive = false) where T : new()
        {
            var element = conn.Find<T>(pk);
            if (element != null) conn.GetChildren(element, recursive);
            return element;
        }

        public static List<T> GetAllWithChildren<T>(this SQLiteConnection conn, Expression<Func<T, bool>> filter = null, bool recursive = false) where T : new()
        {
            var list = (filter == null ? conn.Table<T>() : conn.Table<T>().Where(filter)).ToList();
            var seen = new Dictionary<(Type, object), object>();
            foreach (var item in list) Relations.Read(conn, item, recursive, seen);
            return list;
        }
    }

    public static class WriteOperations
    {
        public static void InsertWithChildren(this SQLiteConnection conn, object element, bool recursive = false) => conn.InsertAllWithChildren(new[] { element }, recursive);
        public static void InsertOrReplaceWithChildren(this SQLiteConnection conn, object element, bool recursive = false) => conn.InsertOrReplaceAllWithChildren(new[] { element }, recursive);

        public static void InsertAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
            => Relations.InTransaction(conn, () => { var done = Relations.NewSet(); foreach (var e in elements) Relations.Write(conn, e, recursive, Relations.Mode.Insert, done); });

        public static void InsertOrReplaceAllWithChildren(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
            => Relations.InTransaction(conn, () => { var done = Relations.NewSet(); foreach (var e in elements) Relations.Write(conn, e, recursive, Relations.Mode.Replace, done); });

        public static void UpdateWithChildren(this SQLiteConnection conn, object element)
            => Relations.InTransaction(conn, () => Relations.Write(conn, element, false, Relations.Mode.Update, Relations.NewSet()));

        public static void Delete(this SQLiteConnection conn, object element, bool recursive)
            => Relations.InTransaction(conn, () => Relations.Delete(conn, element, recursive, Relations.NewSet()));

        public static void DeleteAll(this SQLiteConnection conn, IEnumerable elements, bool recursive = false)
            => Relations.InTransaction(conn, () => { var done = Relations.NewSet(); foreach (var e in elements) Relations.Delete(conn, e, recursive, done); });
    }

    static class Relations
    {
        public enum Mode { Insert, Replace, Update }

        public static HashSet<object> NewSet() => new HashSet<object>(ReferenceEqualityComparer.Instance);

        public static void InTransaction(SQLiteConnection conn, Action action)
        {
            if (conn.IsInTransaction) action();
            else conn.RunInTransaction(action);
        }

        static IEnumerable<(PropertyInfo Prop, RelationshipAttribute Attr)> Of(Type type)
            => type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => (p, p.GetCustomAttribute<RelationshipAttribute>(true))).Where(x => x.Item2 != null);

        static Type ElementType(Type t) => t.IsArray ? t.GetElementType() : t.GetGenericArguments().FirstOrDefault();

        static PropertyInfo ForeignKeyOf(Type owner, Type target, string name)
            => name != null ? owner.GetProperty(name)
                : owner.GetProperties().FirstOrDefault(p => p.GetCustomAttribute<ForeignKeyAttribute>(true)?.ForeignType is Type f && f.IsAssignableFrom(target))
                  ?? throw new InvalidOperationException($"No [ForeignKey(typeof({target.Name}))] property in {owner.Name}");

        static object Pk(SQLiteConnection conn, object o) => conn.GetMapping(o.GetType()).PK?.GetValue(o);

        static object ConvertTo(object value, Type type)
        {
            if (value == null) return null;
            var u = Nullable.GetUnderlyingType(type) ?? type;
            return u.IsInstanceOfType(value) ? value : Convert.ChangeType(value, u);
        }

        public static void Read(SQLiteConnection conn, object o, bool recursive, Dictionary<(Type, object), object> seen)
        {
            if (o == null) return;
            var type = o.GetType();
            if (Pk(conn, o) is object key) seen[(type, key)] = o;
            foreach (var (prop, attr) in Of(type))
            {
                if (attr is TextBlobAttribute blob)
                {
                    var text = type.GetProperty(blob.TextProperty)?.GetValue(o) as string;
                    prop.SetValue(o, string.IsNullOrEmpty(text) ? null : JsonConvert.DeserializeObject(text, prop.PropertyType));
                }
                else if (attr is OneToManyAttribute)
                {
                    var childType = ElementType(prop.PropertyType);
                    var map = conn.GetMapping(childType);
                    var column = map.FindColumnWithPropertyName(ForeignKeyOf(childType, type, attr.ForeignKey).Name).Name;
                    var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(childType));
                    foreach (var row in conn.Query(map, $"select * from \"{map.TableName}\" where \"{column}\" = ?", Pk(conn, o)))
                    {
                        var rowKey = (childType, map.PK?.GetValue(row));
                        if (map.PK != null && seen.TryGetValue(rowKey, out var known)) { list.Add(known); continue; }
                        list.Add(row);
                        if (recursive && attr.IsCascadeRead) Read(conn, row, true, seen);
                        else if (map.PK != null) seen[rowKey] = row;
                    }
                    if (prop.PropertyType.IsArray)
                    {
                        var array = Array.CreateInstance(childType, list.Count);
                        list.CopyTo(array, 0);
                        prop.SetValue(o, array);
                    }
                    else prop.SetValue(o, prop.PropertyType.IsInstanceOfType(list) ? list : Activator.CreateInstance(prop.PropertyType, list));
                }
                else if (attr is ManyToOneAttribute)
                {
                    var fk = ForeignKeyOf(type, prop.PropertyType, attr.ForeignKey).GetValue(o);
                    object target = null;
                    if (fk != null && !seen.TryGetValue((prop.PropertyType, fk), out target))
                    {
                        target = conn.Find(fk, conn.GetMapping(prop.PropertyType));
                        if (target != null)
                        {
                            if (recursive && attr.IsCascadeRead) Read(conn, target, true, seen);
                            else seen[(prop.PropertyType, fk)] = target;
                        }
                    }
                    prop.SetValue(o, target);
                }
            }
        }

        public static void Write(SQLiteConnection conn, object o, bool recursive, Mode mode, HashSet<object> done)
        {
            if (o == null || !done.Add(o)) return;
            var type = o.GetType();
            var relations = Of(type).ToList();
            foreach (var (prop, attr) in relations)
            {
                if (attr is TextBlobAttribute blob)
                {
                    var value = prop.GetValue(o);
                    type.GetProperty(blob.TextProperty).SetValue(o, value == null ? null : JsonConvert.SerializeObject(value));
                }
                else if (attr is ManyToOneAttribute && prop.GetValue(o) is object target && !attr.ReadOnly)
                {
                    if (recursive && attr.IsCascadeInsert) Write(conn, target, true, mode, done);
                    var fk = ForeignKeyOf(type, prop.PropertyType, attr.ForeignKey);
                    fk.SetValue(o, ConvertTo(Pk(conn, target), fk.PropertyType));
                }
            }
            if (mode == Mode.Insert) conn.Insert(o, type);
            else if (mode == Mode.Replace) conn.InsertOrReplace(o, type);
            else conn.Update(o, type);
            foreach (var (prop, attr) in relations)
            {
                if (!(attr is OneToManyAttribute) || attr.ReadOnly || !(prop.GetValue(o) is IEnumerable children)) continue;
                var fk = ForeignKeyOf(ElementType(prop.PropertyType), type, attr.ForeignKey);
                var key = ConvertTo(Pk(conn, o), fk.PropertyType);
                foreach (var child in children)
                {
                    if (child == null) continue;
                    fk.SetValue(child, key);
                    if (recursive && attr.IsCascadeInsert && mode != Mode.Update) Write(conn, child, true, mode, done);
                    else conn.Update(child);
                }
            }
        }

        public static void Delete(SQLiteConnection conn, object o, bool recursive, HashSet<object> done)
        {
            if (o == null || !done.Add(o)) return;
            if (recursive)
                foreach (var (prop, attr) in Of(o.GetType()).Where(r => r.Attr.IsCascadeDelete && !(r.Attr is TextBlobAttribute)))
                {
                    var value = prop.GetValue(o);
                    if (value is IEnumerable children && attr is OneToManyAttribute) foreach (var child in children) Delete(conn, child, true, done);
                    else if (attr is ManyToOneAttribute) Delete(conn, value, true, done);
                }
            conn.Delete(o);
        }
    }
}
