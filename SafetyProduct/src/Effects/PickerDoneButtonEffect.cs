/*
 * Exposes an attached string property, DoneButtonText, whose changes keep a view's routing effect
 * in step with the text: setting text adds or retitles the effect, and clearing it removes the
 * effect.
 */
using System.Linq;
using Xamarin.Forms;

namespace SafetyProduct.Effects
{
    public static class PickerDoneButtonEffect
    {
        public static readonly BindableProperty DoneButtonTextProperty = BindableProperty.CreateAttached("DoneButtonText", typeof(string), typeof(PickerDoneButtonEffect), null,
            propertyChanged: OnDoneButtonTextChanged);

        public static string GetDoneButtonText(BindableObject view) => (string)view.GetValue(DoneButtonTextProperty);

        public static void SetDoneButtonText(BindableObject view, string value) => view.SetValue(DoneButtonTextProperty, value);

        /// <summary>
        /// Null or empty text removes the first matching effect. Other text retitles that effect,
        /// or adds one when none exists, so this property never gives a view a second one.
        /// Bindables that are not views are ignored.
        /// </summary>
        static void OnDoneButtonTextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is View view)) return;
            var effect = view.Effects.OfType<PickerDoneButton>().FirstOrDefault();
            if (string.IsNullOrEmpty((string)newValue))
            {
                if (effect != null) view.Effects.Remove(effect);
            }
            else if (effect == null) view.Effects.Add(new PickerDoneButton { ButtonTitle = (string)newValue });
            else effect.ButtonTitle = (string)newValue;
        }

        public class PickerDoneButton : RoutingEffect
        {
            public PickerDoneButton() : base("SafetyProduct.PickerDoneButtonEffect")
            {
            }

            public string ButtonTitle { get; set; }
        }
    }
}
