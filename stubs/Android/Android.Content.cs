// Stand-in for Mono.Android: Android.Content (Context) and Android.Content.Res (Resources with raw resources, Configuration).
// A context's folders are real folders under $SAFETYPRODUCT_DATA (default <temp>/safetyproduct), the root Xamarin.Essentials uses too.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Android.Content.Res;

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        internal static string StorageRoot => System.Environment.GetEnvironmentVariable("SAFETYPRODUCT_DATA") is { Length: > 0 } r ? r : Path.Combine(Path.GetTempPath(), "safetyproduct");
        internal static Java.IO.File Folder(params string[] parts) => new Java.IO.File(Directory.CreateDirectory(Path.Combine(new[] { StorageRoot }.Concat(parts).ToArray())).FullName);

        Resources _resources;
        public Context() { }
        Context(Configuration configuration) { _resources = new Resources(configuration); }

        public virtual Resources Resources => _resources ??= new Resources(new Configuration());
        public AssetManager Assets { get; } = new AssetManager();
        public virtual Context ApplicationContext => Android.App.Application.Context;
        public Java.IO.File DataDir => Folder();
        public Java.IO.File GetExternalFilesDir(string type) => Folder("sdcard", "Android", "data", "files", type ?? "");
        /// <summary>
        /// The new context shares only a copy of the configuration; unlike Android's, it gets fresh
        /// assets and does not wrap this context.
        /// </summary>
        public Context CreateConfigurationContext(Configuration overrideConfiguration) => new Context(new Configuration(overrideConfiguration));
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }
}

namespace Android.Content.Res
{
    public class AssetManager : Java.Lang.Object { }

    public class Configuration : Java.Lang.Object
    {
        public Configuration() { Locale = Java.Util.Locale.Default; }
        public Configuration(Configuration o) { Locale = o.Locale; LayoutDirection = o.LayoutDirection; }
        public Java.Util.Locale Locale { get; set; }
        public int LayoutDirection { get; private set; }
        public void SetLocale(Java.Util.Locale loc) => Locale = loc;
        /// <summary>
        /// Only these language codes count as right-to-left here, while Android decides from the
        /// locale's script.
        /// </summary>
        public void SetLayoutDirection(Java.Util.Locale loc) => LayoutDirection = loc.Language is "ar" or "fa" or "he" or "iw" or "ur" ? 1 : 0;
    }

    // Raw resource ids are the constants of the loaded assemblies' Resource.Raw classes; the files are <app folder>/Resources/raw/<name>.*
    public class Resources : Java.Lang.Object
    {
        public Resources(Configuration configuration) { Configuration = configuration; }
        public Configuration Configuration { get; private set; }
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        [Obsolete("deprecated")]
        public void UpdateConfiguration(Configuration config, Android.Util.DisplayMetrics metrics) => Configuration = new Configuration(config);

        public Stream OpenRawResource(int id)
        {
            var name = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => t.Name == "Raw" && t.DeclaringType?.Name == "Resource")
                .SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.Static))
                .FirstOrDefault(f => f.IsLiteral && f.FieldType == typeof(int) && (int)f.GetRawConstantValue() == id)?.Name;
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", "raw");
            var file = name == null || !Directory.Exists(dir) ? null : Directory.GetFiles(dir, name + ".*").FirstOrDefault();
            if (file == null) throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            return File.OpenRead(file);
        }

        public class NotFoundException : Java.Lang.Throwable
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}
