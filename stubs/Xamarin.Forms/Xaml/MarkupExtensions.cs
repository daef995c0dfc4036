// Stand-in for Xamarin.Forms.Xaml: markup-extension interfaces, service providers, attributes and the built-in markup extensions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml.Internals;

namespace Xamarin.Forms.Xaml
{
    public interface IMarkupExtension { object ProvideValue(IServiceProvider serviceProvider); }
    public interface IMarkupExtension<out T> : IMarkupExtension { new T ProvideValue(IServiceProvider serviceProvider); }
    public interface IProvideValueTarget { object TargetObject { get; } object TargetProperty { get; } }
    public interface IProvideParentValues : IProvideValueTarget { IEnumerable<object> ParentObjects { get; } }
    public interface IReferenceProvider { object FindByName(string name); }
    public interface IRootObjectProvider { object RootObject { get; } }
    public interface IXamlTypeResolver
    {
        Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null);
        bool TryResolve(string qualifiedTypeName, out Type type);
    }

    public class XamlParseException : Exception
    {
        public XamlParseException(string message) : base(message) { }
        public XamlParseException(string message, IXmlLineInfo xmlInfo, Exception innerException = null)
            : base(xmlInfo != null && xmlInfo.HasLineInfo() ? $"Position {xmlInfo.LineNumber}:{xmlInfo.LinePosition}. {message}" : message, innerException) { XmlInfo = xmlInfo; }
        public IXmlLineInfo XmlInfo { get; }
    }

    sealed class XamlForwardReferenceException : XamlParseException { public XamlForwardReferenceException(string m) : base(m) { } }

    [Flags] public enum XamlCompilationOptions { Skip = 1 << 0, Compile = 1 << 1 }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class, Inherited = false)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions) { XamlCompilationOptions = xamlCompilationOptions; }
        public XamlCompilationOptions XamlCompilationOptions { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class XamlFilePathAttribute : Attribute
    {
        public XamlFilePathAttribute(string filePath = "") { FilePath = filePath; }
        public string FilePath { get; }
    }

    static class Services
    {
        public static T Get<T>(this IServiceProvider sp) where T : class => sp?.GetService(typeof(T)) as T;
        public static IEnumerable<object> Parents(IServiceProvider sp)
            => sp.Get<IProvideValueTarget>() is IProvideParentValues p ? p.ParentObjects : Enumerable.Empty<object>();
        public static Type TargetType(IServiceProvider sp)
        {
            var pv = sp.Get<IProvideValueTarget>();
            return pv?.TargetProperty switch { BindableProperty bp => bp.ReturnType, PropertyInfo pi => pi.PropertyType, MethodInfo mi => mi.GetParameters().Last().ParameterType, _ => typeof(object) };
        }
    }

    [ContentProperty(nameof(Key))]
    public sealed class StaticResourceExtension : IMarkupExtension
    {
        public string Key { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Key == null) throw new XamlParseException("StaticResource: you must specify a key");
            foreach (var p in Services.Parents(serviceProvider))
            {
                var rd = p as ResourceDictionary ?? (p is IResourcesProvider rp && rp.IsResourcesCreated ? rp.Resources : null);
                if (rd != null && rd.TryGetValue(Key, out var v)) return v;
            }
            if (Application.Current is IResourcesProvider app && app.IsResourcesCreated && app.Resources.TryGetValue(Key, out var av)) return av;
            throw new XamlParseException($"StaticResource not found for key {Key}");
        }
    }

    [ContentProperty(nameof(Key))]
    public sealed class DynamicResourceExtension : IMarkupExtension<DynamicResource>
    {
        public string Key { get; set; }
        public DynamicResource ProvideValue(IServiceProvider serviceProvider)
            => Key == null ? throw new XamlParseException("DynamicResource: you must specify a key") : new DynamicResource(Key);
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Path))]
    public sealed class BindingExtension : IMarkupExtension<BindingBase>
    {
        public string Path { get; set; } = Binding.SelfPath;
        public BindingMode Mode { get; set; } = BindingMode.Default;
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public string StringFormat { get; set; }
        public object Source { get; set; }
        public string UpdateSourceEventName { get; set; }
        public object TargetNullValue { get; set; }
        public object FallbackValue { get; set; }
        public BindingBase ProvideValue(IServiceProvider serviceProvider)
            => new Binding(Path, Mode, Converter, ConverterParameter, StringFormat, Source) { UpdateSourceEventName = UpdateSourceEventName, TargetNullValue = TargetNullValue, FallbackValue = FallbackValue };
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Mode))]
    public sealed class RelativeSourceExtension : IMarkupExtension<RelativeBindingSource>
    {
        public RelativeBindingSourceMode Mode { get; set; } = RelativeBindingSourceMode.FindAncestor;
        public Type AncestorType { get; set; }
        public int AncestorLevel { get; set; } = 1;
        public RelativeBindingSource ProvideValue(IServiceProvider serviceProvider)
        {
            var mode = Mode;
            if (AncestorType != null && mode == RelativeBindingSourceMode.FindAncestor && !typeof(Element).IsAssignableFrom(AncestorType))
                mode = RelativeBindingSourceMode.FindAncestorBindingContext;
            if (mode == RelativeBindingSourceMode.Self) return RelativeBindingSource.Self;
            if (mode == RelativeBindingSourceMode.TemplatedParent) return RelativeBindingSource.TemplatedParent;
            if (AncestorType == null) throw new XamlParseException("RelativeSource: AncestorType is required for " + mode);
            return new RelativeBindingSource(mode, AncestorType, AncestorLevel);
        }
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Member))]
    public sealed class StaticExtension : IMarkupExtension
    {
        public string Member { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            int dot = Member?.LastIndexOf('.') ?? -1;
            if (dot < 0) throw new XamlParseException("x:Static: syntax is {x:Static Type.Member}");
            var resolver = serviceProvider.Get<IXamlTypeResolver>() ?? throw new ArgumentException("No IXamlTypeResolver in the service provider");
            var type = resolver.Resolve(Member.Substring(0, dot), serviceProvider);
            var name = Member.Substring(dot + 1);
            const BindingFlags f = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            var fi = type.GetField(name, f);
            if (fi != null) return fi.GetValue(null);
            var pi = type.GetProperty(name, f);
            if (pi != null) return pi.GetValue(null);
            throw new XamlParseException($"x:Static: no static member {name} on {type.FullName}");
        }
    }

    [ContentProperty(nameof(TypeName))]
    public sealed class TypeExtension : IMarkupExtension<Type>
    {
        public string TypeName { get; set; }
        public Type ProvideValue(IServiceProvider serviceProvider)
            => (serviceProvider.Get<IXamlTypeResolver>() ?? throw new ArgumentException("No IXamlTypeResolver in the service provider")).Resolve(TypeName, serviceProvider);
        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    [ContentProperty(nameof(Name))]
    public sealed class ReferenceExtension : IMarkupExtension
    {
        public string Name { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
            => serviceProvider.Get<IReferenceProvider>()?.FindByName(Name) ?? throw new XamlForwardReferenceException($"Can not find the object referenced by `{Name}`");
    }

    public sealed class NullExtension : IMarkupExtension
    {
        public object ProvideValue(IServiceProvider serviceProvider) => null;
    }

    [ContentProperty(nameof(Default))]
    public sealed class OnIdiomExtension : IMarkupExtension
    {
        public object Default { get; set; }
        public object Phone { get; set; }
        public object Tablet { get; set; }
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            // Only Tablet and Phone are told apart here. Any idiom other than Tablet, including
            // desktop, TV and watch, takes Phone and falls back to Default when Phone is null.
            // Xamarin.Forms also has Desktop, TV and Watch values that are picked for those
            // idioms.
            var value = (Device.Idiom == TargetIdiom.Tablet ? Tablet : Phone) ?? Default;
            var type = Services.TargetType(serviceProvider);
            if (value == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            var ctx = serviceProvider.Get<IProvideValueTarget>() as SimpleValueTargetProvider;
            return value is string s ? XamlValues.FromString(s, type, null, ctx?.Resolver) : BindableProperty.ConvertTo(value, type);
        }
    }
}

namespace Xamarin.Forms.Xaml.Internals
{
    public class XamlServiceProvider : IServiceProvider
    {
        readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        public void Add(Type type, object service) => _services[type] = service;
        public object GetService(Type serviceType) => _services.TryGetValue(serviceType, out var s) ? s : null;
    }

    public class SimpleValueTargetProvider : IProvideParentValues, IReferenceProvider
    {
        readonly object[] _objectAndParents;
        readonly INameScope _scope;
        internal XamlTypeResolver Resolver;
        public SimpleValueTargetProvider(object[] objectAndParents, object targetProperty, INameScope scope)
        {
            if (objectAndParents == null || objectAndParents.Length == 0) throw new ArgumentException("objectAndParents");
            _objectAndParents = objectAndParents; TargetProperty = targetProperty; _scope = scope;
        }
        public object TargetObject => _objectAndParents[0];
        public object TargetProperty { get; }
        public IEnumerable<object> ParentObjects => _objectAndParents;

        public object FindByName(string name)
        {
            var found = _scope?.FindByName(name);
            if (found != null) return found;
            foreach (var o in _objectAndParents)
                if (o is BindableObject bo && NameScope.GetNameScope(bo)?.FindByName(name) is object f) return f;
            return null;
        }
    }
}
