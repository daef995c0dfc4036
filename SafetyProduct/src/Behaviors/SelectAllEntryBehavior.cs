/*
 * Entry behaviours that reject an edit by restoring the previous text: one keeps numbers no
 * greater than 100 parsed as double, the other keeps text that parses as int. Both derive from a
 * Behavior<Entry> base whose attach and detach overrides have empty bodies, so each subclass calls
 * base and then adds or removes its own TextChanged handler.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SafetyProduct.Behaviors
{
    public class PercentageEntryBehaviour : SelectAllEntryBehaviour
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);

            bindable.TextChanged += CurrentEntryOnTextChanged;
        }

        private void CurrentEntryOnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;
            var newValue = e.NewTextValue;
            var oldValue = e.OldTextValue;

            // Empty or whitespace-only text passes untouched, letting the field be cleared.
            if (string.IsNullOrWhiteSpace(newValue))
                return;

            // Only the upper bound is checked: "101" reverts to "10", while "-5" and "99.5" are
            // kept; restoring oldValue raises TextChanged again with the old text.
            if (!double.TryParse(newValue, out var percentEntered) || percentEntered > 100)
            {
                entry.Text = oldValue;
            }
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            base.OnDetachingFrom(bindable);

            bindable.TextChanged -= CurrentEntryOnTextChanged;
        }
    }

    public class IntegerEntryBehavior : SelectAllEntryBehaviour
    {
        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);

            bindable.TextChanged += CurrentEntryOnTextChanged;
        }

        private void CurrentEntryOnTextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;
            var newValue = e.NewTextValue;
            var oldValue = e.OldTextValue;

            // As in the percentage handler, blank text is left as typed.
            if (string.IsNullOrWhiteSpace(newValue))
                return;

            // int.TryParse rejects a decimal point or anything past int.MaxValue, so "2147483648"
            // reverts; a leading minus sign parses and stays.
            if (!int.TryParse(newValue, out var integerEntered))
            {
                entry.Text = oldValue;
            }
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            base.OnDetachingFrom(bindable);

            bindable.TextChanged -= CurrentEntryOnTextChanged;
        }
    }

    public class SelectAllEntryBehaviour : Behavior<Entry>
    {
        /// <summary>
        /// After a 25 ms delay, puts the cursor at 0 and selects the whole text; null Text gives a
        /// selection length of 0.
        /// </summary>
        private async void OnCurrentEntryFocused(object sender, FocusEventArgs e)
        {
            var currentEntry = e.VisualElement as Entry;
            await Task.Delay(25);
            currentEntry.CursorPosition = 0;
            currentEntry.SelectionLength = currentEntry.Text?.Length ?? 0;
        }

        protected override void OnAttachedTo(Entry bindable)
        {
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
        }
    }
}
