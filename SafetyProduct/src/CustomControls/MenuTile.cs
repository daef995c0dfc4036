/*
 * Rounded menu tile: a Frame that holds a round outlined icon beside a label. Its Text and Image
 * properties push their values into those inner views, and a tap on the tile runs the bound
 * Command. The frame background and label colours come from dynamic resources, so they follow
 * resource changes at runtime.
 */
using System.Windows.Input;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class MenuTile : Frame
    {
        /// <summary>
        /// The callback copies the new value into the inner label. It runs only when the value
        /// changes, so the label stays empty until Text is set.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(MenuTile), null,
            propertyChanged: (b, o, n) => ((MenuTile)b)._label.Text = (string)n);
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(ImageSource), typeof(MenuTile), null,
            propertyChanged: (b, o, n) => ((MenuTile)b)._icon.Source = (ImageSource)n);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(MenuTile));

        readonly Label _label = new Label { FontSize = 24, FontFamily = Fonts.RegularFontName, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
        /// <summary>
        /// A corner radius of 23 is half of the 46 size, which makes the button a circle.
        /// InputTransparent lets taps on the icon pass through to the tile's own tap recognizer
        /// instead of being taken by the button.
        /// </summary>
        readonly ImageButton _icon = new ImageButton
        {
            CornerRadius = 23, HeightRequest = 46, WidthRequest = 46, Padding = new Thickness(8), BorderWidth = 1,
            BorderColor = Color.FromHex("#006168"), BackgroundColor = Color.Transparent, VerticalOptions = LayoutOptions.Center, InputTransparent = true
        };

        public MenuTile()
        {
            CornerRadius = 8;
            Padding = new Thickness(0);
            HasShadow = false;
            SetDynamicResource(BackgroundColorProperty, "backgroundMenuColor");
            _label.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10, Margin = new Thickness(5), Children = { _icon, _label } };
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The command receives a null parameter. With no Command, or one whose
                    // CanExecute returns false, the tap does nothing.
                    if (Command?.CanExecute(null) == true) Command.Execute(null);
                })
            });
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ImageSource Image { get => (ImageSource)GetValue(ImageProperty); set => SetValue(ImageProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
    }
}
