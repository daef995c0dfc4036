// Stand-in for AndroidX.Core: window insets. The stand-in window has a status bar and a navigation bar (24 dp and 48 dp at 2.625 px/dp)
// and no display cutout; ViewCompat.SetOnApplyWindowInsetsListener applies them to the view at once.
using System;

namespace AndroidX.Core.Graphics
{
    public class Insets : Java.Lang.Object
    {
        public Insets(int left, int top, int right, int bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }
        public static Insets None { get; } = new Insets(0, 0, 0, 0);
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
        readonly Insets _statusBars, _navigationBars, _cutout;
        WindowInsetsCompat(Insets statusBars, Insets navigationBars, Insets cutout) { _statusBars = statusBars; _navigationBars = navigationBars; _cutout = cutout; }

        internal static WindowInsetsCompat Window { get; } = new WindowInsetsCompat(new Insets(0, 63, 0, 0), new Insets(0, 0, 0, 126), Insets.None);
        public static WindowInsetsCompat Consumed { get; } = new WindowInsetsCompat(Insets.None, Insets.None, Insets.None);

        public Insets GetInsets(int typeMask)
        {
            int l = 0, t = 0, r = 0, b = 0;
            foreach (var (type, i) in new[] { (Type.StatusBars(), _statusBars), (Type.NavigationBars(), _navigationBars), (Type.DisplayCutout(), _cutout) })
                if ((typeMask & type) != 0) { l = Math.Max(l, i.Left); t = Math.Max(t, i.Top); r = Math.Max(r, i.Right); b = Math.Max(b, i.Bottom); }
            return new Insets(l, t, r, b);
        }

        public static class Type
        {
            public static int StatusBars() => 1;
            public static int NavigationBars() => 2;
            public static int SystemBars() => 7;
            public static int DisplayCutout() => 128;
        }
    }

    public static class ViewCompat
    {
        public static void SetOnApplyWindowInsetsListener(Android.Views.View v, IOnApplyWindowInsetsListener listener) => listener?.OnApplyWindowInsets(v, WindowInsetsCompat.Window);
    }
}
