// Stand-in for Prism.Core (Prism.Mvvm, Prism.Events; Prism.Commands only as an imported namespace) and Prism.Forms' ViewModelLocator, IPageLifecycleAware; Prism.Services only as an imported namespace.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Prism.Mvvm
{
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) => OnPropertyChanged(propertyName);
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args) => PropertyChanged?.Invoke(this, args);
    }

    public static class ViewModelLocationProvider
    {
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
        static Func<object, Type, object> _factory = (view, type) => Activator.CreateInstance(type);

        public static void SetDefaultViewModelFactory(Func<object, Type, object> factory) => _factory = factory;
        public static void Register<T, VM>() => Register(typeof(T).ToString(), typeof(VM));
        public static void Register(string viewTypeName, Type viewModelType) { lock (_types) _types[viewTypeName] = viewModelType; }

        public static void AutoWireViewModelChanged(object view, Action<object, object> setDataContextCallback)
        {
            var type = GetViewModelType(view.GetType());
            if (type != null) setDataContextCallback(view, _factory(view, type));
        }

        static Type GetViewModelType(Type viewType)
        {
            lock (_types) if (_types.TryGetValue(viewType.ToString(), out var registered)) return registered;
            // Besides Prism's swap of .Views. for .ViewModels., this stub also maps .Pages. to
            // .ViewModels.
            var name = viewType.FullName.Replace(".Views.", ".ViewModels.").Replace(".Pages.", ".ViewModels.");
            return viewType.Assembly.GetType(name + (name.EndsWith("View") ? "Model" : "ViewModel"));
        }
    }

    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty = BindableProperty.CreateAttached("AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null,
            propertyChanged: (bindable, oldValue, newValue) => { if ((bool?)newValue == true) Wire(bindable); });

        public static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);
        public static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);
        internal static void Wire(BindableObject view) => ViewModelLocationProvider.AutoWireViewModelChanged(view, (v, vm) => ((BindableObject)v).BindingContext = vm);
    }
}

namespace Prism.Commands
{
    static class NamespaceAnchor { }
}

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    public class EventAggregator : IEventAggregator
    {
        readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var e)) _events[typeof(TEventType)] = e = new TEventType();
                return (TEventType)e;
            }
        }
    }

    public abstract class EventBase { }

    public class PubSubEvent<TPayload> : EventBase
    {
        readonly List<Action<TPayload>> _subscribers = new List<Action<TPayload>>();

        /// <summary>
        /// Subscribers are held by strong reference, and Subscribe returns nothing. This class has
        /// no Publish, so stored actions are never run. Prism returns a SubscriptionToken, keeps
        /// only a weak reference by default and invokes subscribers on Publish.
        /// </summary>
        public void Subscribe(Action<TPayload> action) { lock (_subscribers) _subscribers.Add(action); }
        public void Unsubscribe(Action<TPayload> subscriber) { lock (_subscribers) _subscribers.Remove(subscriber); }
    }
}

namespace Prism.AppModel
{
    public interface IPageLifecycleAware
    {
        void OnAppearing();
        void OnDisappearing();
    }
}

namespace Prism.Services
{
    static class NamespaceAnchor { }
}
