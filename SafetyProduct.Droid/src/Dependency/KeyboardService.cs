/*
 * Hides the soft keyboard for the current activity by asking the input method manager to close
 * input tied to that activity's decor view window token.
 */
using SafetyProduct.Contracts.Dependencies;
using Plugin.CurrentActivity;
using Android.App;
using Android.Content;
using Android.Views.InputMethods;

namespace SafetyProduct.Droid.Dependency
{
    public class KeyboardService : IKeyboardService
    {
        public void DismissKeyboard()
        {
            var activity = CrossCurrentActivity.Current.Activity;
            var inputMethodManager = InputMethodManager.FromContext(activity.ApplicationContext);
            // With NotAlways, the keyboard stays up if the user opened it explicitly.
            inputMethodManager.HideSoftInputFromWindow(activity.Window.DecorView.WindowToken, HideSoftInputFlags.NotAlways);
        }
    }
}
