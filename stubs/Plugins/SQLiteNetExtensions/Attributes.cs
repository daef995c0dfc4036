// Stand-in for SQLiteNetExtensions: the [TextBlob] attribute. It derives from sqlite-net's Ignore so that the blobbed property is not a column.
using System;
using SQLite;

namespace SQLiteNetExtensions.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class TextBlobAttribute : IgnoreAttribute
    {
        public TextBlobAttribute(string textProperty) { TextProperty = textProperty; }
        public string TextProperty { get; }
    }
}
