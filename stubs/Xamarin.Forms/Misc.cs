// Stand-in for Xamarin.Forms: animations completing at once (ViewExtensions), AutomationProperties, Shell attached
// properties, PlatformConfiguration (On<T>(), iOSSpecific/AndroidSpecific) and Shapes.Line.
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public static class ViewExtensions
    {
        static Task<bool> Done() => Task.FromResult(false);
        /// <summary>
        /// Sets the final value at once and returns an already finished task, ignoring length and
        /// easing; Xamarin.Forms animates over length milliseconds with the easing and finishes the
        /// task only when the animation ends.
        /// </summary>
        public static Task<bool> ScaleTo(this VisualElement view, double scale, uint length = 250, Easing easing = null) { view.Scale = scale; return Done(); }
        public static Task<bool> RotateTo(this VisualElement view, double rotation, uint length = 250, Easing easing = null) { view.Rotation = rotation; return Done(); }
        public static Task<bool> TranslateTo(this VisualElement view, double x, double y, uint length = 250, Easing easing = null) { view.TranslationX = x; view.TranslationY = y; return Done(); }
        /// <summary>
        /// Calls Layout with the target bounds immediately instead of animating toward them.
        /// </summary>
        public static Task<bool> LayoutTo(this VisualElement view, Rectangle bounds, uint length = 250, Easing easing = null) { view.Layout(bounds); return Done(); }
    }

    public class AutomationProperties
    {
        public static readonly BindableProperty HelpTextProperty = BindableProperty.CreateAttached("HelpText", typeof(string), typeof(AutomationProperties), default(string));
        public static readonly BindableProperty IsInAccessibleTreeProperty = BindableProperty.CreateAttached("IsInAccessibleTree", typeof(bool?), typeof(AutomationProperties), null);
        public static readonly BindableProperty LabeledByProperty = BindableProperty.CreateAttached("LabeledBy", typeof(VisualElement), typeof(AutomationProperties), default(VisualElement));
        public static readonly BindableProperty NameProperty = BindableProperty.CreateAttached("Name", typeof(string), typeof(AutomationProperties), default(string));
    }

    public class Shell : Page
    {
        public static readonly BindableProperty NavBarIsVisibleProperty = BindableProperty.CreateAttached("NavBarIsVisible", typeof(bool), typeof(Shell), true);
        public static readonly BindableProperty TabBarIsVisibleProperty = BindableProperty.CreateAttached("TabBarIsVisible", typeof(bool), typeof(Shell), true);
        public static bool GetNavBarIsVisible(BindableObject obj) => (bool)obj.GetValue(NavBarIsVisibleProperty);
        public static void SetNavBarIsVisible(BindableObject obj, bool value) => obj.SetValue(NavBarIsVisibleProperty, value);
        public static bool GetTabBarIsVisible(BindableObject obj) => (bool)obj.GetValue(TabBarIsVisibleProperty);
        public static void SetTabBarIsVisible(BindableObject obj, bool value) => obj.SetValue(TabBarIsVisibleProperty, value);
    }

    public interface IConfigPlatform { }
    public interface IPlatformElementConfiguration<out TPlatform, out TElement> : IConfigElement<TElement> where TPlatform : IConfigPlatform where TElement : Element { }
    public interface IConfigElement<out T> where T : Element { T Element { get; } }

    internal sealed class PlatformConfig<TPlatform, TElement> : IPlatformElementConfiguration<TPlatform, TElement> where TPlatform : IConfigPlatform where TElement : Element
    {
        public PlatformConfig(TElement element) { Element = element; }
        public TElement Element { get; }
    }

    public partial class VisualElement
    {
        public IPlatformElementConfiguration<T, VisualElement> On<T>() where T : IConfigPlatform => new PlatformConfig<T, VisualElement>(this);
    }
}

namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class iOS : IConfigPlatform { }
    public sealed class Android : IConfigPlatform { }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    public enum UpdateMode { Immediately, WhenFinished }

    public static class Page
    {
        public static readonly BindableProperty UseSafeAreaProperty = BindableProperty.Create("UseSafeArea", typeof(bool), typeof(Page), false);
        public static bool GetUseSafeArea(BindableObject element) => (bool)element.GetValue(UseSafeAreaProperty);
        public static void SetUseSafeArea(BindableObject element, bool value) => element.SetValue(UseSafeAreaProperty, value);
    }

    public static class PickerSpecifics
    {
        public static readonly BindableProperty UpdateModeProperty = BindableProperty.Create("UpdateMode", typeof(UpdateMode), typeof(PickerSpecifics), UpdateMode.Immediately);
        public static void SetUpdateMode(BindableObject element, UpdateMode value) => element.SetValue(UpdateModeProperty, value);
        public static IPlatformElementConfiguration<iOS, VisualElement> SetUpdateMode(this IPlatformElementConfiguration<iOS, VisualElement> config, UpdateMode value)
        { SetUpdateMode(config.Element, value); return config; }
    }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    static class NamespaceAnchor { }
}

namespace Xamarin.Forms.Shapes
{
    /// <summary>
    /// Has no members here; in Xamarin.Forms Line derives from Shape and has X1, Y1, X2 and Y2
    /// endpoint properties.
    /// </summary>
    public sealed class Line : View { }
}
