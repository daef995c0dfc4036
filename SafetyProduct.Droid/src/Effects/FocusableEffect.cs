/*
 * Makes the native view focusable in touch mode while attached, and for container views lets the
 * container take focus before its children. Detaching turns touch-mode focus off and gives focus
 * priority back to the descendants.
 */
using Android.Views;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;

[assembly: ResolutionGroupName("SafetyProduct")]
[assembly: ExportEffect(typeof(SafetyProduct.Droid.Effects.FocusableEffect), "FocusEffect")]

namespace SafetyProduct.Droid.Effects
{
    public class FocusableEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            Control.FocusableInTouchMode = true;
            if (Control is ViewGroup viewGroup)
            {
                viewGroup.DescendantFocusability = DescendantFocusability.BeforeDescendants;
            }
        }

        protected override void OnDetached()
        {
            Control.FocusableInTouchMode = false;
            if (Control is ViewGroup viewGroup)
            {
                viewGroup.DescendantFocusability = DescendantFocusability.AfterDescendants;
            }
        }
    }
}
