/*
 * Builds a tappable image-and-text control. An image and a bold label sit side by side in a
 * horizontal stack, and a transparent Button is layered over the same rectangle in an
 * AbsoluteLayout. The fields are public so callers can change the text or image, or attach
 * handlers to the button's events.
 */
using Xamarin.Forms;
using SafetyProduct.Resources;

namespace SafetyProduct.CustomControls
{
    public class TextImageButton : ContentView
    {
        public Label textLabel;
        public Image buttonImage;
        public Button button;

        /// <summary>
        /// boundsRect sets the image's height, the stack's width request, and the layout bounds of
        /// both the stack and the button.
        /// </summary>
        public TextImageButton(string displayText, string imageLocation, Rectangle boundsRect)
        {
            // create and populate the controls
            textLabel = new Label()
            {
                BackgroundColor = Color.Transparent,
                Text = displayText,
                TextColor = App.LookupColor("BlueTextColor"),
                FontFamily = Fonts.BoldFontName,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            buttonImage = new Image()
            {
                Aspect = Aspect.AspectFit,
                Source = imageLocation,
                HeightRequest = boundsRect.Height,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            // Transparent and without text, this button serves only as the touch target over the
            // visible content.
            button = new Button()
            {
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            // create a container for the controls
            var stackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                BackgroundColor = Color.Transparent,
                WidthRequest = boundsRect.Width,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 10,
                Children =
                {
                    buttonImage,
                    textLabel
                }
            };

            // create an absolute layout for the control positioning and overlap
             var absLayout = new AbsoluteLayout()
            {
                    BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children =
                {
                    stackLayout,
                    button
                }
            };


            // set the layout bounds
            AbsoluteLayout.SetLayoutBounds(stackLayout, boundsRect);
            // The button is listed after the stack in the AbsoluteLayout and given identical
            // bounds. It is therefore drawn over the image and label and covers exactly their
            // area, so taps anywhere on them land on the button.
            AbsoluteLayout.SetLayoutBounds(button, boundsRect);
                
            Content = absLayout;
        }
    }
}
