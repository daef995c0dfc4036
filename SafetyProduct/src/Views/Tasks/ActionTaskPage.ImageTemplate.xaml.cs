/*
 * Builds the item template for an action task's attached images: each item becomes a two-row grid
 * with a 150-unit cached image above its centred description. Both are bound by property name to
 * the item's ImageURL and Description. A tap anywhere on the grid runs ShowFullPhotoCommand, found
 * on the nearest ancestor binding context of type ActionTaskPageViewModel, with the tapped item as
 * its parameter.
 */
using FFImageLoading.Forms;
using SafetyProduct.Localization;
using SafetyProduct.Models.Tasks;
using SafetyProduct.ViewModels.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.Tasks
{
    public partial class ActionTaskPage : ContentPage
    {
        private static DataTemplate CreateImageTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(0, 10),
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(150) },
                        new RowDefinition { Height = GridLength.Star }
                    }
                };
                // The column span only takes effect when the grid sits inside a parent Grid, where
                // it covers ten columns.
                Grid.SetColumnSpan(grid, 10);

                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("ShowFullPhotoCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ActionTaskPageViewModel))));
                // The "." path binds the whole item, so the command receives the tapped file
                // rather than one of its properties.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tapGesture);

                var image = new CachedImage
                {
                    HeightRequest = 150,
                    WidthRequest = 150
                };
                Grid.SetRow(image, 0);
                image.SetBinding(CachedImage.SourceProperty, nameof(FileView.ImageURL));
                grid.Children.Add(image);

                var description = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(description, 1);
                description.SetBinding(Label.TextProperty, nameof(FileView.Description));
                // A dynamic resource follows later changes to BlueTextColor, which a plain value
                // would not.
                description.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                grid.Children.Add(description);

                return grid;
            });
        }
    }
}
