/*
 * Builds in code the data template for one photo item: a grid with a 150-unit cached image over a
 * centred description label, where tapping anywhere on the grid sends the item to the page view
 * model's full-photo command.
 */
using FFImageLoading.Forms;
using SafetyProduct.Models.Tasks;
using SafetyProduct.ViewModels.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.Tasks
{
    public partial class ActionTaskPage : ContentPage
    {
        private static DataTemplate CreatePhotoItemTemplate()
        {
            // The lambda runs once per rendered item, so each item gets its own grid and views.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(150) },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                // This only matters when the item sits in a parent grid, where it spans ten
                // columns.
                Grid.SetColumnSpan(grid, 10);

                var tapGesture = new TapGestureRecognizer();
                // Inside the template the binding context is the photo item, so the command is
                // looked up on the nearest ancestor whose context is an ActionTaskPageViewModel.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("ShowFullPhotoCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ActionTaskPageViewModel))));
                // The "." path passes the whole item as the command parameter.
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

                var label = new Label
                {
                    VerticalOptions = LayoutOptions.Start,
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(label, 1);
                label.SetBinding(Label.TextProperty, nameof(FileView.Description));
                label.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                grid.Children.Add(label);

                return grid;
            });
        }
    }
}
