/*
 * Title bar laid out as a one-row grid: a left toolbar stack, a centred white title, and a right
 * toolbar stack. A thin grey line across the bottom can be hidden. Callers add their own views to
 * the two stacks through LeftToolbarItems and RightToolbarItems, which expose the stacks' live
 * child lists.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class NavigationBar : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(NavigationBar), null,
            propertyChanged: (b, o, n) => ((NavigationBar)b)._titleLabel.Text = (string)n);
        /// <summary>
        /// The default of true matches the line's initial visibility. This matters because the
        /// callback fires only on a change and would not run for the default value.
        /// </summary>
        public static readonly BindableProperty ShowBottomLineProperty = BindableProperty.Create(nameof(ShowBottomLine), typeof(bool), typeof(NavigationBar), true,
            propertyChanged: (b, o, n) => ((NavigationBar)b)._bottomLine.IsVisible = (bool)n);

        readonly Label _titleLabel = new Label { FontSize = 18, TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
        readonly BoxView _bottomLine = new BoxView { HeightRequest = 1, Color = Color.LightGray, VerticalOptions = LayoutOptions.End };
        readonly StackLayout _left = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Start };
        readonly StackLayout _right = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End };

        public NavigationBar()
        {
            // The columns are Auto, Star, Auto: the side columns take their toolbars' widths and
            // the title gets the remaining space, so wide toolbars make the title narrower.
            var grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.Children.Add(_left, 0, 0);
            grid.Children.Add(_titleLabel, 1, 0);
            grid.Children.Add(_right, 2, 0);
            // The arguments are left, right, top and bottom, so the line spans columns 0 to 2 in
            // row 0. Its End vertical option keeps it at the bottom of that row, and because it is
            // added last it is drawn over the other children.
            grid.Children.Add(_bottomLine, 0, 3, 0, 1);
            Content = grid;
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public bool ShowBottomLine { get => (bool)GetValue(ShowBottomLineProperty); set => SetValue(ShowBottomLineProperty, value); }
        /// <summary>
        /// Returns the stack's own child collection, so adding or removing a view here changes the
        /// bar at once.
        /// </summary>
        public IList<View> LeftToolbarItems => _left.Children;
        public IList<View> RightToolbarItems => _right.Children;
    }
}
