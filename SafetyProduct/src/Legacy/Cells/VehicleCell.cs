/*
 * Builds a list row for one vehicle: a rounded, bordered frame holding a text button showing the
 * item's Name that runs its edit command, plus an image button that runs its delete command. All
 * bindings resolve against the row's BindingContext, so the item must expose Name, EditCommand and
 * DeleteCommand.
 */
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Cells
{
    public class VehicleCell : ViewCell
    {
        public VehicleCell()
        {
            // 10 units left and right and 5 top and bottom keep the frame off the list edges and
            // apart from neighbouring rows.
            var contentView = new ContentView()
            {
                Padding = new Thickness(10, 5),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };


            var frame = new Frame()
            {
                Padding = 0,
                CornerRadius = 8,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BorderColor = Color.LightGray,
                HeightRequest = 45,
                HasShadow = false
            };


            var stackLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 45,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 10
            };

            // Takes the width the delete button leaves, and MaxLines of 2 wraps a long name once
            // instead of widening the row.
            var nameButton = new SafetyProduct.CustomControls.MultyLineButton()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(4),
                HeightRequest = 45,
                FontSize = 15,
                BackgroundColor = Color.Transparent,
                TextColor = App.LookupColor("BlueTextColor"),
                MaxLines  = 2,
            };
            nameButton.SetBinding(Button.TextProperty, new Binding("Name"));
            nameButton.SetBinding(Button.CommandProperty, new Binding("EditCommand"));
            // The "." path hands the whole vehicle item to the edit command, so the handler knows
            // which row was tapped.
            nameButton.SetBinding(Button.CommandParameterProperty, new Binding("."));

            var deleteButton = new ImageButton()
            {
                Source = "red_del.png",
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                WidthRequest = 40,
                Padding = 10
            };
            deleteButton.SetBinding(ImageButton.CommandProperty, new Binding("DeleteCommand"));
            // The same whole-item argument lets one shared delete command tell which vehicle to
            // remove.
            deleteButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));

            stackLayout.Children.Add(nameButton);
            stackLayout.Children.Add(deleteButton);

            frame.Content = stackLayout;
            contentView.Content = frame;

            nameButton.WidthRequest = stackLayout.Width - deleteButton.Width - 10;

            View = contentView;
        }
    }
}
