/*
 * Builds a list row for one material item: a rounded, bordered frame holding a text button that
 * runs the item's edit command and an image button that runs its delete command. Every binding
 * resolves against the row's BindingContext, so the bound item must expose HazMatText, EditCommand
 * and DeleteCommand.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Cells
{
    public class MaterialCell : Xamarin.Forms.ViewCell
    {
        public MaterialCell()
        {
            // The 5-unit top and bottom padding separates consecutive rows around the 45-unit
            // frame.
            var contentView = new ContentView()
            {
                Padding = new Thickness(0, 5),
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

            // Fills whatever width the delete button leaves, and MaxLines of 2 lets long text wrap
            // once instead of widening the row.
            var EmplFLabel = new SafetyProduct.CustomControls.MultyLineButton()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(4),
                HeightRequest = 45,
                FontSize = 15,
                BackgroundColor = Color.Transparent,
                TextColor = App.LookupColor("BlueTextColor"),
                MaxLines  = 2,
            };
            EmplFLabel.SetBinding(Button.TextProperty, new Binding("HazMatText"));
            EmplFLabel.SetBinding(Button.CommandProperty, new Binding("EditCommand"));
            // The "." path passes the whole bound item as the command argument, so the edit
            // handler knows which row was tapped.
            EmplFLabel.SetBinding(Button.CommandParameterProperty, new Binding("."));

            var leftEditButton = new ImageButton()
            {
                Source = "red_del.png",
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 40,
                WidthRequest = 40,
                Padding = 10
            };
            leftEditButton.SetBinding(ImageButton.CommandProperty, new Binding("DeleteCommand"));
            // Same whole-item argument as the text button, so one shared delete command can tell
            // which row to remove.
            leftEditButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));

            stackLayout.Children.Add(EmplFLabel);
            stackLayout.Children.Add(leftEditButton);

            frame.Content = stackLayout;
            contentView.Content = frame;

            EmplFLabel.WidthRequest = stackLayout.Width - leftEditButton.Width - 10;

            View = contentView;
        }
    }
}
