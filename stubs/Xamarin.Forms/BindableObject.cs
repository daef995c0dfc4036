// Stand-in for Xamarin.Forms: BindableObject and BindableProperty, an in-memory layered value store.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
    /// <summary>
    /// Keeps each BindableObject's property values in per-property slots, where the latest trigger
    /// value wins over a local value, which wins over a styled value, which wins over the default.
    /// Every write is converted, validated and coerced, and then Update picks the winning layer and
    /// raises the change callbacks and PropertyChanged. Bindings attach to slots and are applied
    /// again whenever BindingContext changes.
    /// </summary>
    public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

    public sealed class BindableProperty
    {
        public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
        public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
        public delegate object CoerceValueDelegate(BindableObject bindable, object value);
        public delegate object CreateDefaultValueDelegate(BindableObject bindable);

        public string PropertyName { get; }
        public Type ReturnType { get; }
        public Type DeclaringType { get; }
        public object DefaultValue { get; }
        public BindingMode DefaultBindingMode { get; }
        public bool IsReadOnly { get; private set; }
        internal BindingPropertyChangedDelegate Changed;
        internal BindingPropertyChangingDelegate Changing;
        internal ValidateValueDelegate Validate;
        internal CoerceValueDelegate Coerce;
        internal CreateDefaultValueDelegate DefaultCreator;

        /// <summary>
        /// A null property name is accepted here, whereas Xamarin.Forms throws
        /// ArgumentNullException for it.
        /// </summary>
        BindableProperty(string name, Type returnType, Type declaringType, object defaultValue, BindingMode mode, ValidateValueDelegate validate,
            BindingPropertyChangedDelegate changed, BindingPropertyChangingDelegate changing, CoerceValueDelegate coerce, CreateDefaultValueDelegate creator)
        {
            PropertyName = name; ReturnType = returnType; DeclaringType = declaringType;
            if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null) defaultValue = Activator.CreateInstance(returnType);
            DefaultValue = defaultValue == null ? null : ConvertTo(defaultValue, returnType);
            DefaultBindingMode = mode == BindingMode.Default ? BindingMode.OneWay : mode;
            Validate = validate; Changed = changed; Changing = changing; Coerce = coerce; DefaultCreator = creator;
        }

        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);

        public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWay,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
            => Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);

        public static BindablePropertyKey CreateReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue = null, BindingMode defaultBindingMode = BindingMode.OneWayToSource,
            ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null, BindingPropertyChangingDelegate propertyChanging = null,
            CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
        {
            var p = Create(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator);
            p.IsReadOnly = true;
            return new BindablePropertyKey(p);
        }

        public override string ToString() => DeclaringType?.Name + "." + PropertyName;

        internal static object ConvertTo(object value, Type type)
        {
            if (type == null || value == null || type == typeof(object) || type.IsInstanceOfType(value)) return value;
            var u = Nullable.GetUnderlyingType(type) ?? type;
            if (u.IsInstanceOfType(value)) return value;
            if (u == typeof(string)) return value is IFormattable f ? f.ToString(null, CultureInfo.CurrentCulture) : value.ToString();
            var op = FindImplicit(u, value.GetType());
            if (op != null) return op.Invoke(null, new[] { value });
            if (u.IsEnum)
            {
                if (value is string s) return Enum.Parse(u, s, true);
                return Enum.ToObject(u, value);
            }
            if (value is string str && u == typeof(Color)) return Color.FromHex(str);
            if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(u))
            {
                try { return System.Convert.ChangeType(value, u, CultureInfo.InvariantCulture); } catch (Exception) { }
            }
            throw new InvalidCastException($"Cannot convert {value.GetType().Name} to {type.Name}");
        }

        static MethodInfo FindImplicit(Type to, Type from)
        {
            foreach (var t in new[] { to, from })
                foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    if (m.Name == "op_Implicit" && m.ReturnType == to && m.GetParameters()[0].ParameterType.IsAssignableFrom(from)) return m;
            return null;
        }

        internal static bool TryConvert(ref object value, Type type)
        {
            if (value == null) return type == null || !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            try { value = ConvertTo(value, type); return true; } catch (Exception) { return false; }
        }
    }

    public sealed class BindablePropertyKey
    {
        internal BindablePropertyKey(BindableProperty p) { BindableProperty = p; }
        public BindableProperty BindableProperty { get; }
    }

    public abstract class BindableObject : INotifyPropertyChanged
    {
        internal sealed class Slot
        {
            public object Local, Styled, Value;
            public bool HasLocal, HasStyled, Inherited;
            public List<KeyValuePair<object, object>> Triggers;
            public BindingExpression Binding;
            public string DynKey;
            public bool DynStyled;
        }

        public static readonly BindableProperty BindingContextProperty = BindableProperty.Create(nameof(BindingContext), typeof(object), typeof(BindableObject), null,
            propertyChanged: (b, o, n) => b.BindingContextChangedCore());

        readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler BindingContextChanged;

        public object BindingContext { get => GetValue(BindingContextProperty); set => SetValue(BindingContextProperty, value); }

        internal Slot GetSlot(BindableProperty p, bool create)
        {
            if (_slots.TryGetValue(p, out var s) || !create) return s;
            s = new Slot { Value = p.DefaultCreator != null ? p.DefaultCreator(this) : p.DefaultValue };
            _slots[p] = s;
            return s;
        }

        internal IEnumerable<KeyValuePair<BindableProperty, Slot>> Slots => new List<KeyValuePair<BindableProperty, Slot>>(_slots);

        public object GetValue(BindableProperty property)
        {
            if (property == null) throw new ArgumentNullException(nameof(property));
            if (_slots.TryGetValue(property, out var s)) return s.Value;
            if (property.DefaultCreator != null) return GetSlot(property, true).Value;
            return property.DefaultValue;
        }

        public void SetValue(BindableProperty property, object value)
        {
            // A null property gives a NullReferenceException here rather than the
            // ArgumentNullException that Xamarin.Forms throws.
            if (property.IsReadOnly) throw new InvalidOperationException($"{property.PropertyName} is read-only");
            SetValueCore(property, value, true);
        }

        /// <summary>
        /// A null key gives a NullReferenceException here, unlike Xamarin.Forms, which throws
        /// ArgumentNullException.
        /// </summary>
        public void SetValue(BindablePropertyKey propertyKey, object value) => SetValueCore(propertyKey.BindableProperty, value, true);

        internal void SetInternal(BindableProperty p, object value) => SetValueCore(p, value, false);

        internal void SetValueCore(BindableProperty p, object value, bool manual)
        {
            var s = GetSlot(p, true);
            if (manual)
            {
                if (s.Binding != null && s.Binding.Mode == BindingMode.OneWay) { s.Binding.Detach(); s.Binding = null; }
                if (!s.DynStyled) s.DynKey = null;
            }
            if (!BindableProperty.TryConvert(ref value, p.ReturnType)) return; // as Xamarin.Forms does, a value of the wrong type is ignored
            value = Coerce(p, value);
            s.Local = value; s.HasLocal = true;
            if (p == BindingContextProperty) s.Inherited = false;
            Update(p, s);
        }

        object Coerce(BindableProperty p, object value)
        {
            if (!BindableProperty.TryConvert(ref value, p.ReturnType))
                throw new ArgumentException($"Value of type {value?.GetType().Name ?? "null"} is not valid for {p}");
            if (p.Validate != null && !p.Validate(this, value)) throw new ArgumentException($"Value is an invalid value for {p.PropertyName}", nameof(value));
            if (p.Coerce != null) value = p.Coerce(this, value);
            return value;
        }

        internal void SetFromBinding(BindableProperty p, object value)
        {
            if (!BindableProperty.TryConvert(ref value, p.ReturnType)) return;
            try { value = Coerce(p, value); } catch (ArgumentException) { return; }
            var s = GetSlot(p, true);
            s.Local = value; s.HasLocal = true;
            if (p == BindingContextProperty) s.Inherited = false;
            Update(p, s);
        }

        internal void SetStyled(BindableProperty p, object value, bool has)
        {
            var s = GetSlot(p, true);
            try { s.Styled = has ? Coerce(p, value) : null; } catch (ArgumentException) { return; }
            s.HasStyled = has;
            Update(p, s);
        }

        internal void SetTriggered(BindableProperty p, object owner, object value, bool add)
        {
            var s = GetSlot(p, true);
            s.Triggers ??= new List<KeyValuePair<object, object>>();
            s.Triggers.RemoveAll(kv => kv.Key == owner);
            if (add) try { s.Triggers.Add(new KeyValuePair<object, object>(owner, Coerce(p, value))); } catch (ArgumentException) { }
            Update(p, s);
        }

        /// <summary>
        /// No PropertyChanging event is raised here, unlike Xamarin.Forms, whose BindableObject
        /// raises one before the value changes; only the property's own changing callback runs.
        /// </summary>
        void Update(BindableProperty p, Slot s)
        {
            object v = s.Triggers != null && s.Triggers.Count > 0 ? s.Triggers[s.Triggers.Count - 1].Value
                : s.HasLocal ? s.Local : s.HasStyled ? s.Styled : (p.DefaultCreator != null ? s.Value : p.DefaultValue);
            var old = s.Value;
            if (p == BindingContextProperty ? ReferenceEquals(old, v) : Equals(old, v)) return;
            p.Changing?.Invoke(this, old, v);
            s.Value = v;
            OnPropertyChanged(p.PropertyName);
            s.Binding?.TargetChanged(v);
            p.Changed?.Invoke(this, old, v);
        }

        public bool IsSet(BindableProperty targetProperty)
        {
            var s = GetSlot(targetProperty, false);
            return s != null && (s.HasLocal || s.HasStyled || (s.Triggers?.Count ?? 0) > 0);
        }

        public void SetBinding(BindableProperty targetProperty, BindingBase binding)
        {
            if (targetProperty == null) throw new ArgumentNullException(nameof(targetProperty));
            if (binding == null) throw new ArgumentNullException(nameof(binding));
            var s = GetSlot(targetProperty, true);
            s.Binding?.Detach();
            if (!s.DynStyled) s.DynKey = null;
            s.Binding = binding.CreateExpression(this, targetProperty);
            s.Binding.Apply();
        }

        public void RemoveBinding(BindableProperty property)
        {
            var s = GetSlot(property, false);
            if (s?.Binding == null) return;
            s.Binding.Detach(); s.Binding = null;
        }

        internal BindingBase GetBinding(BindableProperty p) => GetSlot(p, false)?.Binding?.Binding;

        internal void ApplyBindingsCore(bool relativeOnly)
        {
            foreach (var kv in Slots)
                if (kv.Value.Binding != null && (!relativeOnly || kv.Value.Binding.UsesAncestors)) kv.Value.Binding.Apply();
        }

        public static void SetInheritedBindingContext(BindableObject bindable, object value)
        {
            if (bindable == null) return;
            var s = bindable.GetSlot(BindingContextProperty, true);
            if (s.HasLocal && !s.Inherited) return;
            if (s.HasLocal && ReferenceEquals(s.Local, value)) return;
            s.Local = value; s.HasLocal = true; s.Inherited = true;
            bindable.Update(BindingContextProperty, s);
        }

        void BindingContextChangedCore()
        {
            foreach (var kv in Slots)
                if (kv.Value.Binding != null && kv.Key != BindingContextProperty) kv.Value.Binding.Apply();
            PropagateBindingContext();
            OnBindingContextChanged();
        }

        internal virtual void PropagateBindingContext() { }

        protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Detach marks each path binding as detached for good, so a later Apply on it does
        /// nothing, while Xamarin.Forms' UnapplyBindings leaves bindings able to be applied again.
        /// </summary>
        protected void UnapplyBindings()
        {
            foreach (var kv in Slots) kv.Value.Binding?.Detach();
        }
    }
}
