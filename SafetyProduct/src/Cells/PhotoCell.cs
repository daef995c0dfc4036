/*
 * A row showing a 150×150 cached photo thumbnail beside its description. When removable, its
 * delete button reports the photo through both a URL callback and an event. The cell does not
 * remove itself, so handlers must do that.
 */
using System;
using FFImageLoading.Forms;
using SafetyProduct.Legacy.Data.Audit;
using Xamarin.Forms;

namespace SafetyProduct.Cells
{
    public class PhotoCell : ContentView
    {
        public PhotoCell(PhotoData photo, bool isRemovable)
        {
            // A null photo gives a null URL, a null image source and empty description text.
            ImageURL = photo?.ImageURI;
            // An empty URL becomes a null source rather than an empty path.
            var image = new CachedImage { Source = string.IsNullOrEmpty(ImageURL) ? null : ImageURL, WidthRequest = 150, HeightRequest = 150, LoadingPlaceholder = "loading_imge.png", HorizontalOptions = LayoutOptions.Start };
            var description = new Label { Text = photo?.ImageDescription, FontSize = 14, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
            description.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
            var layout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 10, Children = { image, description } };
            if (isRemovable)
            {
                var removeButton = new ImageButton { Source = "red_del", BackgroundColor = Color.Transparent, WidthRequest = 40, HeightRequest = 40, Padding = new Thickness(10), VerticalOptions = LayoutOptions.Center };
                removeButton.Clicked += (s, e) =>
                {
                    // The callback receives the image URL first, then the event fires with the
                    // cell as sender.
                    RemoveClicked?.Invoke(ImageURL);
                    ImageRemoveClicked?.Invoke(this, EventArgs.Empty);
                };
                layout.Children.Add(removeButton);
            }
            Content = layout;
        }

        public string ImageURL { get; }

        public Action<string> RemoveClicked { get; set; }

        public event EventHandler ImageRemoveClicked;
    }
}
