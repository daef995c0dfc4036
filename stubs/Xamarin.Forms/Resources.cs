// Stand-in for Xamarin.Forms: ResourceDictionary, DataTemplate/DataTemplateSelector, Command/Command<T>.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public class ResourceDictionary : IDictionary<string, object>
    {
        readonly Dictionary<string, object> _inner = new Dictionary<string, object>();
        readonly ObservableCollection<ResourceDictionary> _merged = new ObservableCollection<ResourceDictionary>();

        public ResourceDictionary()
        {
            _merged.CollectionChanged += (s, e) =>
            {
                foreach (ResourceDictionary d in e.NewItems ?? new ResourceDictionary[0]) { d.Owner = this; foreach (var k in d.AllKeys()) Changed(k); }
                foreach (ResourceDictionary d in e.OldItems ?? new ResourceDictionary[0]) { d.Owner = null; foreach (var k in d.AllKeys()) Changed(k); }
            };
        }

        internal ResourceDictionary Owner;
        public ICollection<ResourceDictionary> MergedDictionaries => _merged;

        IEnumerable<string> AllKeys() => _inner.Keys.Concat(_merged.SelectMany(m => m.AllKeys())).ToList();

        void Changed(string key) => Element.ResourceChanged(key);

        public object this[string index]
        {
            get
            {
                if (TryGetValue(index, out var v)) return v;
                throw new KeyNotFoundException($"The resource '{index}' is not present in the dictionary.");
            }
            set { _inner[index] = value; Changed(index); }
        }

        public bool TryGetValue(string key, out object value)
        {
            if (key != null && _inner.TryGetValue(key, out value)) return true;
            for (int i = _merged.Count - 1; i >= 0; i--)
                if (_merged[i].TryGetValue(key, out value)) return true;
            value = null;
            return false;
        }

        public void Add(string key, object value)
        {
            if (_inner.ContainsKey(key)) throw new ArgumentException($"A resource with the key '{key}' is already present in the ResourceDictionary.");
            _inner.Add(key, value);
            Changed(key);
        }

        /// <summary>
        /// Only the target type's full name is used as the key, so a Style's Class is ignored here;
        /// Xamarin.Forms stores a Style that has a Class under a separate style-class key instead
        /// of as an implicit style.
        /// </summary>
        public void Add(Style style) => Add(style.TargetType.FullName, style);
        public void Add(ResourceDictionary mergedResourceDictionary) => _merged.Add(mergedResourceDictionary);

        public bool ContainsKey(string key) => TryGetValue(key, out _);
        public bool Remove(string key) { var r = _inner.Remove(key); if (r) Changed(key); return r; }
        public void Clear() { var keys = _inner.Keys.ToList(); _inner.Clear(); foreach (var k in keys) Changed(k); }
        public int Count => _inner.Count;
        public ICollection<string> Keys => _inner.Keys;
        public ICollection<object> Values => _inner.Values;
        public bool IsReadOnly => false;
        public void Add(KeyValuePair<string, object> item) => Add(item.Key, item.Value);
        public bool Contains(KeyValuePair<string, object> item) => ((ICollection<KeyValuePair<string, object>>)_inner).Contains(item);
        public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex) => ((ICollection<KeyValuePair<string, object>>)_inner).CopyTo(array, arrayIndex);
        public bool Remove(KeyValuePair<string, object> item) => Remove(item.Key);
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _inner.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class ElementTemplate : IDataTemplate
    {
        Func<object> _load;
        protected ElementTemplate() { }
        /// <summary>
        /// A null type is accepted here and fails only when CreateContent runs
        /// Activator.CreateInstance, unlike Xamarin.Forms, whose ElementTemplate(Type) constructor
        /// throws ArgumentNullException at once.
        /// </summary>
        protected ElementTemplate(Type type) : this(() => Activator.CreateInstance(type)) { }
        protected ElementTemplate(Func<object> loadTemplate) { _load = loadTemplate ?? throw new ArgumentNullException(nameof(loadTemplate)); }
        Func<object> IDataTemplate.LoadTemplate { get => _load; set => _load = value; }
        internal Func<object> Load => _load;

        public object CreateContent()
        {
            if (_load == null) throw new InvalidOperationException("Template has no content.");
            return _load();
        }
    }

    public class DataTemplate : ElementTemplate
    {
        public DataTemplate() { }
        public DataTemplate(Type type) : base(type) { }
        public DataTemplate(Func<object> loadTemplate) : base(loadTemplate) { }
    }

    public abstract class DataTemplateSelector : DataTemplate
    {
        public DataTemplate SelectTemplate(object item, BindableObject container)
        {
            var t = OnSelectTemplate(item, container);
            if (t is DataTemplateSelector) throw new NotSupportedException("DataTemplateSelector.OnSelectTemplate must not return another DataTemplateSelector");
            return t;
        }
        protected abstract DataTemplate OnSelectTemplate(object item, BindableObject container);
    }

    internal static class DataTemplateExtensions
    {
        internal static object CreateFor(this DataTemplate self, object item, BindableObject container)
            => (self is DataTemplateSelector sel ? sel.SelectTemplate(item, container) : self)?.CreateContent();
    }

    public class Command : ICommand
    {
        readonly Action<object> _execute;
        readonly Func<object, bool> _canExecute;
        public Command(Action<object> execute) { _execute = execute ?? throw new ArgumentNullException(nameof(execute)); }
        public Command(Action execute) : this(execute == null ? null : (Action<object>)(o => execute())) { }
        public Command(Action<object> execute, Func<object, bool> canExecute) : this(execute) { _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute)); }
        public Command(Action execute, Func<bool> canExecute) : this(execute) { if (canExecute == null) throw new ArgumentNullException(nameof(canExecute)); _canExecute = o => canExecute(); }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);
        public void Execute(object parameter) => _execute(parameter);
        public void ChangeCanExecute() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    public sealed class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => { if (IsValid(o)) execute((T)o); }) { if (execute == null) throw new ArgumentNullException(nameof(execute)); }
        public Command(Action<T> execute, Func<T, bool> canExecute)
            : base(o => { if (IsValid(o)) execute((T)o); }, o => IsValid(o) && canExecute((T)o))
        { if (execute == null || canExecute == null) throw new ArgumentNullException(); }

        static bool IsValid(object o) => o == null ? !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null : o is T;
    }
}
