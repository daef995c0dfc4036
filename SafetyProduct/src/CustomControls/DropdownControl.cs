/*
 * Bordered frame that shows single-line text beside a down-arrow image and runs a bound command,
 * with no parameter, when tapped. It only displays text and forwards taps, and opening any list is
 * left to TapCommand.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class DropdownControl : Frame
    {
        /// <summary>
        /// Each new Text is copied into the label; the label starts empty, because the default null
        /// never triggers this callback.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(DropdownControl), null,
            propertyChanged: (b, o, n) => ((DropdownControl)b)._label.Text = (string)n);
        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(DropdownControl));

        /// <summary>
        /// Tail truncation keeps long text on one line and ends it with an ellipsis.
        /// </summary>
        readonly Label _label = new Label { FontSize = 16, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.FillAndExpand, LineBreakMode = LineBreakMode.TailTruncation };

        public DropdownControl()
        {
            Padding = new Thickness(10, 5);
            HasShadow = false;
            CornerRadius = 4;
            BorderColor = Color.LightGray;
            _label.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { _label, new Image { Source = "down_arrow", WidthRequest = 20, HeightRequest = 20, VerticalOptions = LayoutOptions.Center } }
            };
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Skipped when no command is bound or its CanExecute is false.
                    if (TapCommand?.CanExecute(null) == true) TapCommand.Execute(null);
                })
            });
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ICommand TapCommand { get => (ICommand)GetValue(TapCommandProperty); set => SetValue(TapCommandProperty, value); }
    }
}
