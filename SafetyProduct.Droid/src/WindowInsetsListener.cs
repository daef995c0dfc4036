/*
 * Pads a view by the system bar and display cutout insets so its content stays clear of them.
 */
using Android.Views;
using AndroidX.Core.View;
using Java.Lang;
using Object = Java.Lang.Object;

namespace SafetyProduct.Droid;

public class WindowInsetsListener : Object, IOnApplyWindowInsetsListener
{
    public WindowInsetsCompat OnApplyWindowInsets(View v, WindowInsetsCompat insets)
    {
        var systemBars = insets.GetInsets(WindowInsetsCompat.Type.SystemBars() | WindowInsetsCompat.Type.DisplayCutout());
        v.SetPadding(0, systemBars.Top, 0, systemBars.Bottom);
        // Returning Consumed keeps descendant views from receiving and applying these insets
        // again.
        return WindowInsetsCompat.Consumed;
    }
}
