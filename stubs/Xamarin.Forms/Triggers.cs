// Stand-in for Xamarin.Forms: behaviors, triggers (DataTrigger, MultiTrigger), trigger actions and effects.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace Xamarin.Forms
{
    public interface IAttachedObject
    {
        void AttachTo(BindableObject bindable);
        void DetachFrom(BindableObject bindable);
    }

    internal sealed class AttachedCollection<T> : ObservableCollection<T> where T : BindableObject, IAttachedObject
    {
        readonly BindableObject _owner;
        public AttachedCollection(BindableObject owner) { _owner = owner; }
        protected override void InsertItem(int index, T item) { base.InsertItem(index, item); item.AttachTo(_owner); }
        protected override void RemoveItem(int index) { var item = this[index]; base.RemoveItem(index); item.DetachFrom(_owner); }
        protected override void SetItem(int index, T item) { RemoveItem(index); InsertItem(index, item); }
        protected override void ClearItems() { var items = this.ToList(); base.ClearItems(); foreach (var i in items) i.DetachFrom(_owner); }
    }

    public abstract class Behavior : BindableObject, IAttachedObject
    {
        protected internal Behavior(Type associatedType) { AssociatedType = associatedType; }
        protected Type AssociatedType { get; }
        void IAttachedObject.AttachTo(BindableObject bindable)
        {
            if (!AssociatedType.IsInstanceOfType(bindable)) throw new InvalidOperationException("bindable not an instance of AssociatedType");
            // Passes the element's binding context on to the behavior, so bindings set on a
            // behavior resolve against the element it is attached to. In Xamarin.Forms a behavior
            // does not inherit its element's binding context.
            if (bindable is Element e) e.InheritContextTo(this);
            OnAttachedTo(bindable);
        }
        void IAttachedObject.DetachFrom(BindableObject bindable) => OnDetachingFrom(bindable);
        protected virtual void OnAttachedTo(BindableObject bindable) { }
        protected virtual void OnDetachingFrom(BindableObject bindable) { }
    }

    public abstract class Behavior<T> : Behavior where T : BindableObject
    {
        protected Behavior() : base(typeof(T)) { }
        protected override void OnAttachedTo(BindableObject bindable) { base.OnAttachedTo(bindable); OnAttachedTo((T)bindable); }
        protected virtual void OnAttachedTo(T bindable) { }
        protected override void OnDetachingFrom(BindableObject bindable) { OnDetachingFrom((T)bindable); base.OnDetachingFrom(bindable); }
        protected virtual void OnDetachingFrom(T bindable) { }
    }

    public abstract class TriggerAction<T> where T : BindableObject
    {
        protected abstract void Invoke(T sender);
    }

    public abstract class Condition
    {
        internal abstract bool Evaluate(BindableObject target);
        internal abstract void Attach(BindableObject target, Action changed);
        internal abstract void Detach(BindableObject target);

        internal static bool Matches(object actual, object expected)
        {
            if (Equals(actual, expected)) return true;
            if (actual == null || expected == null) return false;
            var e = expected;
            if (BindableProperty.TryConvert(ref e, actual.GetType()) && Equals(actual, e)) return true;
            return string.Equals(actual.ToString(), expected.ToString(), StringComparison.OrdinalIgnoreCase);
        }
    }

    public sealed class BindingCondition : Condition
    {
        readonly BindableProperty _hidden;
        readonly Dictionary<BindableObject, Action> _watchers = new Dictionary<BindableObject, Action>();
        public BindingCondition()
        {
            _hidden = BindableProperty.CreateAttached("BindingCondition", typeof(object), typeof(BindingCondition), null,
                propertyChanged: (b, o, n) => { if (_watchers.TryGetValue(b, out var a)) a(); });
        }
        public BindingBase Binding { get; set; }
        public object Value { get; set; }
        internal override bool Evaluate(BindableObject target) => Matches(target.GetValue(_hidden), Value);
        internal override void Attach(BindableObject target, Action changed) { _watchers[target] = changed; if (Binding != null) target.SetBinding(_hidden, Binding); }
        internal override void Detach(BindableObject target) { _watchers.Remove(target); target.RemoveBinding(_hidden); }
    }

    public abstract class TriggerBase : BindableObject, IAttachedObject
    {
        readonly HashSet<BindableObject> _active = new HashSet<BindableObject>();
        internal TriggerBase(Type targetType) { TargetType = targetType; }
        public Type TargetType { get; set; }
        public IList<Setter> Setters { get; } = new List<Setter>();
        internal virtual IEnumerable<Condition> AllConditions => Enumerable.Empty<Condition>();

        void IAttachedObject.AttachTo(BindableObject bindable)
        {
            foreach (var c in AllConditions) c.Attach(bindable, () => Reevaluate(bindable));
            Reevaluate(bindable);
        }

        void IAttachedObject.DetachFrom(BindableObject bindable)
        {
            foreach (var c in AllConditions) c.Detach(bindable);
            if (_active.Remove(bindable)) foreach (var s in Setters) s.Unapply(bindable, false, this);
        }

        void Reevaluate(BindableObject target)
        {
            var conds = AllConditions.ToList();
            bool now = conds.Count > 0 && conds.All(c => c.Evaluate(target));
            if (now == _active.Contains(target)) return;
            if (now)
            {
                _active.Add(target);
                foreach (var s in Setters) s.Apply(target, false, this);
            }
            else
            {
                _active.Remove(target);
                foreach (var s in Setters) s.Unapply(target, false, this);
            }
        }
    }

    [ContentProperty(nameof(Setters))]
    public sealed class DataTrigger : TriggerBase
    {
        readonly BindingCondition _cond = new BindingCondition();
        public DataTrigger() : base(null) { }
        public DataTrigger(Type targetType) : base(targetType) { }
        public BindingBase Binding { get => _cond.Binding; set => _cond.Binding = value; }
        public object Value { get => _cond.Value; set => _cond.Value = value; }
        internal override IEnumerable<Condition> AllConditions => new[] { _cond };
    }

    [ContentProperty(nameof(Setters))]
    public sealed class MultiTrigger : TriggerBase
    {
        public MultiTrigger() : base(null) { }
        public MultiTrigger(Type targetType) : base(targetType) { }
        public IList<Condition> Conditions { get; } = new List<Condition>();
        internal override IEnumerable<Condition> AllConditions => Conditions;
    }

    internal sealed class TriggerCollection : ObservableCollection<TriggerBase>
    {
        readonly BindableObject _owner;
        public TriggerCollection(BindableObject owner) { _owner = owner; }
        protected override void InsertItem(int index, TriggerBase item)
        {
            base.InsertItem(index, item);
            ((IAttachedObject)item).AttachTo(_owner);
        }
        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            ((IAttachedObject)item).DetachFrom(_owner);
        }
        protected override void ClearItems() { while (Count > 0) RemoveItem(Count - 1); }
    }

    public abstract class Effect
    {
        internal Effect() { }
        public Element Element { get; internal set; }
        public string ResolveId { get; internal set; }
        protected abstract void OnAttached();
        protected abstract void OnDetached();

        internal virtual void Attach(Element element) { Element = element; }
        internal virtual void Detach() { Element = null; }

        public static Effect Resolve(string name)
        {
            // Reads the ExportEffect attributes of every loaded, non-dynamic assembly on each
            // call, so no platform registration step has to run first. Xamarin.Forms looks the
            // name up in a registry that is filled when the platform registers its assemblies.
            var t = ExportEffectAttribute.Find(name);
            Effect e = t != null ? (Effect)Activator.CreateInstance(t) : new NullEffect();
            e.ResolveId = name;
            return e;
        }
    }

    internal sealed class NullEffect : Effect
    {
        protected override void OnAttached() { }
        protected override void OnDetached() { }
    }

    public class RoutingEffect : Effect
    {
        internal readonly Effect Inner;
        protected RoutingEffect(string effectId) { Inner = Resolve(effectId); ResolveId = effectId; }
        protected override void OnAttached() { }
        protected override void OnDetached() { }
        internal override void Attach(Element element) { base.Attach(element); Inner.Attach(element); }
        internal override void Detach() { Inner.Detach(); base.Detach(); }
    }

    public abstract class PlatformEffect<TContainer, TControl> : Effect where TContainer : class where TControl : class
    {
        /// <summary>
        /// Only Control is offered here, and it has a public setter. Xamarin.Forms also offers
        /// Container, and it sets both properties internally.
        /// </summary>
        public TControl Control { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResolutionGroupNameAttribute : Attribute
    {
        public ResolutionGroupNameAttribute(string name) { ShortName = name; }
        internal string ShortName { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportEffectAttribute : Attribute
    {
        public ExportEffectAttribute(Type effectType, string uniqueName) { Type = effectType; Id = uniqueName; }
        internal Type Type { get; }
        internal string Id { get; }

        internal static Type Find(string name)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                var group = asm.GetCustomAttribute<ResolutionGroupNameAttribute>()?.ShortName;
                foreach (var a in asm.GetCustomAttributes<ExportEffectAttribute>())
                    if ((group == null ? a.Id : group + "." + a.Id) == name) return a.Type;
            }
            return null;
        }
    }
}
