// Stand-in for Xamarin.Forms: Element (logical tree, binding-context inheritance, dynamic resources, styles, name scopes).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public interface IElementController
    {
        void SetValueFromRenderer(BindableProperty property, object value);
        void SetValueFromRenderer(BindablePropertyKey propertyKey, object value);
    }

    internal interface IResourcesProvider
    {
        bool IsResourcesCreated { get; }
        ResourceDictionary Resources { get; set; }
    }

    public abstract class Element : BindableObject, IElementController, IDynamicResourceHandler
    {
        public static readonly BindableProperty AutomationIdProperty = BindableProperty.Create(nameof(AutomationId), typeof(string), typeof(Element));
        public static readonly BindableProperty ClassIdProperty = BindableProperty.Create(nameof(ClassId), typeof(string), typeof(Element));
        static readonly List<WeakReference<Element>> s_dynamic = new List<WeakReference<Element>>();

        Element _parent;
        string _styleId;
        bool _dynRegistered;
        Style _appliedStyle, _implicitStyle;
        readonly List<Element> _children = new List<Element>();
        ObservableCollection<Effect> _effects;

        public string AutomationId { get => (string)GetValue(AutomationIdProperty); set => SetValue(AutomationIdProperty, value); }
        public string ClassId { get => (string)GetValue(ClassIdProperty); set => SetValue(ClassIdProperty, value); }
        public string StyleId { get => _styleId; set { if (_styleId == value) return; _styleId = value; OnPropertyChanged(); } }

        public IReadOnlyList<Element> LogicalChildren => _children.AsReadOnly();

        public IList<Effect> Effects
        {
            get
            {
                if (_effects != null) return _effects;
                _effects = new ObservableCollection<Effect>();
                _effects.CollectionChanged += (s, e) =>
                {
                    foreach (Effect x in e.OldItems ?? new Effect[0]) x.Detach();
                    foreach (Effect x in e.NewItems ?? new Effect[0]) x.Attach(this);
                };
                return _effects;
            }
        }

        public Element Parent
        {
            get => _parent;
            set
            {
                if (_parent == value) return;
                _parent?._children.Remove(this);
                _parent = value;
                if (value != null)
                {
                    if (!value._children.Contains(this)) value._children.Add(this);
                    value.InheritContextTo(this);
                }
                AncestryChanged();
                OnPropertyChanged();
            }
        }

        internal virtual IEnumerable<BindableObject> ContextChildren => Enumerable.Empty<BindableObject>();

        internal void InheritContextTo(BindableObject c)
        {
            var s = c.GetSlot(BindingContextProperty, false);
            if (s?.Binding != null) s.Binding.Apply();
            else if (s == null || !s.HasLocal || s.Inherited) SetInheritedBindingContext(c, BindingContext);
            else if (c is Element e) e.RefreshAncestorBindings();
        }

        internal override void PropagateBindingContext()
        {
            foreach (var c in _children.ToArray()) InheritContextTo(c);
            foreach (var c in ContextChildren.ToArray()) InheritContextTo(c);
        }

        void RefreshAncestorBindings()
        {
            ApplyBindingsCore(true);
            foreach (var c in _children.ToArray()) c.RefreshAncestorBindings();
        }

        internal void ResourcesReplaced(ResourceDictionary old, ResourceDictionary value)
        {
            foreach (var k in (old?.Keys ?? Enumerable.Empty<string>()).Concat(value?.Keys ?? Enumerable.Empty<string>()).ToList()) ResourceChanged(k);
            AncestryChanged();
            OnPropertyChanged(nameof(IResourcesProvider.Resources));
        }

        internal void AncestryChanged()
        {
            ResolveDynamicResources(null);
            ApplyImplicitStyle();
            ApplyBindingsCore(true);
            foreach (var c in _children.ToArray()) c.AncestryChanged();
        }

        /// <summary>
        /// Gives null when neither this element nor any ancestor has a name scope, where
        /// Xamarin.Forms throws InvalidOperationException. Only the nearest scope is searched, so a
        /// name held in an outer scope is not found.
        /// </summary>
        public object FindByName(string name)
        {
            for (Element e = this; e != null; e = e.Parent)
            {
                var ns = NameScope.GetNameScope(e);
                if (ns != null) return ns.FindByName(name);
            }
            return null;
        }

        void IElementController.SetValueFromRenderer(BindableProperty property, object value) => SetInternal(property, value);
        void IElementController.SetValueFromRenderer(BindablePropertyKey propertyKey, object value) => SetInternal(propertyKey.BindableProperty, value);

        public void SetDynamicResource(BindableProperty property, string key) => SetDynamicResource(property, key, false);

        internal void SetDynamicResource(BindableProperty property, string key, bool fromStyle)
        {
            var s = GetSlot(property, true);
            if (!fromStyle && s.Binding != null) { s.Binding.Detach(); s.Binding = null; }
            if (fromStyle && s.DynKey != null && !s.DynStyled) return;
            s.DynKey = key; s.DynStyled = fromStyle;
            if (!_dynRegistered)
            {
                _dynRegistered = true;
                lock (s_dynamic) s_dynamic.Add(new WeakReference<Element>(this));
            }
            ResolveDynamicResources(null, property);
        }

        void ResolveDynamicResources(string key, BindableProperty only = null)
        {
            if (!_dynRegistered) return;
            foreach (var kv in Slots)
            {
                var s = kv.Value;
                if (s.DynKey == null || (key != null && s.DynKey != key) || (only != null && kv.Key != only)) continue;
                if (!TryFindResource(s.DynKey, out var v)) continue;
                if (s.DynStyled) SetStyled(kv.Key, v, true); else SetFromBinding(kv.Key, v);
            }
        }

        internal static void ResourceChanged(string key)
        {
            List<Element> live = new List<Element>();
            lock (s_dynamic)
            {
                s_dynamic.RemoveAll(w => !w.TryGetTarget(out _));
                foreach (var w in s_dynamic) if (w.TryGetTarget(out var e)) live.Add(e);
            }
            foreach (var e in live) e.ResolveDynamicResources(key);
        }

        internal bool TryFindResource(string key, out object value)
        {
            for (Element e = this; e != null; e = e.Parent)
                if (e is IResourcesProvider rp && rp.IsResourcesCreated && rp.Resources.TryGetValue(key, out value)) return true;
            var app = Application.Current;
            if (app != null && ((IResourcesProvider)app).IsResourcesCreated && app.Resources.TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        internal void SetAppliedStyle(Style style)
        {
            if (_appliedStyle == style) return;
            _appliedStyle?.Unapply(this);
            _appliedStyle = style;
            style?.Apply(this);
        }

        internal void OnStyleChanged(Style style)
        {
            if (style != null) SetAppliedStyle(style);
            else { _implicitStyle = null; SetAppliedStyle(null); ApplyImplicitStyle(); }
        }

        internal virtual Style ExplicitStyle => null;

        void ApplyImplicitStyle()
        {
            if (ExplicitStyle != null) return;
            // Only the element's exact runtime type name is looked up as the implicit style key.
            // Xamarin.Forms also looks up the names of base types and applies those styles when
            // ApplyToDerivedTypes is set.
            var found = TryFindResource(GetType().FullName, out var v) ? v as Style : null;
            if (found == _implicitStyle) return;
            _implicitStyle = found;
            SetAppliedStyle(found);
        }
    }

    public static class NameScopeExtensions
    {
        public static T FindByName<T>(this Element element, string name) => element.FindByName(name) is T t ? t : default;
    }

    [ContentProperty(nameof(Setters))]
    public sealed class Style
    {
        public Style() { }
        /// <summary>
        /// A null targetType is accepted in this stub, unlike Xamarin.Forms, which throws
        /// ArgumentNullException.
        /// </summary>
        public Style(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        public IList<Behavior> Behaviors { get; } = new List<Behavior>();
        public IList<TriggerBase> Triggers { get; } = new List<TriggerBase>();

        internal void Apply(BindableObject target)
        {
            foreach (var s in Setters) s.Apply(target, true);
            if (target is VisualElement ve)
            {
                foreach (var b in Behaviors) ve.Behaviors.Add(b);
                foreach (var t in Triggers) ve.Triggers.Add(t);
            }
        }

        internal void Unapply(BindableObject target)
        {
            if (target is VisualElement ve)
            {
                foreach (var b in Behaviors) ve.Behaviors.Remove(b);
                foreach (var t in Triggers) ve.Triggers.Remove(t);
            }
            foreach (var s in Setters) s.Unapply(target, true);
        }
    }

    [ContentProperty(nameof(Value))]
    public sealed class Setter
    {
        public BindableProperty Property { get; set; }
        public object Value { get; set; }

        internal void Apply(BindableObject target, bool fromStyle, object owner = null)
        {
            if (Property == null) return;
            var v = Value;
            if (v is DynamicResource dr)
            {
                if (owner == null && target is Element el) { el.SetDynamicResource(Property, dr.Key, true); return; }
                if (target is Element el2 && el2.TryFindResource(dr.Key, out var rv)) v = rv; else return;
            }
            if (v is BindingBase b) { target.SetBinding(Property, b); return; }
            if (owner == null) target.SetStyled(Property, v, true); else target.SetTriggered(Property, owner, v, true);
        }

        internal void Unapply(BindableObject target, bool fromStyle, object owner = null)
        {
            if (Property == null) return;
            if (Value is BindingBase) { target.RemoveBinding(Property); return; }
            if (owner != null) { target.SetTriggered(Property, owner, null, false); return; }
            var s = target.GetSlot(Property, false);
            if (s != null && s.DynStyled) s.DynKey = null;
            target.SetStyled(Property, null, false);
        }
    }
}

namespace Xamarin.Forms.Internals
{
    public interface INameScope
    {
        object FindByName(string name);
        void RegisterName(string name, object scopedElement);
    }

    public class NameScope : INameScope
    {
        public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope));
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();
        public object FindByName(string name) => _names.TryGetValue(name, out var o) ? o : null;
        public void RegisterName(string name, object scopedElement)
        {
            if (_names.ContainsKey(name)) throw new ArgumentException($"An element with the name \"{name}\" already exists in this NameScope");
            _names[name] = scopedElement;
        }
        public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
        public static void SetNameScope(BindableObject bindable, INameScope value)
        {
            if (bindable.GetValue(NameScopeProperty) == null) bindable.SetValue(NameScopeProperty, value);
        }
    }

    public interface IDynamicResourceHandler
    {
        void SetDynamicResource(BindableProperty property, string key);
    }

    public class DynamicResource
    {
        public DynamicResource(string key) { Key = key; }
        public string Key { get; private set; }
    }

    public interface IDataTemplate
    {
        Func<object> LoadTemplate { get; set; }
    }

    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (T item in enumeration) action(item);
        }

        public static int IndexOf<T>(this IEnumerable<T> enumerable, Func<T, bool> predicate)
        {
            int i = 0;
            foreach (T element in enumerable) { if (predicate(element)) return i; i++; }
            return -1;
        }
    }
}
