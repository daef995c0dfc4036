/*
 * Lets XAML bind text to localized resource strings that update live when the culture changes.
 * TranslateExtension returns a one-way binding to the singleton manager's indexer, using the key
 * as the index. SetCulture raises PropertyChanged with a null name, which refreshes all of those
 * bindings at once. Translate gives the same lookup from code.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using SafetyProduct.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Localization
{
    [ContentProperty(nameof(Text))]
    public class TranslateExtension : IMarkupExtension<BindingBase>
    {
        public string Text { get; set; }
        public string StringFormat { get; set; }

        public BindingBase ProvideValue(IServiceProvider serviceProvider) =>
            new Binding($"[{Text}]", BindingMode.OneWay, source: LocalizationResourceManager.Instance, stringFormat: StringFormat);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public class LocalizationResourceManager : INotifyPropertyChanged
    {
        public static LocalizationResourceManager Instance { get; } = new LocalizationResourceManager();

        public event PropertyChangedEventHandler PropertyChanged;

        public CultureInfo CurrentCulture => LocalizationStrings.Culture ?? CultureInfo.CurrentUICulture;

        /// <summary>
        /// A null key gives null, and a key with no resource gives the key itself, so a missing
        /// entry shows the key instead of empty text.
        /// </summary>
        public string this[string key] => key == null ? null : LocalizationStrings.ResourceManager.GetString(key, LocalizationStrings.Culture) ?? key;

        public void SetCulture(CultureInfo culture)
        {
            // The resource culture and the thread's UI culture are set to the same value.
            LocalizationStrings.Culture = CultureInfo.CurrentUICulture = culture;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }
    }

    public static class TranslateStringExtensions
    {
        public static string Translate(this string key) => LocalizationResourceManager.Instance[key];
    }
}
