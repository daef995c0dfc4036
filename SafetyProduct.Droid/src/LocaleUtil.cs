/*
 * Switches the app to a given locale. It sets the JVM default locale, then updates the context's
 * resource configuration and layout direction so that resource lookups and right-to-left layouts
 * follow the new locale.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace SafetyProduct.Droid
{
    public static class LocaleUtil
    {
        public static void SetLocale(Context context, Java.Util.Locale locale)
        {
            #pragma warning disable CA1416 // This call site is reachable on all platforms. 'Java.Util.Locale.Default' is unsupported on: 'ios', 'maccatalyst'

            Java.Util.Locale.Default = locale;

            #pragma warning restore CA1416


            var config = context.Resources.Configuration;
            config.SetLocale(locale);
            #pragma warning disable CA1416 // This call site is reachable on all platforms. 'Configuration.SetLayoutDirection(Locale)' is unsupported on: 'ios', 'maccatalyst'
            // Layout direction is derived from the locale, so a right-to-left language flips
            // layouts.
            config.SetLayoutDirection(locale);
            #pragma warning restore CA1416

            context.CreateConfigurationContext(config);
            #pragma warning disable CS0618 // 'Resources.UpdateConfiguration(Configuration, DisplayMetrics)' is obsolete
            // Updates the existing Resources in place, so strings loaded afterwards through this
            // context use the new locale.
            context.Resources.UpdateConfiguration(config, context.Resources.DisplayMetrics);
            #pragma warning restore CS0618
        }
    }
}
