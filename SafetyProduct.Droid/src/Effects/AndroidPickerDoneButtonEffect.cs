/*
 * Shows an AlertDialog that lists a Picker's items, with a negative button whose text comes from
 * the shared PickerDoneButton effect. OnAttached hooks the native control's click only when that
 * effect is present on a Picker. Each click builds a dialog unless one is already open, writes the
 * tapped index back to the Picker, and marks the Picker focused while the dialog is visible.
 * Dismissal clears focus and drops the dialog, so the next click builds a fresh one.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using SafetyProduct.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using System.Linq;
using Android.Text;
using Android.Text.Style;

[assembly: ExportEffect(typeof(SafetyProduct.Droid.Effects.AndroidPickerDoneButtonEffect), "PickerDoneButtonEffect")]

namespace SafetyProduct.Droid.Effects
{
    public class AndroidPickerDoneButtonEffect : PlatformEffect
    {
        /// <summary>
        /// Non-null only while a dialog is open, which stops repeated clicks from stacking dialogs.
        /// </summary>
        AlertDialog _dialog;
        PickerDoneButtonEffect.PickerDoneButton _effect;

        protected override void OnAttached()
        {
            // Looks up the shared effect instance to read its ButtonTitle. It is null when the
            // element lacks that effect, and then no click handler is attached.
            _effect = (PickerDoneButtonEffect.PickerDoneButton)Element.Effects.FirstOrDefault(e => e is PickerDoneButtonEffect.PickerDoneButton);


            if (_effect != null && Control != null && Element is Picker)
            {
                Control.Click += ShowDialog;
            }
        }

        void ShowDialog(object sender, EventArgs e)
        {
            var model = Element as Picker;
            if (_dialog == null && model != null)
            {
                using (var builder = new AlertDialog.Builder(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity))
                {
                    if (!model.IsSet(Picker.TitleColorProperty))
                    {
                        // there's no way to access the default title color from TypedValue (so can't match the app theme), so don't set a title color for the fallback option
                        builder.SetTitle(model.Title ?? "");
                    }
                    else
                    {
                        var title = new SpannableString(model.Title ?? "");
                        title.SetSpan(new ForegroundColorSpan(model.TitleColor.ToAndroid()), 0, title.Length(), SpanTypes.ExclusiveExclusive);
                        builder.SetTitle(title);
                    }

                    var items = model.Items.ToArray();
                    // o.Which is the tapped row. It matches the Picker's index because the array
                    // was built from Items in the same order.
                    builder.SetItems(items, (s, o) => ((IElementController)model).SetValueFromRenderer(Picker.SelectedIndexProperty, o.Which));
                    // The handler is empty, so tapping the button only dismisses the dialog and
                    // leaves SelectedIndex unchanged.
                    builder.SetNegativeButton(_effect.ButtonTitle, (o, args) => { });

                    // This is necessary because the built in input dialog doesn't remove focus from the control it was spawned from
                    ((IElementController)model).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);

                    _dialog = builder.Create();
                }

                // Tapping outside also dismisses the dialog, so it goes through the same
                // DismissEvent handler as a selection or the button.
                _dialog.SetCanceledOnTouchOutside(true);

                // VisualElement.Focus()/Unfocued() throw InvalidOperationException if they're
                // already focused/unfocused, so guard against that using SetValueFromRender().
                // https://docs.microsoft.com/en-us/dotnet/api/xamarin.forms.visualelement.focus#Xamarin_Forms_VisualElement_Focus
                // https://docs.microsoft.com/en-us/dotnet/api/xamarin.forms.visualelement.unfocus#Xamarin_Forms_VisualElement_Unfocus

                _dialog.DismissEvent += (ev, args) =>
                {
                    ((IElementController)model)?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                    // Disposing and clearing the dialog lets the null check in ShowDialog pass on
                    // the next click.
                    _dialog?.Dispose();
                    _dialog = null;
                };

                _dialog.Show();
            }
        }

        protected override void OnDetached()
        {
            // Removing the handler is harmless even when OnAttached never added it.
            Control.Click -= ShowDialog;
        }
    }
}
