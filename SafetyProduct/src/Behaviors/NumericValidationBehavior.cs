/*
 * Keeps an Entry's text to digits with no leading zero: while attached it handles TextChanged,
 * dropping a leading '0', or the last character when any character isn't a digit.
 */
using System.Linq;
using Xamarin.Forms;

namespace SafetyProduct.Behaviors
{
    public class NumericValidationBehavior : Behavior<Entry>
    {
        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;
            
            base.OnDetachingFrom(entry);
        }

        static void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            if (string.IsNullOrWhiteSpace(args.NewTextValue))
                return;
            // Assigning Text raises TextChanged again, so pasting "007" strips one zero per pass
            // until "7" remains.
            if (args.NewTextValue[0] == '0')
            {
                ((Entry) sender).Text = args.NewTextValue.Remove(0, 1);
                return;
            }
            bool isValid = args.NewTextValue.ToCharArray().All(char.IsDigit);
            ((Entry) sender).Text = isValid ? args.NewTextValue : args.NewTextValue.Remove(args.NewTextValue.Length - 1);
        }
    }
}
