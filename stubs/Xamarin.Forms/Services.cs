// Stand-in for Xamarin.Forms: Application, Device, DependencyService, MessagingCenter, OnPlatform and the export attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public class Application : Element, IResourcesProvider
    {
        static Application s_current;
        ResourceDictionary _resources;
        Page _mainPage;
        internal readonly List<Page> Modals = new List<Page>();

        public Application() { s_current = this; }

        public static Application Current { get => s_current; set => s_current = value; }

        public IDictionary<string, object> Properties { get; } = new Dictionary<string, object>();
        /// <summary>
        /// Does nothing, so Properties live only in memory; Xamarin.Forms writes them to storage.
        /// </summary>
        public Task SavePropertiesAsync() => Task.CompletedTask;

        bool IResourcesProvider.IsResourcesCreated => _resources != null;
        public ResourceDictionary Resources
        {
            get => _resources ??= new ResourceDictionary();
            set { var old = _resources; _resources = value; if (old != value) ResourcesReplaced(old, value); }
        }

        public Page MainPage
        {
            get => _mainPage;
            set
            {
                if (value == null) throw new ArgumentNullException(nameof(value));
                if (_mainPage == value) return;
                for (int i = Modals.Count - 1; i >= 0; i--) { Modals[i].SendDisappearing(); if (Modals[i].Parent == this) Modals[i].Parent = null; }
                Modals.Clear();
                var old = _mainPage;
                old?.SendDisappearing();
                if (old != null && old.Parent == this) old.Parent = null;
                _mainPage = value;
                value.Parent = this;
                value.SendAppearing();
                OnPropertyChanged();
            }
        }

        public IReadOnlyList<Page> ModalStack => Modals.AsReadOnly();

        protected virtual void OnStart() { }
        protected virtual void OnSleep() { }
        protected virtual void OnResume() { }
        public void SendStart() => OnStart();
        public void SendSleep() => OnSleep();
        public void SendResume() => OnResume();
    }

    public static class Device
    {
        public const string iOS = "iOS";
        public const string Android = "Android";
        public const string macOS = "macOS";

        /// <summary>
        /// Always reports Android; Xamarin.Forms reports the platform the app is running on.
        /// </summary>
        public static string RuntimePlatform => Android;
        public static TargetIdiom Idiom { get; set; } = TargetIdiom.Phone;

        /// <summary>
        /// Runs the action right away on the calling thread; Xamarin.Forms queues it for the main
        /// UI thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => action();

        // A timer lives as long as the app that started it: an app launched again (a new process) stops it.
        public static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            var gate = new object();
            var app = Application.Current;
            // The callback runs on a thread-pool thread here, while Xamarin.Forms runs it on the
            // main thread.
            timer = new Timer(_ =>
            {
                if (Application.Current != app) { timer.Dispose(); return; }
                bool again;
                lock (gate)
                {
                    try { again = callback(); }
                    catch (Exception e) { Console.Error.WriteLine("Device.StartTimer callback failed: " + e); again = false; }
                }
                if (again) timer.Change(interval, Timeout.InfiniteTimeSpan); else timer.Dispose();
            }, null, interval, Timeout.InfiniteTimeSpan);
        }

        public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());
        public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => GetNamedSize(size, targetElementType);
        /// <summary>
        /// Returns fixed sizes whatever the element type or platform; Xamarin.Forms asks the
        /// platform for these values.
        /// </summary>
        public static double GetNamedSize(NamedSize size, Type targetElementType)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }
    }

    public enum DependencyFetchTarget { GlobalInstance, NewInstance }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class DependencyAttribute : Attribute
    {
        public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
        internal Type Implementor { get; }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target) { Handler = handler; Target = target; }
        public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals) : this(handler, target) { SupportedVisuals = supportedVisuals; }
        internal Type Handler { get; }
        internal Type Target { get; }
        internal Type[] SupportedVisuals { get; }
    }

    public static class DependencyService
    {
        static readonly object s_lock = new object();
        static readonly HashSet<Assembly> s_scanned = new HashSet<Assembly>();
        static readonly List<Type> s_types = new List<Type>();
        static readonly Dictionary<Type, Type> s_map = new Dictionary<Type, Type>();
        static readonly Dictionary<Type, object> s_global = new Dictionary<Type, object>();

        public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
        {
            lock (s_lock)
            {
                if (fetchTarget == DependencyFetchTarget.GlobalInstance && s_global.TryGetValue(typeof(T), out var g)) return (T)g;
                var impl = Find(typeof(T));
                if (impl == null) { Scan(); impl = Find(typeof(T)); }
                if (impl == null) return null;
                if (fetchTarget == DependencyFetchTarget.GlobalInstance && s_global.TryGetValue(impl, out g)) { s_global[typeof(T)] = g; return (T)g; }
                var inst = (T)Activator.CreateInstance(impl, true);
                if (fetchTarget == DependencyFetchTarget.GlobalInstance) { s_global[typeof(T)] = inst; s_global[impl] = inst; }
                return inst;
            }
        }

        public static T Resolve<T>(DependencyFetchTarget fallbackFetchTarget = DependencyFetchTarget.GlobalInstance) where T : class => Get<T>(fallbackFetchTarget);

        static Type Find(Type t)
        {
            if (s_map.TryGetValue(t, out var m)) return m;
            return s_types.LastOrDefault(t.IsAssignableFrom);
        }

        static void Scan()
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic || !s_scanned.Add(asm)) continue;
                foreach (var a in asm.GetCustomAttributes<DependencyAttribute>()) if (!s_types.Contains(a.Implementor)) s_types.Add(a.Implementor);
            }
        }

        public static void Register<T>() where T : class { lock (s_lock) { if (!s_types.Contains(typeof(T))) s_types.Add(typeof(T)); } }

        public static void Register<T, TImpl>() where T : class where TImpl : class, T
        {
            lock (s_lock) { s_map[typeof(T)] = typeof(TImpl); s_global.Remove(typeof(T)); }
        }
    }

    public interface IMessagingCenter
    {
        void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class;
        void Send<TSender>(TSender sender, string message) where TSender : class;
        void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class;
        void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class;
        void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class;
        void Unsubscribe<TSender>(object subscriber, string message) where TSender : class;
    }

    public class MessagingCenter : IMessagingCenter
    {
        sealed class Sub { public object Subscriber; public object Source; public Action<object, object> Callback; }
        public static IMessagingCenter Instance { get; } = new MessagingCenter();
        /// <summary>
        /// Subscribers and callbacks are held by strong references, so a subscriber that never
        /// unsubscribes stays alive; Xamarin.Forms keeps weak references to them.
        /// </summary>
        readonly Dictionary<(string, Type, Type), List<Sub>> _subs = new Dictionary<(string, Type, Type), List<Sub>>();

        public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class => Instance.Send(sender, message, args);
        public static void Send<TSender>(TSender sender, string message) where TSender : class => Instance.Send(sender, message);
        public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
            => Instance.Subscribe(subscriber, message, callback, source);
        public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null) where TSender : class
            => Instance.Subscribe(subscriber, message, callback, source);
        public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class => Instance.Unsubscribe<TSender, TArgs>(subscriber, message);
        public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class => Instance.Unsubscribe<TSender>(subscriber, message);

        void Add(string message, Type sender, Type args, object subscriber, object source, Action<object, object> cb)
        {
            if (subscriber == null) throw new ArgumentNullException(nameof(subscriber));
            lock (_subs)
            {
                var key = (message, sender, args);
                if (!_subs.TryGetValue(key, out var list)) _subs[key] = list = new List<Sub>();
                list.Add(new Sub { Subscriber = subscriber, Source = source, Callback = cb });
            }
        }

        void Raise(string message, Type senderType, Type argsType, object sender, object args)
        {
            List<Sub> copy;
            lock (_subs) { if (!_subs.TryGetValue((message, senderType, argsType), out var list)) return; copy = list.ToList(); }
            foreach (var s in copy)
            {
                lock (_subs) { if (!_subs.TryGetValue((message, senderType, argsType), out var l) || !l.Contains(s)) continue; }
                if (s.Source == null || ReferenceEquals(s.Source, sender)) s.Callback(sender, args);
            }
        }

        void Remove(string message, Type sender, Type args, object subscriber)
        {
            lock (_subs) { if (_subs.TryGetValue((message, sender, args), out var list)) list.RemoveAll(s => ReferenceEquals(s.Subscriber, subscriber)); }
        }

        void IMessagingCenter.Send<TSender, TArgs>(TSender sender, string message, TArgs args)
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));
            Raise(message, typeof(TSender), typeof(TArgs), sender, args);
        }

        void IMessagingCenter.Send<TSender>(TSender sender, string message)
        {
            if (sender == null) throw new ArgumentNullException(nameof(sender));
            Raise(message, typeof(TSender), null, sender, null);
        }

        void IMessagingCenter.Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source)
            => Add(message, typeof(TSender), typeof(TArgs), subscriber, source, (s, a) => callback((TSender)s, (TArgs)a));

        void IMessagingCenter.Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source)
            => Add(message, typeof(TSender), null, subscriber, source, (s, a) => callback((TSender)s));

        void IMessagingCenter.Unsubscribe<TSender, TArgs>(object subscriber, string message) => Remove(message, typeof(TSender), typeof(TArgs), subscriber);
        void IMessagingCenter.Unsubscribe<TSender>(object subscriber, string message) => Remove(message, typeof(TSender), null, subscriber);
    }

    public class OnPlatform<T>
    {
        public T Android { get; set; }
        public T iOS { get; set; }
        /// <summary>
        /// Always yields the Android value, which fits RuntimePlatform here; Xamarin.Forms picks
        /// the value for the running platform and falls back to Default.
        /// </summary>
        public static implicit operator T(OnPlatform<T> onPlatform) => onPlatform.Android;
    }
}
