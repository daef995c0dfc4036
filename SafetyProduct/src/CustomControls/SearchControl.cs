/*
 * Search box: a bordered frame holding a text entry and a search icon button. The entry's text and
 * placeholder follow the control's own Text and PlaceHolderText. Pressing the keyboard's return
 * key or tapping the icon runs TapCommand through the same Search method.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class SearchControl : Frame
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SearchControl), null, BindingMode.TwoWay);
        public static readonly BindableProperty PlaceHolderTextProperty = BindableProperty.Create(nameof(PlaceHolderText), typeof(string), typeof(SearchControl));
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(SearchControl));

        public SearchControl()
        {
            Padding = new Thickness(10, 0);
            HasShadow = false;
            CornerRadius = 4;
            BorderColor = Color.LightGray;
            var entry = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand, ReturnType = ReturnType.Search };
            entry.SetDynamicResource(Entry.TextColorProperty, "BlueTextColor");
            // The binding source is the control itself, so it works whatever BindingContext the
            // control inherits. TwoWay mode lets typing flow back into Text and into whatever Text
            // is bound to.
            entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(PlaceHolderText), source: this));
            // Completed fires on the return key, which ReturnType.Search shows as a search action.
            entry.Completed += (s, e) => Search();
            var button = new ImageButton { Source = "search", BackgroundColor = Color.Transparent, WidthRequest = 40, HeightRequest = 40, VerticalOptions = LayoutOptions.Center };
            button.Clicked += (s, e) => Search();
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { entry, button } };
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string PlaceHolderText { get => (string)GetValue(PlaceHolderTextProperty); set => SetValue(PlaceHolderTextProperty, value); }
        public ICommand TapCommand { get => (ICommand)GetValue(TapCommandProperty); set => SetValue(TapCommandProperty, value); }

        /// <summary>
        /// TapCommand receives a null parameter, so the command has to read the query from whatever
        /// Text is bound to. With no command, or with CanExecute returning false, nothing happens.
        /// </summary>
        void Search()
        {
            if (TapCommand?.CanExecute(null) == true) TapCommand.Execute(null);
        }
    }
}
