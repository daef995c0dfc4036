// Stand-in for Prism.Ioc, Prism.PrismApplicationBase (Prism.Forms) and Prism.Unity.PrismApplication (Prism.Unity.Forms) over the Unity container.
using System;
using System.Linq;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Navigation;
using Unity;
using Unity.Injection;
using Unity.Resolution;
using Xamarin.Forms;

namespace Prism.Ioc
{
    public interface IContainerProvider
    {
        object Resolve(Type type);
        object Resolve(Type type, string name);
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
    }

    public interface IContainerRegistry
    {
        void RegisterInstance(Type type, object instance);
        void RegisterSingleton(Type from, Type to);
        void Register(Type from, Type to);
        void Register(Type from, Type to, string name);
        bool IsRegistered(Type type, string name);
    }

    public interface IContainerExtension : IContainerProvider, IContainerRegistry { }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));
        public static T Resolve<T>(this IContainerProvider provider, string name) => (T)provider.Resolve(typeof(T), name);
    }

    public static class IContainerRegistryExtensions
    {
        public static void RegisterInstance<TInterface>(this IContainerRegistry registry, TInterface instance) => registry.RegisterInstance(typeof(TInterface), instance);
        public static void RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));
        public static void RegisterSingleton<T>(this IContainerRegistry registry) => registry.RegisterSingleton(typeof(T), typeof(T));
        public static void Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.Register(typeof(TFrom), typeof(TTo));

        public static void RegisterForNavigation(this IContainerRegistry registry, Type viewType, string name) => registry.Register(typeof(object), viewType, name);
    }
}

namespace Prism
{
    public interface IPlatformInitializer
    {
        void RegisterTypes(IContainerRegistry containerRegistry);
    }

    public abstract class PrismApplicationBase : Application
    {
        readonly IPlatformInitializer _platformInitializer;

        public IContainerExtension Container { get; private set; }
        protected INavigationService NavigationService { get; set; }

        protected PrismApplicationBase(IPlatformInitializer initializer = null)
        {
            _platformInitializer = initializer;
            Initialize();
        }

        protected virtual void Initialize()
        {
            Container = CreateContainerExtension();
            ViewModelLocationProvider.SetDefaultViewModelFactory((view, type) => view is Page page
                ? Container.Resolve(type, (typeof(INavigationService), new PageNavigationService(this) { Page = page }))
                : Container.Resolve(type));
            RegisterRequiredTypes(Container);
            _platformInitializer?.RegisterTypes(Container);
            RegisterTypes(Container);
            NavigationService = Container.Resolve<INavigationService>();
            OnInitialized();
        }

        /// <summary>
        /// Only these few services are registered here. Prism.Forms also registers services such as
        /// IPageDialogService and IDeviceService, so those cannot be resolved unless RegisterTypes
        /// adds them.
        /// </summary>
        protected virtual void RegisterRequiredTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterInstance(typeof(PrismApplicationBase), this);
            containerRegistry.RegisterInstance(typeof(IContainerExtension), Container);
            containerRegistry.RegisterInstance(typeof(IContainerProvider), Container);
            containerRegistry.RegisterInstance(typeof(IContainerRegistry), Container);
            containerRegistry.RegisterSingleton<IEventAggregator, EventAggregator>();
            containerRegistry.Register<INavigationService, PageNavigationService>();
        }

        protected abstract IContainerExtension CreateContainerExtension();
        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);
        protected abstract void OnInitialized();
    }
}

namespace Prism.Unity
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer initializer = null) : base(initializer) { }
        protected override IContainerExtension CreateContainerExtension() => new UnityContainerExtension();
    }

    public class UnityContainerExtension : IContainerExtension
    {
        public IUnityContainer Instance { get; } = new UnityContainer();

        public object Resolve(Type type) => Instance.Resolve(type);
        public object Resolve(Type type, string name) => Instance.Resolve(type, name);
        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
            => Instance.Resolve(type, parameters.Select(p => (ResolverOverride)new DependencyOverride(p.Type, p.Instance)).ToArray());

        public void RegisterInstance(Type type, object instance) => Instance.RegisterInstance(type, instance);
        public void RegisterSingleton(Type from, Type to) => Instance.RegisterSingleton(from, to);
        public void Register(Type from, Type to) => Register(from, to, null);
        public void Register(Type from, Type to, string name) => Instance.RegisterType(from, to, name, PageConstructor(to));

        // Unity takes the longest constructor it can fill; a page with a parameterless one (e.g. NavigationPage) is built with that.
        static InjectionMember[] PageConstructor(Type type)
            => typeof(Page).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null ? new InjectionMember[] { new InjectionConstructor() } : new InjectionMember[0];
        public bool IsRegistered(Type type, string name) => Instance.IsRegistered(type, name);
    }
}
