/*
 * Tappable row made of a checkbox image and a wrapping label, with a two-way IsSelected state.
 * Every change of IsSelected, whether from a tap or a binding, updates the box and notifies both
 * an event and an optional callback.
 */
using System;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class Checkbox : ContentView
    {
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(Checkbox), false, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((Checkbox)b).OnIsSelectedChanged());

        /// <summary>
        /// The box is input-transparent, so a tap on it reaches the row's own gesture instead of
        /// toggling the inner view separately.
        /// </summary>
        readonly CheckboxView _box = new CheckboxView { WidthRequest = 30, HeightRequest = 30, InputTransparent = true, VerticalOptions = LayoutOptions.Center };
        readonly Label _label = new Label { FontSize = 16, VerticalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.WordWrap, HorizontalOptions = LayoutOptions.FillAndExpand };

        public event EventHandler CheckboxChanged;
        public Action<bool> OnCheckboxChanged { get; set; }

        public Checkbox(string text)
        {
            _label.Text = text;
            _label.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10, Children = { _box, _label } };
            // A tap only flips IsSelected; the property-changed handler does the rest.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => IsSelected = !IsSelected) });
        }

        public bool IsSelected { get => (bool)GetValue(IsSelectedProperty); set => SetValue(IsSelectedProperty, value); }

        public string Text { get => _label.Text; set => _label.Text = value; }

        /// <summary>
        /// This runs only when the value actually changes, because a bindable property skips its
        /// callback when the new value is equal.
        /// </summary>
        void OnIsSelectedChanged()
        {
            _box.IsChecked = IsSelected;
            CheckboxChanged?.Invoke(this, EventArgs.Empty);
            OnCheckboxChanged?.Invoke(IsSelected);
        }
    }
}
