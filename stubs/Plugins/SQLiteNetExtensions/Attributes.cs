// Stand-in for SQLiteNetExtensions: relationship attributes. They derive from sqlite-net's Ignore so that the relationship properties are not columns.
using System;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    [Flags]
    public enum CascadeOperation { None = 0, CascadeRead = 1, CascadeInsert = 2, CascadeDelete = 4, All = CascadeRead | CascadeInsert | CascadeDelete }

    [AttributeUsage(AttributeTargets.Property)]
    public abstract class RelationshipAttribute : IgnoreAttribute
    {
        protected RelationshipAttribute(string foreignKey, string inverseProperty) { ForeignKey = foreignKey; InverseProperty = inverseProperty; }
        public string ForeignKey { get; }
        public string InverseProperty { get; }
        public CascadeOperation CascadeOperations { get; set; }
        public bool ReadOnly { get; set; }
        public bool IsCascadeRead => CascadeOperations.HasFlag(CascadeOperation.CascadeRead);
        public bool IsCascadeInsert => CascadeOperations.HasFlag(CascadeOperation.CascadeInsert);
        public bool IsCascadeDelete => CascadeOperations.HasFlag(CascadeOperation.CascadeDelete);
    }

    public class OneToManyAttribute : RelationshipAttribute
    {
        public OneToManyAttribute(string inverseForeignKey = null, string inverseProperty = null) : base(inverseForeignKey, inverseProperty) { }
    }

    public class ManyToOneAttribute : RelationshipAttribute
    {
        public ManyToOneAttribute(string foreignKey = null, string inverseProperty = null) : base(foreignKey, inverseProperty) { }
    }

    public class TextBlobAttribute : RelationshipAttribute
    {
        public TextBlobAttribute(string textProperty) : base(null, null) { TextProperty = textProperty; }
        public string TextProperty { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ForeignKeyAttribute : IndexedAttribute
    {
        public ForeignKeyAttribute(Type foreignType) { ForeignType = foreignType; }
        public Type ForeignType { get; }
    }
}
