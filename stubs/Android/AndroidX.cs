// Stand-in for AndroidX.Core: window insets. Nothing is drawn, so the only insets are the consumed (empty) ones.
namespace AndroidX.Core.Graphics
{
    public class Insets : Java.Lang.Object
    {
        public int Top { get; }
        public int Bottom { get; }
        public static Insets None { get; } = new Insets();
    }
}

namespace AndroidX.Core.View
{
    using AndroidX.Core.Graphics;

    public interface IOnApplyWindowInsetsListener
    {
        WindowInsetsCompat OnApplyWindowInsets(Android.Views.View v, WindowInsetsCompat insets);
    }

    public class WindowInsetsCompat : Java.Lang.Object
    {
        public static WindowInsetsCompat Consumed { get; } = new WindowInsetsCompat();
        public Insets GetInsets(int typeMask) => Insets.None;

        public static class Type
        {
            public static int SystemBars() => 7;
            public static int DisplayCutout() => 128;
        }
    }
}
