// Stand-in for Xamarin.Forms.Xaml's runtime XAML loader: builds the element tree of an embedded .xaml onto its code-behind object.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml.Internals;

namespace Xamarin.Forms.Xaml
{
    public static class Extensions
    {
        static readonly ConcurrentDictionary<Assembly, Dictionary<string, string>> s_classes = new ConcurrentDictionary<Assembly, Dictionary<string, string>>();

        // The .xaml is found by its x:Class among the assembly's manifest resources ending in ".xaml", whatever their names.
        public static TXaml LoadFromXaml<TXaml>(this TXaml view, Type callingType)
        {
            var asm = callingType.Assembly;
            var map = s_classes.GetOrAdd(asm, ScanResources);
            if (!map.TryGetValue(callingType.FullName, out var res))
                throw new XamlParseException($"No embedded .xaml with x:Class=\"{callingType.FullName}\" in assembly {asm.GetName().Name}");
            if (res == null) throw new XamlParseException($"More than one embedded .xaml has x:Class=\"{callingType.FullName}\"");
            using (var reader = new StreamReader(asm.GetManifestResourceStream(res)))
                return view.LoadFromXaml(reader.ReadToEnd());
        }

        public static TXaml LoadFromXaml<TXaml>(this TXaml view, string xaml)
        {
            new XamlLoader(view).Load(xaml);
            return view;
        }

        // Used by the generated InitializeComponent to fill the x:Name fields.
        public static T FindByName<T>(object root, string name)
        {
            // A name that was never registered throws here, unlike Xamarin.Forms' FindByName,
            // which gives null for a name that is not found.
            var found = root is BindableObject bo ? NameScope.GetNameScope(bo)?.FindByName(name) : null;
            if (found is T t) return t;
            throw new XamlParseException(found == null ? $"x:Name \"{name}\" was not created by the XAML of {root.GetType().FullName}"
                : $"x:Name \"{name}\" is a {found.GetType().FullName}, not a {typeof(T).FullName}");
        }

        static Dictionary<string, string> ScanResources(Assembly asm)
        {
            var map = new Dictionary<string, string>();
            foreach (var name in asm.GetManifestResourceNames().Where(n => n.EndsWith(".xaml", StringComparison.OrdinalIgnoreCase)))
            {
                using var reader = XmlReader.Create(asm.GetManifestResourceStream(name));
                reader.MoveToContent();
                var cls = (reader.GetAttribute("Class", XamlLoader.X2009) ?? reader.GetAttribute("Class", XamlLoader.X2006))?.Trim();
                if (cls != null) map[cls] = map.ContainsKey(cls) ? null : name;
            }
            return map;
        }
    }

    sealed class XamlTypeResolver : IXamlTypeResolver
    {
        // The same table is in stubs/XamlGenerator (compile-time side).
        static readonly Dictionary<string, string[]> KnownUris = new Dictionary<string, string[]>
        {
            [XamlLoader.Forms] = new[] { "Xamarin.Forms", "Xamarin.Forms.Xaml", "Xamarin.Forms.Shapes" },
            [XamlLoader.X2009] = new[] { "Xamarin.Forms.Xaml", "System" },
            [XamlLoader.X2006] = new[] { "Xamarin.Forms.Xaml", "System" },
            ["http://prismlibrary.com"] = new[] { "Prism.Mvvm", "Prism.Behaviors", "Prism.Unity", "Prism", "Prism.Navigation.Xaml" },
            ["http://xamarin.com/schemas/2020/toolkit"] = new[] { "Xamarin.CommunityToolkit.UI.Views", "Xamarin.CommunityToolkit.Behaviors", "Xamarin.CommunityToolkit.Converters", "Xamarin.CommunityToolkit.Effects", "Xamarin.CommunityToolkit.Extensions", "Xamarin.CommunityToolkit.ObjectModel" },
            ["http://rotorgames.com"] = new[] { "Rg.Plugins.Popup.Pages", "Rg.Plugins.Popup.Animations" },
        };
        static readonly ConcurrentDictionary<string, Type> s_types = new ConcurrentDictionary<string, Type>();
        static bool s_referencesLoaded;
        static XamlTypeResolver() => AppDomain.CurrentDomain.AssemblyLoad += (s, e) => { foreach (var k in s_types.Where(kv => kv.Value == null).Select(kv => kv.Key).ToList()) s_types.TryRemove(k, out _); };

        readonly XElement _scope;
        public XamlTypeResolver(XElement scope) { _scope = scope; }

        public Type Resolve(string qualifiedTypeName, IServiceProvider serviceProvider = null)
            => TryResolve(qualifiedTypeName, out var t) ? t : throw new XamlParseException($"Type {qualifiedTypeName} not found", (IXmlLineInfo)_scope);

        public bool TryResolve(string qualifiedTypeName, out Type type)
        {
            var (uri, name) = Split(qualifiedTypeName);
            return (type = Find(uri, name, null, false)) != null;
        }

        public (string Uri, string Name) Split(string qualified)
        {
            qualified = qualified.Trim();
            int colon = qualified.IndexOf(':');
            var uri = colon < 0 ? _scope.GetDefaultNamespace().NamespaceName : _scope.GetNamespaceOfPrefix(qualified.Substring(0, colon))?.NamespaceName;
            if (uri == null) throw new XamlParseException($"Undeclared xmlns prefix in {qualified}", (IXmlLineInfo)_scope);
            return (uri, qualified.Substring(colon + 1));
        }

        public Type[] TypeArguments(string list) => list?.Split(',').Select(a => Resolve(a)).ToArray();

        public static Type Find(string uri, string name, Type[] typeArgs, bool extensionFirst)
        {
            var names = extensionFirst ? new[] { name + "Extension", name } : new[] { name, name + "Extension" };
            var arity = typeArgs != null && typeArgs.Length > 0 ? "`" + typeArgs.Length : "";
            foreach (var n in names)
                foreach (var ns in Namespaces(uri))
                {
                    var t = Lookup(ns + "." + n + arity);
                    if (t != null) return arity.Length > 0 ? t.MakeGenericType(typeArgs) : t;
                }
            return null;
        }

        /// <summary>
        /// Namespaces come only from the fixed KnownUris table and from clr-namespace:/using: URIs.
        /// Text after the first ';', such as an assembly= part, is dropped, so every loaded
        /// assembly is searched. Xamarin.Forms maps other URIs through XmlnsDefinitionAttribute on
        /// the assemblies and honors the assembly= part.
        /// </summary>
        static IEnumerable<string> Namespaces(string uri)
        {
            if (KnownUris.TryGetValue(uri, out var known)) return known;
            foreach (var scheme in new[] { "clr-namespace:", "using:" })
                if (uri.StartsWith(scheme, StringComparison.Ordinal)) return new[] { uri.Substring(scheme.Length).Split(';')[0].Trim() };
            return Array.Empty<string>();
        }

        static Type Lookup(string fullName)
        {
            if (s_types.TryGetValue(fullName, out var t)) return t;
            for (int pass = 0; pass < 2 && t == null; pass++)
            {
                if (pass == 1) { if (s_referencesLoaded) break; LoadReferences(); }
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                    if ((t = a.GetType(fullName, false)) != null) break;
            }
            s_types[fullName] = t;
            return t;
        }

        static void LoadReferences()
        {
            s_referencesLoaded = true;
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies().ToList())
                foreach (var r in a.GetReferencedAssemblies())
                    try { Assembly.Load(r); } catch (Exception) { }
        }
    }

    sealed class XamlLoader : IRootObjectProvider
    {
        internal const string X2009 = "http://schemas.microsoft.com/winfx/2009/xaml", X2006 = "http://schemas.microsoft.com/winfx/2006/xaml";
        internal const string Forms = "http://xamarin.com/schemas/2014/forms";
        /// <summary>
        /// Attributes in these namespaces are skipped whether or not mc:Ignorable names them. Other
        /// namespaces listed by mc:Ignorable are not skipped. Xamarin.Forms goes by the
        /// mc:Ignorable attribute instead.
        /// </summary>
        static readonly HashSet<string> Ignorable = new HashSet<string> { "http://xamarin.com/schemas/2014/forms/design", "http://schemas.openxmlformats.org/markup-compatibility/2006", "http://www.w3.org/XML/1998/namespace", "http://schemas.microsoft.com/expression/blend/2008" };
        /// <summary>
        /// x:FactoryMethod is not in this set, so it throws as an unknown attribute, whereas
        /// Xamarin.Forms builds the object by calling the named static factory method.
        /// </summary>
        static readonly HashSet<string> SkippedX = new HashSet<string> { "Name", "Key", "Class", "DataType", "TypeArguments", "FieldModifier", "ClassModifier", "Uid" };

        sealed class Ctx
        {
            public INameScope Names;
            public List<object> Stack;
            public object Root; // the page being loaded, whose x:Name fields are set as their elements are created (as XamlC does)
            public List<Action> Deferred = new List<Action>();
            public bool Final;
            public void RunDeferred() { Final = true; foreach (var a in Deferred) a(); Deferred.Clear(); }
        }

        sealed class Member
        {
            public string Name;
            public Type Type;
            public BindableProperty Bp;
            public PropertyInfo Prop;
            public MethodInfo Getter, Setter;
            public EventInfo Event;
            public MemberInfo Info => (MemberInfo)Prop ?? Getter;
            public object Target => Bp ?? (object)Prop ?? Setter;
            public bool Found => Bp != null || Prop != null || Setter != null || Event != null;
        }

        readonly object _root;
        public object RootObject => _root;
        public XamlLoader(object root) { _root = root; }

        public void Load(string xaml)
        {
            XElement el;
            try { el = XDocument.Parse(xaml, LoadOptions.SetLineInfo).Root; }
            catch (XmlException e) { throw new XamlParseException(e.Message, null, e); }
            var names = _root is BindableObject bo ? NameScope.GetNameScope(bo) : null;
            if (names == null) { names = new NameScope(); if (_root is BindableObject b) NameScope.SetNameScope(b, names); }
            var c = new Ctx { Names = names, Stack = new List<object> { _root }, Root = _root };
            Register(el, _root, c);
            Fill(_root, el, c, rootLast: true);
            c.RunDeferred();
        }

        static bool IsPropertyElement(XElement e) => e.Name.LocalName.Contains('.');
        static string X(XElement e, string name) => (string)e.Attribute(XName.Get(name, X2009)) ?? (string)e.Attribute(XName.Get(name, X2006));
        static bool IsX(XNamespace ns) => ns == X2009 || ns == X2006;

        static void Register(XElement e, object o, Ctx c)
        {
            var name = X(e, "Name")?.Trim();
            if (!string.IsNullOrEmpty(name)) c.Names.RegisterName(name, o);
            if (!string.IsNullOrEmpty(name) && c.Root?.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is { } f && f.FieldType.IsInstanceOfType(o))
                f.SetValue(c.Root, o);
        }

        Type ElementType(XElement e)
        {
            var r = new XamlTypeResolver(e);
            return XamlTypeResolver.Find(e.Name.NamespaceName, e.Name.LocalName, r.TypeArguments(X(e, "TypeArguments")), false)
                ?? throw new XamlParseException($"Type {e.Name.LocalName} not found in xmlns {e.Name.NamespaceName}", (IXmlLineInfo)e);
        }

        static bool IsOnValue(XElement e) => e.Name.NamespaceName == Forms && (e.Name.LocalName == "OnPlatform" || e.Name.LocalName == "OnIdiom");

        object Build(XElement e, Ctx c)
        {
            try
            {
                if (IsOnValue(e)) return BuildOnValue(e, c);
                var type = ElementType(e);
                var text = string.Concat(e.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
                var cp = type.GetCustomAttribute<ContentPropertyAttribute>(true);
                if (!e.HasElements && text.Length > 0 && cp == null)
                {
                    var v = XamlValues.FromString(text, type, null, new XamlTypeResolver(e));
                    Register(e, v, c);
                    return v;
                }
                var consumed = new HashSet<XAttribute>();
                var o = Create(e, type, c, consumed);
                Register(e, o, c);
                if (o is ElementTemplate template && e.Elements().Any(x => !IsPropertyElement(x)))
                {
                    var content = e.Elements().Where(x => !IsPropertyElement(x)).ToList();
                    if (content.Count > 1) throw new XamlParseException("A template has a single root element", (IXmlLineInfo)content[1]);
                    var snapshot = c.Stack.Concat(new[] { o }).ToList();
                    ((IDataTemplate)template).LoadTemplate = () =>
                    {
                        var tc = new Ctx { Names = new NameScope(), Stack = new List<object>(snapshot) };
                        var item = Build(content[0], tc);
                        if (item is BindableObject ib) NameScope.SetNameScope(ib, tc.Names);
                        tc.RunDeferred();
                        return item;
                    };
                    c.Stack.Add(o);
                    ApplyAttributes(o, e, c, consumed);
                    foreach (var pe in e.Elements().Where(IsPropertyElement)) ApplyPropertyElement(o, pe, c);
                    c.Stack.RemoveAt(c.Stack.Count - 1);
                    return o;
                }
                Fill(o, e, c, consumed);
                if (o is Setter setter && setter.Value is string sv && setter.Property != null)
                    setter.Value = XamlValues.FromString(sv, setter.Property.ReturnType, null, new XamlTypeResolver(e), setter.Property.PropertyName);
                if (o is IMarkupExtension me) return me.ProvideValue(ServiceProvider(null, e, c));
                return o;
            }
            catch (Exception ex) { var w = Wrap(ex, e); if (w == ex) throw; throw w; }
        }

        static Exception Wrap(Exception ex, IXmlLineInfo li)
        {
            while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            return ex is XamlParseException xp && xp.XmlInfo != null ? ex : new XamlParseException(ex.Message, li, ex);
        }

        object Create(XElement e, Type type, Ctx c, HashSet<XAttribute> consumed)
        {
            var args = e.Elements(XName.Get("Arguments", X2009)).Concat(e.Elements(XName.Get("Arguments", X2006))).FirstOrDefault();
            if (args != null)
            {
                var values = args.Elements().Select(a => Build(a, c)).ToArray();
                var ctor = type.GetConstructors().FirstOrDefault(k => k.GetParameters().Length == values.Length
                    && k.GetParameters().Zip(values, (p, v) => v == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(v)).All(ok => ok))
                    ?? throw new XamlParseException($"No constructor of {type.Name} takes the x:Arguments given", (IXmlLineInfo)args);
                return ctor.Invoke(values);
            }
            // A constructor whose parameters all match attributes by name (LinearItemsLayout(orientation), Style(targetType)) takes them.
            var attrs = e.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace == XNamespace.None).ToList();
            // Parameters match attributes by parameter name, case-insensitively, and the longest
            // matching constructor wins, for example Style(targetType) taking TargetType="Label".
            // Xamarin.Forms instead picks constructors whose parameters carry ParameterAttribute
            // and matches them by that attribute's name.
            foreach (var k in type.GetConstructors().OrderByDescending(k => k.GetParameters().Length))
            {
                var ps = k.GetParameters();
                var matched = ps.Select(p => attrs.FirstOrDefault(a => string.Equals(a.Name.LocalName, p.Name, StringComparison.OrdinalIgnoreCase))).ToList();
                if (matched.Any(a => a == null)) continue;
                if (ps.Length == 0) break;
                var values = ps.Select((p, i) => Value(matched[i].Value, p.ParameterType, null, p.Name, e, c)).ToArray();
                consumed.UnionWith(matched);
                return k.Invoke(values);
            }
            if (type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(type);
            throw new XamlParseException($"{type.Name} has no default constructor", (IXmlLineInfo)e);
        }

        object Value(string raw, Type type, MemberInfo info, string name, XElement e, Ctx c)
        {
            var v = Evaluate(raw, null, e, c);
            return v is string s ? XamlValues.FromString(s, type, info, new XamlTypeResolver(e), name) : BindableProperty.ConvertTo(v, type);
        }

        // The page's own attributes (rootLast) are applied after its children, as Xamarin.Forms applies properties bottom-up.
        void Fill(object o, XElement e, Ctx c, HashSet<XAttribute> consumed = null, bool rootLast = false)
        {
            c.Stack.Add(o);
            if (!rootLast) ApplyAttributes(o, e, c, consumed);
            var type = o.GetType();
            var content = e.Elements().Where(x => !IsPropertyElement(x) && !(IsX(x.Name.Namespace) && x.Name.LocalName == "Arguments")).ToList();
            Member cm = null;
            if (content.Count > 0 || (!e.HasElements && e.Nodes().OfType<XText>().Any(t => t.Value.Trim().Length > 0)))
            {
                var cp = type.GetCustomAttribute<ContentPropertyAttribute>(true);
                if (cp != null) cm = FindMember(type, cp.Name, null);
                else if (!(o is IEnumerable) || o is string) throw new XamlParseException($"{type.Name} has no content property", (IXmlLineInfo)e);
            }
            foreach (var child in e.Elements())
            {
                if (IsPropertyElement(child)) ApplyPropertyElement(o, child, c);
                else if (content.Contains(child)) AddOrSet(o, cm, child, content.Count == 1, c);
            }
            if (!e.HasElements && cm != null)
            {
                var text = string.Concat(e.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
                if (text.Length > 0) SetMember(o, cm, text, e, c);
            }
            if (rootLast) ApplyAttributes(o, e, c, consumed);
            c.Stack.RemoveAt(c.Stack.Count - 1);
        }

        void ApplyAttributes(object o, XElement e, Ctx c, HashSet<XAttribute> consumed)
        {
            foreach (var a in e.Attributes())
            {
                if (a.IsNamespaceDeclaration || Ignorable.Contains(a.Name.NamespaceName) || (consumed != null && consumed.Contains(a))) continue;
                if (IsX(a.Name.Namespace))
                {
                    if (SkippedX.Contains(a.Name.LocalName)) continue;
                    throw new XamlParseException($"Unknown attribute x:{a.Name.LocalName}", (IXmlLineInfo)a);
                }
                ApplyAttribute(o, a, e, c);
            }
        }

        void ApplyAttribute(object o, XAttribute a, XElement e, Ctx c)
        {
            try
            {
                var local = a.Name.LocalName;
                int dot = local.LastIndexOf('.');
                Type owner = null;
                if (dot >= 0)
                {
                    var uri = a.Name.Namespace == XNamespace.None ? e.GetDefaultNamespace().NamespaceName : a.Name.NamespaceName;
                    owner = XamlTypeResolver.Find(uri, local.Substring(0, dot), null, false) ?? throw new XamlParseException($"Type {local.Substring(0, dot)} not found in xmlns {uri}", (IXmlLineInfo)a);
                    local = local.Substring(dot + 1);
                }
                else if (a.Name.Namespace != XNamespace.None) throw new XamlParseException($"Unknown attribute {a.Name}", (IXmlLineInfo)a);
                var m = FindMember(o.GetType(), local, owner);
                if (!m.Found) throw new XamlParseException($"No property, bindable property, or event found for '{local}' on {o.GetType().Name}", (IXmlLineInfo)a);
                if (m.Event != null && m.Bp == null && m.Prop == null) { WireEvent(o, m.Event, a.Value.Trim()); return; }
                SetMember(o, m, Evaluate(a.Value, m, e, c), e, c);
            }
            catch (XamlForwardReferenceException) when (!c.Final) { c.Deferred.Add(() => ApplyAttribute(o, a, e, c)); }
            catch (Exception ex) { var w = Wrap(ex, a); if (w == ex) throw; throw w; }
        }

        void WireEvent(object o, EventInfo ev, string handler)
        {
            MethodInfo mi = null;
            for (var t = _root.GetType(); t != null && mi == null; t = t.BaseType)
                mi = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == handler);
            if (mi == null) throw new XamlParseException($"No method {handler} on {_root.GetType().Name} for event {ev.Name}");
            ev.AddEventHandler(o, Delegate.CreateDelegate(ev.EventHandlerType, _root, mi));
        }

        static Member FindMember(Type type, string name, Type owner)
        {
            var m = new Member { Name = name };
            const BindingFlags st = BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy;
            if (owner == null || owner.IsAssignableFrom(type))
            {
                for (var t = type; t != null && m.Prop == null; t = t.BaseType)
                    m.Prop = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                m.Event = type.GetEvent(name);
            }
            m.Bp = (owner ?? type).GetField(name + "Property", st)?.GetValue(null) as BindableProperty;
            if (owner != null && m.Prop == null)
            {
                m.Getter = owner.GetMethod("Get" + name, st, null, new[] { typeof(BindableObject) }, null) ?? owner.GetMethods(st).FirstOrDefault(x => x.Name == "Get" + name && x.GetParameters().Length == 1);
                m.Setter = owner.GetMethods(st).FirstOrDefault(x => x.Name == "Set" + name && x.GetParameters().Length == 2 && x.GetParameters()[0].ParameterType.IsAssignableFrom(type));
            }
            m.Type = m.Prop?.PropertyType ?? m.Getter?.ReturnType ?? m.Bp?.ReturnType ?? m.Setter?.GetParameters()[1].ParameterType;
            return m;
        }

        void ApplyPropertyElement(object o, XElement pe, Ctx c)
        {
            try
            {
                var local = pe.Name.LocalName;
                int dot = local.LastIndexOf('.');
                var name = local.Substring(dot + 1);
                var m = FindMember(o.GetType(), name, null);
                if (!m.Found)
                {
                    var owner = XamlTypeResolver.Find(pe.Name.NamespaceName, local.Substring(0, dot), null, false) ?? throw new XamlParseException($"Type {local.Substring(0, dot)} not found", (IXmlLineInfo)pe);
                    m = FindMember(o.GetType(), name, owner);
                    if (!m.Found) throw new XamlParseException($"No property {local} on {o.GetType().Name}", (IXmlLineInfo)pe);
                }
                var children = pe.Elements().ToList();
                if (children.Count == 0)
                {
                    var text = pe.Value.Trim();
                    if (text.Length > 0) SetMember(o, m, text, pe, c);
                    return;
                }
                foreach (var child in children) AddOrSet(o, m, child, children.Count == 1, c);
            }
            catch (Exception ex) { var w = Wrap(ex, pe); if (w == ex) throw; throw w; }
        }

        bool AddsToCollection(Member m, XElement child)
        {
            if (m?.Type == null) return true;
            if (IsOnValue(child) || (child.Name.LocalName == "Null" && IsX(child.Name.Namespace))) return false;
            var ct = ElementType(child);
            if (m.Type.IsAssignableFrom(ct) || typeof(IMarkupExtension).IsAssignableFrom(ct)) return false;
            return typeof(IEnumerable).IsAssignableFrom(m.Type) && m.Type != typeof(string);
        }

        void AddOrSet(object o, Member m, XElement child, bool single, Ctx c)
        {
            if (single && !AddsToCollection(m, child)) { SetMember(o, m, Build(child, c), child, c); return; }
            var coll = m == null ? o : Get(o, m);
            if (coll == null)
            {
                if (m.Type.IsAbstract || m.Type.IsInterface || m.Type.GetConstructor(Type.EmptyTypes) == null) throw new XamlParseException($"{m.Name} is null and can not be created", (IXmlLineInfo)child);
                SetMember(o, m, coll = Activator.CreateInstance(m.Type), child, c);
            }
            if (coll is ResourceDictionary) c.Stack.Add(coll);
            object item;
            try { item = Build(child, c); }
            finally { if (coll is ResourceDictionary) c.Stack.RemoveAt(c.Stack.Count - 1); }
            Add(coll, item, X(child, "Key"), child);
        }

        static object Get(object o, Member m)
        {
            if (m.Prop != null && m.Prop.CanRead) return m.Prop.GetValue(o);
            if (m.Bp != null && o is BindableObject bo) return bo.GetValue(m.Bp);
            return m.Getter?.Invoke(null, new[] { o });
        }

        static void Add(object coll, object item, string key, XElement li)
        {
            if (coll is ResourceDictionary rd)
            {
                if (key != null) rd.Add(key, item);
                else if (item is Style style) rd.Add(style);
                else if (item is ResourceDictionary merged) rd.MergedDictionaries.Add(merged);
                else throw new XamlParseException("Resources in ResourceDictionary require a x:Key attribute", (IXmlLineInfo)li);
                return;
            }
            if (coll is IList list && !list.IsFixedSize) { list.Add(item); return; }
            var add = coll.GetType().GetMethods().FirstOrDefault(x => x.Name == "Add" && x.GetParameters().Length == 1 && (item == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(item)));
            if (add == null)
                add = coll.GetType().GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(ICollection<>) && (item == null || i.GetGenericArguments()[0].IsInstanceOfType(item)))
                    .Select(i => i.GetMethod("Add")).FirstOrDefault();
            if (add == null) throw new XamlParseException($"Can not add {item?.GetType().Name ?? "null"} to {coll.GetType().Name}", (IXmlLineInfo)li);
            add.Invoke(coll, new[] { item });
        }

        void SetMember(object o, Member m, object value, XElement e, Ctx c)
        {
            if (value is string s)
            {
                if (m.Type == typeof(BindableProperty)) value = ResolveProperty(s, e, c);
                else if (m.Type != null) value = XamlValues.FromString(s, m.Type, m.Info, new XamlTypeResolver(e), m.Name);
            }
            var bo = o as BindableObject;
            if (value is DynamicResource dr && m.Bp != null && bo is IDynamicResourceHandler h) { h.SetDynamicResource(m.Bp, dr.Key); return; }
            if (value is BindingBase binding && m.Bp != null && bo != null && !typeof(BindingBase).IsAssignableFrom(m.Bp.ReturnType)) { bo.SetBinding(m.Bp, binding); return; }
            if (m.Type != null && !(value is DynamicResource) && !(value is BindingBase && m.Type.IsAssignableFrom(value.GetType()))) value = BindableProperty.ConvertTo(value, m.Type);
            if (m.Bp != null && bo != null && !m.Bp.IsReadOnly) bo.SetValue(m.Bp, value);
            else if (m.Prop != null && m.Prop.SetMethod != null && m.Prop.SetMethod.IsPublic) m.Prop.SetValue(o, value);
            else if (m.Setter != null) m.Setter.Invoke(null, new[] { o, value });
            else if (Get(o, m) is object coll && value is IEnumerable items && !(value is string) && coll != value) foreach (var item in items) Add(coll, item, null, e);
            else throw new XamlParseException($"Property {m.Name} of {o.GetType().Name} can not be set", (IXmlLineInfo)e);
        }

        BindableProperty ResolveProperty(string s, XElement e, Ctx c)
        {
            s = s.Trim();
            Type owner;
            int dot = s.LastIndexOf('.');
            if (dot >= 0) { owner = new XamlTypeResolver(e).Resolve(s.Substring(0, dot)); s = s.Substring(dot + 1); }
            else
            {
                owner = Enumerable.Range(1, c.Stack.Count).Select(i => c.Stack[c.Stack.Count - i])
                    .Select(x => x.GetType().GetProperty("TargetType")?.GetValue(x) as Type).FirstOrDefault(t => t != null)
                    ?? throw new XamlParseException($"No TargetType to resolve property {s}", (IXmlLineInfo)e);
            }
            return owner.GetField(s + "Property", BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy)?.GetValue(null) as BindableProperty
                ?? throw new XamlParseException($"No bindable property {s} on {owner.Name}", (IXmlLineInfo)e);
        }

        IServiceProvider ServiceProvider(Member m, XElement e, Ctx c)
        {
            var objs = Enumerable.Range(1, c.Stack.Count).Select(i => c.Stack[c.Stack.Count - i]).ToArray();
            var resolver = new XamlTypeResolver(e);
            var vt = new SimpleValueTargetProvider(objs, m?.Target, c.Names) { Resolver = resolver };
            var sp = new XamlServiceProvider();
            sp.Add(typeof(IProvideValueTarget), vt);
            sp.Add(typeof(IReferenceProvider), vt);
            sp.Add(typeof(IXamlTypeResolver), resolver);
            sp.Add(typeof(IRootObjectProvider), this);
            return sp;
        }

        // OnPlatform<T> / OnIdiom<T> elements: the value for this platform (Device.RuntimePlatform) or idiom (Device.Idiom).
        object BuildOnValue(XElement e, Ctx c)
        {
            var resolver = new XamlTypeResolver(e);
            var type = resolver.TypeArguments(X(e, "TypeArguments"))?.FirstOrDefault() ?? throw new XamlParseException($"{e.Name.LocalName} needs x:TypeArguments", (IXmlLineInfo)e);
            var key = e.Name.LocalName == "OnPlatform" ? Device.RuntimePlatform : Device.Idiom.ToString();
            object Convert(XElement scope, string text, XElement element)
            {
                var v = element != null ? Build(element, c) : Evaluate(text, null, scope, c);
                return v is string s ? XamlValues.FromString(s, type, null, new XamlTypeResolver(scope)) : BindableProperty.ConvertTo(v, type);
            }
            XElement chosen = null, dflt = null;
            string chosenText = null, dfltText = null;
            foreach (var a in e.Attributes().Where(a => a.Name.Namespace == XNamespace.None))
                if (a.Name.LocalName == key) chosenText = a.Value;
                else if (a.Name.LocalName == "Default") dfltText = a.Value;
            foreach (var child in e.Elements())
            {
                var local = child.Name.LocalName;
                if (local == "On")
                {
                    if (((string)child.Attribute("Platform") ?? "").Split(',').Any(p => p.Trim() == key))
                    {
                        chosenText = (string)child.Attribute("Value");
                        chosen = child.Elements().FirstOrDefault(x => x.Name.LocalName == "On.Value")?.Elements().FirstOrDefault();
                    }
                }
                else if (local == e.Name.LocalName + "." + key) { chosen = child.Elements().FirstOrDefault(); chosenText = chosen == null ? child.Value.Trim() : null; }
                else if (local == e.Name.LocalName + ".Default") { dflt = child.Elements().FirstOrDefault(); dfltText = dflt == null ? child.Value.Trim() : null; }
            }
            object v = chosen != null || chosenText != null ? Convert(e, chosenText, chosen)
                : dflt != null || dfltText != null ? Convert(e, dfltText, dflt) : type.IsValueType ? Activator.CreateInstance(type) : null;
            Register(e, v, c);
            return v;
        }

        // Attribute values: "{}..." is literal text, "{Ext ...}" is a markup extension, anything else stays a string for the setter to convert.
        object Evaluate(string raw, Member m, XElement e, Ctx c)
        {
            if (raw == null || !raw.StartsWith("{", StringComparison.Ordinal)) return raw;
            if (raw.StartsWith("{}", StringComparison.Ordinal)) return raw.Substring(2);
            int i = 0;
            var v = Markup(raw, ref i, m, e, c);
            if (raw.Substring(i).Trim().Length > 0) throw new XamlParseException($"Unexpected text after markup extension: {raw}", (IXmlLineInfo)e);
            return v;
        }

        object Markup(string s, ref int i, Member m, XElement e, Ctx c)
        {
            i++;
            int start = i;
            while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '}' && s[i] != ',') i++;
            var resolver = new XamlTypeResolver(e);
            var (uri, name) = resolver.Split(s.Substring(start, i - start));
            var type = XamlTypeResolver.Find(uri, name, null, true) ?? throw new XamlParseException($"Markup extension {name} not found in xmlns {uri}", (IXmlLineInfo)e);
            var ext = Activator.CreateInstance(type);
            var sp = ServiceProvider(m, e, c);
            var positional = new List<object>();
            while (true)
            {
                while (i < s.Length && (char.IsWhiteSpace(s[i]) || s[i] == ',')) i++;
                if (i >= s.Length) throw new XamlParseException($"Unterminated markup extension: {s}", (IXmlLineInfo)e);
                if (s[i] == '}') { i++; break; }
                if (s[i] == '{') { positional.Add(Markup(s, ref i, m, e, c)); continue; }
                var token = Token(s, ref i, true);
                if (i < s.Length && s[i] == '=')
                {
                    i++;
                    while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
                    object value = i < s.Length && s[i] == '{' ? Markup(s, ref i, m, e, c) : Token(s, ref i, false);
                    SetExtensionProperty(ext, token, value, e);
                }
                else positional.Add(token);
            }
            if (positional.Count > 1) throw new XamlParseException($"{name} takes at most one positional argument", (IXmlLineInfo)e);
            if (positional.Count == 1)
            {
                var cp = type.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name
                    ?? type.GetProperties().FirstOrDefault(p => p.CanWrite && p.SetMethod.IsPublic)?.Name
                    ?? throw new XamlParseException($"{name} takes no positional argument", (IXmlLineInfo)e);
                SetExtensionProperty(ext, cp, positional[0], e);
            }
            return ext is IMarkupExtension me ? me.ProvideValue(sp) : ext;
        }

        static string Token(string s, ref int i, bool stopAtEquals)
        {
            var sb = new System.Text.StringBuilder();
            int depth = 0;
            char quote = '\0';
            for (; i < s.Length; i++)
            {
                char ch = s[i];
                if (quote != '\0') { if (ch == quote) quote = '\0'; else if (ch == '\\' && i + 1 < s.Length) sb.Append(s[++i]); else sb.Append(ch); continue; }
                if ((ch == '\'' || ch == '"') && sb.ToString().Trim().Length == 0) { sb.Clear(); quote = ch; continue; }
                if (ch == '\\' && i + 1 < s.Length) { sb.Append(s[++i]); continue; }
                if (ch == '{') depth++;
                else if (ch == '}') { if (depth == 0) break; depth--; }
                else if (depth == 0 && (ch == ',' || (stopAtEquals && ch == '='))) break;
                sb.Append(ch);
            }
            return sb.ToString().Trim();
        }

        static void SetExtensionProperty(object ext, string name, object value, XElement e)
        {
            var p = ext.GetType().GetProperty(name) ?? throw new XamlParseException($"{ext.GetType().Name} has no property {name}", (IXmlLineInfo)e);
            if (value is string s) value = XamlValues.FromString(s, p.PropertyType, p, new XamlTypeResolver(e), name);
            else value = BindableProperty.ConvertTo(value, p.PropertyType);
            p.SetValue(ext, value);
        }
    }
}
