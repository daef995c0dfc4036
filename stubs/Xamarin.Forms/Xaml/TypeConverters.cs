// Stand-in for Xamarin.Forms: TypeConverter and the converters that turn XAML attribute strings into values.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Xamarin.Forms.Xaml;

namespace Xamarin.Forms
{
    public abstract class TypeConverter
    {
        /// <summary>
        /// A null source type gives false in this stub, unlike Xamarin.Forms, where
        /// TypeConverter.CanConvertFrom throws ArgumentNullException.
        /// </summary>
        public virtual bool CanConvertFrom(Type sourceType) => sourceType == typeof(string);
        public virtual object ConvertFromInvariantString(string value) => throw new NotSupportedException();
    }

    public class GridLengthTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var v = value?.Trim() ?? throw new InvalidOperationException("Cannot convert null into GridLength");
            if (v.Equals("auto", StringComparison.OrdinalIgnoreCase)) return GridLength.Auto;
            if (v == "*") return new GridLength(1, GridUnitType.Star);
            if (v.EndsWith("*", StringComparison.Ordinal)) return new GridLength(XamlValues.Number(v.Substring(0, v.Length - 1)), GridUnitType.Star);
            return new GridLength(XamlValues.Number(v), GridUnitType.Absolute);
        }
    }

    public class RowDefinitionCollectionTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var c = new RowDefinitionCollection();
            foreach (var p in value.Split(',')) c.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(p) });
            return c;
        }
    }

    public class ColumnDefinitionCollectionTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var c = new ColumnDefinitionCollection();
            foreach (var p in value.Split(',')) c.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString(p) });
            return c;
        }
    }

    public class FontSizeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var v = value?.Trim();
            if (double.TryParse(v, NumberStyles.Number, CultureInfo.InvariantCulture, out var d)) return d;
            if (Enum.TryParse(v?.Replace("NamedSize.", ""), true, out NamedSize ns)) return Device.GetNamedSize(ns, typeof(Label));
            throw new InvalidOperationException($"Cannot convert \"{value}\" into font size");
        }
    }

    public class FontAttributesConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var r = FontAttributes.None;
            foreach (var p in (value ?? "").Split(',', '|').Select(s => s.Trim()).Where(s => s.Length > 0))
                r |= Enum.TryParse(p, true, out FontAttributes a) ? a : throw new InvalidOperationException($"Cannot convert \"{value}\" into FontAttributes");
            return r;
        }
    }

    public class TextAlignmentConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            var v = value?.Trim().Replace("TextAlignment.", "");
            if (string.Equals(v, "left", StringComparison.OrdinalIgnoreCase)) return TextAlignment.Start;
            if (string.Equals(v, "right", StringComparison.OrdinalIgnoreCase)) return TextAlignment.End;
            if (string.Equals(v, "middle", StringComparison.OrdinalIgnoreCase)) return TextAlignment.Center;
            return Enum.TryParse(v, true, out TextAlignment a) ? a : throw new InvalidOperationException($"Cannot convert \"{value}\" into TextAlignment");
        }
    }

    public class VisualTypeConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
            => typeof(VisualMarker).GetProperty(value?.Trim() ?? "", BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase)?.GetValue(null)
                ?? throw new InvalidOperationException($"Cannot convert \"{value}\" into IVisual");
    }

    public class ImageSourceConverter : TypeConverter
    {
        public override object ConvertFromInvariantString(string value)
        {
            // A null string gives null here, unlike the Xamarin.Forms ImageSourceConverter, which
            // throws InvalidOperationException for null.
            if (value == null) return null;
            return Uri.TryCreate(value, UriKind.Absolute, out var uri) && uri.Scheme != "file" ? ImageSource.FromUri(uri) : ImageSource.FromFile(value);
        }
    }
}

namespace Xamarin.Forms.Xaml
{
    static class XamlValues
    {
        static readonly Dictionary<Type, Func<TypeConverter>> Known = new Dictionary<Type, Func<TypeConverter>>
        {
            [typeof(GridLength)] = () => new GridLengthTypeConverter(),
            [typeof(RowDefinitionCollection)] = () => new RowDefinitionCollectionTypeConverter(),
            [typeof(ColumnDefinitionCollection)] = () => new ColumnDefinitionCollectionTypeConverter(),
            [typeof(FontAttributes)] = () => new FontAttributesConverter(),
            [typeof(TextAlignment)] = () => new TextAlignmentConverter(),
            [typeof(ImageSource)] = () => new ImageSourceConverter(),
            [typeof(IVisual)] = () => new VisualTypeConverter(),
        };

        public static double Number(string s) => double.Parse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);

        // member: the PropertyInfo / BindableProperty field / attached setter the value is for (for [TypeConverter] and FontSize).
        public static object FromString(string s, Type type, MemberInfo member, XamlTypeResolver resolver, string memberName = null)
        {
            if (type == typeof(string) || type == typeof(object)) return s;
            var conv = Converter(member) ?? Converter(type);
            if (conv != null) return conv is TypeConverter xc ? xc.ConvertFromInvariantString(s) : ((System.ComponentModel.TypeConverter)conv).ConvertFromInvariantString(s);
            memberName ??= member?.Name;
            if ((type == typeof(double) || type == typeof(double?)) && memberName != null && memberName.StartsWith("FontSize", StringComparison.Ordinal))
                return new FontSizeConverter().ConvertFromInvariantString(s);
            var t = Nullable.GetUnderlyingType(type) ?? type;
            if (Known.TryGetValue(t, out var k)) return k().ConvertFromInvariantString(s);
            if (t.IsEnum) return Enum.Parse(t, string.Join(",", s.Split(',', '|').Select(p => p.Trim().Replace(t.Name + ".", ""))), true);
            if (t == typeof(bool)) return bool.Parse(s.Trim());
            if (t == typeof(char)) return s.Length > 0 ? s[0] : '\0';
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(s.Trim(), t, CultureInfo.InvariantCulture);
            if (t == typeof(TimeSpan)) return TimeSpan.Parse(s.Trim(), CultureInfo.InvariantCulture);
            if (t == typeof(DateTime)) return DateTime.Parse(s.Trim(), CultureInfo.InvariantCulture);
            if (t == typeof(Uri)) return new Uri(s.Trim(), UriKind.RelativeOrAbsolute);
            if (t == typeof(Type)) return (resolver ?? throw new XamlParseException("No type resolver for " + s)).Resolve(s);
            if (t == typeof(Color)) return ColorFrom(s.Trim());
            if (typeof(ImageSource).IsAssignableFrom(t)) return new ImageSourceConverter().ConvertFromInvariantString(s);
            var name = s.Trim();
            if (name.StartsWith(t.Name + ".", StringComparison.Ordinal)) name = name.Substring(t.Name.Length + 1);
            if (StaticMember(t, name, out var sv)) return sv;
            var parts = s.Split(',');
            if (t.IsValueType && parts.All(p => double.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out _)))
            {
                var ctor = t.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == parts.Length && c.GetParameters().All(p => p.ParameterType == typeof(double)));
                if (ctor != null) return ctor.Invoke(parts.Select(p => (object)Number(p)).ToArray());
            }
            var op = t.GetMethods(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(m => m.Name == "op_Implicit" && m.ReturnType == t && m.GetParameters()[0].ParameterType == typeof(string));
            if (op != null) return op.Invoke(null, new object[] { s });
            var parse = t.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null) return parse.Invoke(null, new object[] { s });
            throw new XamlParseException($"Cannot convert \"{s}\" into {type.FullName}");
        }

        static object Converter(MemberInfo m)
        {
            if (m == null) return null;
            foreach (var a in m.GetCustomAttributes(true))
            {
                var at = a.GetType();
                if (at.Name != "TypeConverterAttribute") continue;
                var ct = (at.GetProperty("ConverterTypeName")?.GetValue(a) as string) is string n && n.Length > 0 ? Type.GetType(n) : null;
                ct ??= at.GetProperty("ConverterType")?.GetValue(a) as Type;
                if (ct != null && (typeof(TypeConverter).IsAssignableFrom(ct) || typeof(System.ComponentModel.TypeConverter).IsAssignableFrom(ct)) && ct != typeof(System.ComponentModel.TypeConverter))
                    return Activator.CreateInstance(ct);
            }
            return null;
        }

        static bool StaticMember(Type t, string name, out object value)
        {
            const BindingFlags f = BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase;
            var fi = t.GetField(name, f);
            if (fi != null && t.IsAssignableFrom(fi.FieldType)) { value = fi.GetValue(null); return true; }
            var pi = t.GetProperty(name, f);
            if (pi != null && t.IsAssignableFrom(pi.PropertyType) && pi.GetIndexParameters().Length == 0) { value = pi.GetValue(null); return true; }
            value = null;
            return false;
        }

        static Color ColorFrom(string s)
        {
            if (s.StartsWith("#", StringComparison.Ordinal)) return Color.FromHex(s);
            var name = s.StartsWith("Color.", StringComparison.Ordinal) ? s.Substring(6) : s;
            if (StaticMember(typeof(Color), name, out var v)) return (Color)v;
            var known = System.Drawing.Color.FromName(name);
            if (known.IsKnownColor) return Color.FromHex($"#{known.A:X2}{known.R:X2}{known.G:X2}{known.B:X2}");
            throw new XamlParseException($"Cannot convert \"{s}\" into Color");
        }
    }
}
