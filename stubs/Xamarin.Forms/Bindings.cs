// Stand-in for Xamarin.Forms: bindings (Binding, MultiBinding, RelativeBindingSource, converters) and their evaluation.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    /// <summary>
    /// Turns Binding and MultiBinding objects into expressions attached to a target property. A
    /// PathExpression finds its source, which is the explicit Source, a relative source or the
    /// binding context. It walks the dotted and indexed path by reflection and subscribes to
    /// PropertyChanged along the way. It then converts and formats the result, pushes it into the
    /// target, and writes target changes back in two-way modes. A MultiExpression collects each
    /// child binding's value in an array and combines them through its converter or format string.
    /// </summary>
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public interface IMultiValueConverter
    {
        object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);
        object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture);
    }

    public enum RelativeBindingSourceMode { TemplatedParent, Self, FindAncestor, FindAncestorBindingContext }

    public sealed class RelativeBindingSource
    {
        public RelativeBindingSource(RelativeBindingSourceMode mode, Type ancestorType = null, int ancestorLevel = 1)
        { Mode = mode; AncestorType = ancestorType; AncestorLevel = ancestorLevel; }
        public RelativeBindingSourceMode Mode { get; }
        public Type AncestorType { get; }
        public int AncestorLevel { get; }
        public static RelativeBindingSource Self { get; } = new RelativeBindingSource(RelativeBindingSourceMode.Self);
        public static RelativeBindingSource TemplatedParent { get; } = new RelativeBindingSource(RelativeBindingSourceMode.TemplatedParent);
    }

    public abstract class BindingBase
    {
        public static readonly object DoNothing = new object();
        public BindingMode Mode { get; set; }
        public string StringFormat { get; set; }
        public object TargetNullValue { get; set; }
        public object FallbackValue { get; set; }
        internal abstract BindingExpression CreateExpression(BindableObject target, BindableProperty property, Action<object> sink = null);

        internal object Finish(object value)
        {
            if (value == null && TargetNullValue != null) return TargetNullValue;
            if (!string.IsNullOrEmpty(StringFormat)) return string.Format(CultureInfo.CurrentCulture, StringFormat, value);
            return value;
        }
    }

    public sealed class Binding : BindingBase
    {
        public const string SelfPath = ".";
        public Binding() { }
        /// <summary>
        /// A null or empty path is accepted here and binds to the source itself, whereas the
        /// Xamarin.Forms constructor throws ArgumentNullException for null and ArgumentException
        /// for an empty path.
        /// </summary>
        public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null, string stringFormat = null, object source = null)
        { Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source; }
        public string Path { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public object Source { get; set; }
        /// <summary>
        /// Nothing in this stub reads this value, and it is typed object, whereas Xamarin.Forms
        /// declares it as a string naming the event that updates the source.
        /// </summary>
        public object UpdateSourceEventName { get; set; }
        internal override BindingExpression CreateExpression(BindableObject target, BindableProperty property, Action<object> sink = null)
            => new PathExpression(this, target, property, sink);
    }

    [ContentProperty(nameof(Bindings))]
    public sealed class MultiBinding : BindingBase
    {
        public IList<BindingBase> Bindings { get; set; } = new List<BindingBase>();
        public IMultiValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        internal override BindingExpression CreateExpression(BindableObject target, BindableProperty property, Action<object> sink = null)
            => new MultiExpression(this, target, property, sink);
    }

    public static class BindableObjectExtensions
    {
        public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
            IValueConverter converter = null, string stringFormat = null)
            => self.SetBinding(targetProperty, new Binding(path, mode, converter, stringFormat: stringFormat));
    }

    internal abstract class BindingExpression
    {
        public readonly BindingBase Binding;
        protected readonly BindableObject Target;
        protected readonly BindableProperty Property;
        protected readonly Action<object> Sink;
        protected bool Updating;
        protected BindingExpression(BindingBase b, BindableObject target, BindableProperty p, Action<object> sink)
        {
            Binding = b; Target = target; Property = p; Sink = sink;
            Mode = b.Mode != BindingMode.Default ? b.Mode : p?.DefaultBindingMode ?? BindingMode.OneWay;
        }
        public BindingMode Mode { get; internal set; }
        public virtual bool UsesAncestors => false;
        public abstract void Apply();
        public abstract void Detach();
        public virtual void TargetChanged(object value) { }
        protected Type TargetType => Property?.ReturnType ?? typeof(object);

        protected void Push(object value)
        {
            if (value == BindingBase.DoNothing) return;
            Updating = true;
            try { if (Sink != null) Sink(value); else Target.SetFromBinding(Property, value); }
            finally { Updating = false; }
        }

        protected object CurrentTargetValue => Property != null ? Target.GetValue(Property) : null;
    }

    internal sealed class PathExpression : BindingExpression
    {
        sealed class Part { public string Name, Index; }
        static readonly Dictionary<string, Part[]> s_paths = new Dictionary<string, Part[]>();
        readonly Binding _b;
        readonly Part[] _parts;
        readonly List<(INotifyPropertyChanged obj, PropertyChangedEventHandler h)> _subs = new();
        Element _watched;
        object _source;
        bool _resolved, _detached;

        public PathExpression(Binding b, BindableObject target, BindableProperty p, Action<object> sink) : base(b, target, p, sink) { _b = b; _parts = Parse(b.Path); }

        public override bool UsesAncestors => _b.Source is RelativeBindingSource || (_b.Source == null && Property == BindableObject.BindingContextProperty);

        static Part[] Parse(string path)
        {
            path = (path ?? "").Trim();
            lock (s_paths)
            {
                if (s_paths.TryGetValue(path, out var r)) return r;
                var list = new List<Part>();
                foreach (var seg in path.Split('.'))
                {
                    var s = seg.Trim();
                    if (s.Length == 0) continue;
                    int i = s.IndexOf('[');
                    if (i < 0) { list.Add(new Part { Name = s }); continue; }
                    if (i > 0) list.Add(new Part { Name = s.Substring(0, i) });
                    while (i >= 0)
                    {
                        int j = s.IndexOf(']', i);
                        list.Add(new Part { Index = s.Substring(i + 1, j - i - 1).Trim() });
                        i = s.IndexOf('[', j);
                    }
                }
                return s_paths[path] = list.ToArray();
            }
        }

        object ResolveSource(out bool ok)
        {
            ok = true;
            var src = _b.Source;
            if (src is RelativeBindingSource rs)
            {
                if (rs.Mode == RelativeBindingSourceMode.Self) return Target;
                // TemplatedParent never resolves in this stub, so the binding gets its
                // FallbackValue or the property default, whereas Xamarin.Forms binds to the
                // element whose control template created the target.
                if (rs.Mode == RelativeBindingSourceMode.TemplatedParent) { ok = false; return null; }
                bool ctx = rs.Mode == RelativeBindingSourceMode.FindAncestorBindingContext;
                int level = rs.AncestorLevel < 1 ? 1 : rs.AncestorLevel;
                object prev = null;
                for (var e = (Target as Element)?.Parent; e != null; e = e.Parent)
                {
                    if (!ctx) { if (rs.AncestorType != null && rs.AncestorType.IsInstanceOfType(e) && --level == 0) return e; continue; }
                    var bc = e.BindingContext;
                    if (bc == null || ReferenceEquals(bc, prev)) continue;
                    prev = bc;
                    if (rs.AncestorType == null || rs.AncestorType.IsInstanceOfType(bc))
                        if (--level == 0) { Watch(e); return bc; }
                }
                ok = false; return null;
            }
            if (src != null) return src;
            if (Property == BindableObject.BindingContextProperty) return (Target as Element)?.Parent?.BindingContext;
            return Target.BindingContext;
        }

        void Watch(Element e)
        {
            _watched = e;
            e.PropertyChanged += OnWatched;
        }

        void OnWatched(object s, PropertyChangedEventArgs a) { if (a.PropertyName == nameof(BindableObject.BindingContext)) Apply(); }

        void Unsubscribe()
        {
            foreach (var (o, h) in _subs) o.PropertyChanged -= h;
            _subs.Clear();
            if (_watched != null) { _watched.PropertyChanged -= OnWatched; _watched = null; }
        }

        public override void Apply()
        {
            if (_detached) return;
            Unsubscribe();
            _source = ResolveSource(out bool ok);
            if (Mode == BindingMode.OneWayToSource)
            {
                if (ok) { Walk(true, out _); TargetChanged(CurrentTargetValue); }
                return;
            }
            Evaluate(ok);
        }

        void Evaluate(bool ok)
        {
            object value = null;
            _resolved = ok && Walk(Mode != BindingMode.OneTime, out value);
            if (!_resolved) { Push(_b.FallbackValue ?? Property?.DefaultValue); return; }
            if (_b.Converter != null) value = _b.Converter.Convert(value, TargetType, _b.ConverterParameter, CultureInfo.CurrentUICulture);
            Push(_b.Finish(value));
        }

        bool Walk(bool subscribe, out object value, int upTo = -1)
        {
            value = _source;
            int n = upTo < 0 ? _parts.Length : upTo;
            for (int i = 0; i < n; i++)
            {
                if (value == null) return false;
                var part = _parts[i];
                if (subscribe && value is INotifyPropertyChanged npc)
                {
                    string name = part.Name;
                    PropertyChangedEventHandler h = (s, a) =>
                    {
                        var pn = a.PropertyName;
                        if (string.IsNullOrEmpty(pn) || pn == name || (name == null && (pn == "Item[]" || pn == "Item" || pn == "Count" || pn.StartsWith("Item[")))) Reevaluate();
                    };
                    npc.PropertyChanged += h;
                    _subs.Add((npc, h));
                }
                if (!TryGet(value, part, out value)) return false;
            }
            return true;
        }

        void Reevaluate()
        {
            if (_detached || Updating) return;
            Unsubscribe();
            _source = ResolveSource(out bool ok);
            if (Mode == BindingMode.OneWayToSource) { if (ok) Walk(true, out _); return; }
            Evaluate(ok);
        }

        static PropertyInfo FindProperty(Type t, string name)
        {
            PropertyInfo best = null;
            foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                if (p.Name == name && p.GetIndexParameters().Length == 0 && (best == null || best.DeclaringType.IsAssignableFrom(p.DeclaringType))) best = p;
            return best;
        }

        static PropertyInfo FindIndexer(Type t, string index, out object arg)
        {
            arg = null;
            foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var ps = p.GetIndexParameters();
                if (ps.Length != 1) continue;
                try { arg = ps[0].ParameterType == typeof(object) ? index : System.Convert.ChangeType(index, ps[0].ParameterType, CultureInfo.InvariantCulture); return p; }
                catch (Exception) { }
            }
            return null;
        }

        static bool TryGet(object obj, Part part, out object value)
        {
            value = null;
            try
            {
                if (part.Name != null)
                {
                    var p = FindProperty(obj.GetType(), part.Name);
                    if (p == null || !p.CanRead) return false;
                    value = p.GetValue(obj);
                    return true;
                }
                if (obj is Array arr) { value = arr.GetValue(int.Parse(part.Index, CultureInfo.InvariantCulture)); return true; }
                var ip = FindIndexer(obj.GetType(), part.Index, out var arg);
                if (ip == null) return false;
                value = ip.GetValue(obj, new[] { arg });
                return true;
            }
            catch (TargetInvocationException) { return false; }
            catch (ArgumentException) { return false; }
        }

        public override void TargetChanged(object value)
        {
            if (Updating || _detached || (Mode != BindingMode.TwoWay && Mode != BindingMode.OneWayToSource) || _parts.Length == 0) return;
            if (!Walk(false, out var owner, _parts.Length - 1) || owner == null) return;
            var last = _parts[_parts.Length - 1];
            PropertyInfo p; object[] idx = null;
            if (last.Name != null) p = FindProperty(owner.GetType(), last.Name);
            else { p = FindIndexer(owner.GetType(), last.Index, out var arg); idx = new[] { arg }; }
            if (p == null || !p.CanWrite) return;
            if (_b.Converter != null) value = _b.Converter.ConvertBack(value, p.PropertyType, _b.ConverterParameter, CultureInfo.CurrentUICulture);
            if (value == BindingBase.DoNothing || !BindableProperty.TryConvert(ref value, p.PropertyType)) return;
            Updating = true;
            try { p.SetValue(owner, value, idx); }
            finally { Updating = false; }
        }

        public override void Detach() { _detached = true; Unsubscribe(); }
    }

    internal sealed class MultiExpression : BindingExpression
    {
        readonly MultiBinding _mb;
        readonly List<BindingExpression> _children = new List<BindingExpression>();
        object[] _values;
        bool _applying;

        public MultiExpression(MultiBinding b, BindableObject target, BindableProperty p, Action<object> sink) : base(b, target, p, sink)
        {
            _mb = b;
            _values = new object[b.Bindings.Count];
            for (int i = 0; i < b.Bindings.Count; i++)
            {
                int k = i;
                var c = b.Bindings[i].CreateExpression(target, null, v => { _values[k] = v; if (!_applying) Update(); });
                if (b.Bindings[i].Mode == BindingMode.Default) c.Mode = Mode;
                _children.Add(c);
            }
        }

        public override bool UsesAncestors => _children.Any(c => c.UsesAncestors);

        public override void Apply()
        {
            _applying = true;
            try { foreach (var c in _children) c.Apply(); }
            finally { _applying = false; }
            Update();
        }

        void Update()
        {
            object v;
            if (_mb.Converter != null) v = _mb.Converter.Convert((object[])_values.Clone(), TargetType, _mb.ConverterParameter, CultureInfo.CurrentUICulture);
            else if (!string.IsNullOrEmpty(_mb.StringFormat)) v = string.Format(CultureInfo.CurrentCulture, _mb.StringFormat, _values);
            else v = _values.FirstOrDefault();
            if (_mb.Converter != null && !string.IsNullOrEmpty(_mb.StringFormat)) v = string.Format(CultureInfo.CurrentCulture, _mb.StringFormat, v);
            if (v == null && _mb.TargetNullValue != null) v = _mb.TargetNullValue;
            Push(v);
        }

        public override void TargetChanged(object value)
        {
            if (Updating || _mb.Converter == null || (Mode != BindingMode.TwoWay && Mode != BindingMode.OneWayToSource)) return;
            var back = _mb.Converter.ConvertBack(value, _children.Select(_ => typeof(object)).ToArray(), _mb.ConverterParameter, CultureInfo.CurrentUICulture);
            if (back == null) return;
            for (int i = 0; i < back.Length && i < _children.Count; i++)
                if (back[i] != BindingBase.DoNothing) _children[i].TargetChanged(back[i]);
        }

        public override void Detach() { foreach (var c in _children) c.Detach(); }
    }
}
