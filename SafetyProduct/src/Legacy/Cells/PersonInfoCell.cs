/*
 * Builds a selectable card for one person in a list, with two rows of bound labels on the left, a
 * delete image button on the right and a tap gesture over the whole card. The card's border and
 * background follow the item's IsSelected flag through two color converters, so changing that flag
 * on the item restyles the card without touching the cell. Tapping and deleting both pass the
 * item's PersonListId, so the commands receive an identifier rather than the item. A handler on
 * the employee label rewrites one raw value into readable text after the binding sets it.
 */
using Xamarin.Forms;

using SafetyProduct.Resources;
using System.ComponentModel;

namespace SafetyProduct.Legacy.Cells
{
    public class PersonInfoCell : ViewCell
    {
        public PersonInfoCell()
        {
            // First row, left: the person's name, cut at the tail so a long name stays on one
            // line.
            Label contactInfo = new Label
            {
                FontFamily = Fonts.SummaryQuestionFont,
                FontSize = 15,
                VerticalOptions = LayoutOptions.End,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = App.LookupColor("BlueTextColor"),
                HorizontalOptions = LayoutOptions.Start
            };
            contactInfo.SetBinding(Label.TextProperty, new Binding("PersonName"));

            // Sits right after the name in the same row with the same font and color, showing
            // ContactInfoWithCode.
            Label fakeContactInfo = new Label
            {
                FontFamily = Fonts.SummaryQuestionFont,
                FontSize = 15,
                VerticalOptions = LayoutOptions.End,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = App.LookupColor("BlueTextColor"),
                HorizontalOptions = LayoutOptions.Start
            };
            fakeContactInfo.SetBinding(Label.TextProperty, new Binding("ContactInfoWithCode"));

            // Second row holds the IsWitnessForDisplay and IsEmployeeForDisplay texts side by
            // side, and word wrap lets either run onto further lines.
            Label FirstLabel = new Label
            {
                FontFamily = Fonts.RegularFontName,
                FontSize = 15,
                VerticalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = App.LookupColor("BlueTextColor"),
                HorizontalOptions = LayoutOptions.Start
            };
            FirstLabel.SetBinding(Label.TextProperty, new Binding("IsWitnessForDisplay"));

            Label EmplThirdLabel = new Label
            {
                FontFamily = Fonts.RegularFontName,
                FontSize = 15,
                VerticalOptions = LayoutOptions.Start,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = App.LookupColor("BlueTextColor"),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            EmplThirdLabel.SetBinding(Label.TextProperty, new Binding("IsEmployeeForDisplay"));
            // The handler fires on every property change of this label and acts only once Text has
            // been written.
            EmplThirdLabel.PropertyChanged += EmplThirdLabel_PropertyChanged;

            ImageButton deleteButton = new ImageButton();
            deleteButton.HeightRequest = 40;
            deleteButton.WidthRequest = 40;
            deleteButton.VerticalOptions = LayoutOptions.Center;
            deleteButton.HorizontalOptions = LayoutOptions.End;
            deleteButton.BackgroundColor = Color.Transparent;
            deleteButton.Source = "red_del";
            deleteButton.Padding = 10;
            deleteButton.SetBinding(ImageButton.CommandProperty, new Binding("DeletePersonCommand"));
            // Passes PersonListId, not the whole item, so DeletePersonCommand has to find the
            // person by that id.
            deleteButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("PersonListId"));

            StackLayout firstStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 60
            };
            firstStackLayout.Children.Add(contactInfo);
            firstStackLayout.Children.Add(fakeContactInfo);

            StackLayout secondStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.End,
                HeightRequest = 60
            };
            secondStackLayout.Children.Add(FirstLabel);
            secondStackLayout.Children.Add(EmplThirdLabel);

            // Two fixed 30-unit rows, one per label row, and the star column takes all width left
            // after the 40-unit column kept for the delete button.
            Grid g = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition
                    {
                        Height = new GridLength(30, GridUnitType.Absolute)
                    },
                    new RowDefinition
                    {
                        Height = new GridLength(30, GridUnitType.Absolute)
                    }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition
                    {
                        Width = new GridLength(1, GridUnitType.Star)
                    },
                    new ColumnDefinition
                    {
                        Width = new GridLength(40, GridUnitType.Absolute)
                    }
                }
            };
            g.Children.Add(firstStackLayout, 0, 0);
            g.Children.Add(secondStackLayout, 0, 1);
            // Left 1, right 2, top 0, bottom 2 puts the button in column 1 spanning both rows, so
            // it is centred beside both lines of text.
            g.Children.Add(deleteButton, 1, 2, 0, 2);

            // Attached to the frame, so a tap anywhere on the card outside the button runs
            // TapOnPersonCommand with the same PersonListId.
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("TapOnPersonCommand"));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("PersonListId"));

            var mainFrame = new Frame { Content = g, CornerRadius = 8, HeightRequest = 102, Padding = 10, HasShadow = true };

            mainFrame.GestureRecognizers.Add(tap);

            // OneWay means the item drives the color and nothing is written back. A true
            // IsSelected gives the fixed hex border color, and false gives light gray.
            mainFrame.SetBinding(Frame.BorderColorProperty
                , new Xamarin.Forms.Binding("IsSelected"
                    , mode: BindingMode.OneWay
                    , converter: new Converters.BoolToColorConverter()
                    {
                        TrueColor = Xamarin.Forms.Color.FromHex("#43bdac"),
                        FalseColor = Xamarin.Forms.Color.LightGray
                    }, converterParameter: new Xamarin.Forms.Binding("IsSelected")));
            // The background switches between two resource colors on the same flag, so selection
            // shows in both border and fill.
            mainFrame.SetBinding(Frame.BackgroundColorProperty
                , new Xamarin.Forms.Binding("IsSelected"
                    , mode: BindingMode.OneWay
                    , converter: new Converters.BoolToColorConverter()
                    {
                        TrueColor = App.LookupColor("backgroundPopupColor"),
                        FalseColor = App.LookupColor("backgroundMenuColor")
                    }, converterParameter: new Xamarin.Forms.Binding("IsSelected")));

            // The outer 10-unit padding spaces cards apart, while the frame's own padding keeps
            // the grid off its rounded edge.
            View = new ContentView
            {
                Padding=10,
                Content = mainFrame
            };
        }

        /// <summary>
        /// Maps the exact raw value "ThirdParty" to "Third party" and leaves any other text,
        /// including null, unchanged. Setting Text here raises this event again, but the new text
        /// no longer matches, so it stops after one rewrite.
        /// </summary>
        private void EmplThirdLabel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Text")
            {
                // "as" yields null instead of throwing when the sender is not a Label, and the
                // null check then skips it.
                Label label = sender as Label;
                if (null != label)
                {
                    if (label.Text == "ThirdParty")
                    {
                        label.Text = "Third party";
                    }
                }
            }
        }
    }
}
