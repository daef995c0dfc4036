using SafetyProduct.CustomControls;
using SafetyProduct.Models;
#if FOREIGN_PROGRAM
using SafetyProduct.Models.Data;
#endif
using SafetyProduct.Models.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages {
	public partial class AuditPage : ContentPage {
		static ViewCell CreateOneToFiveScoreCell ()
		{
			var topSeparator = new BoxView {
				HeightRequest = 1,
				VerticalOptions = LayoutOptions.Start,
				BackgroundColor = Color.LightGray,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow (topSeparator, 0);
			Grid.SetColumn (topSeparator, 0);
			Grid.SetColumnSpan (topSeparator, 3);

			var scoreLabel = new Label {
				MaxLines = 2,
				LineBreakMode = LineBreakMode.TailTruncation,
				HorizontalTextAlignment = TextAlignment.Start,
				VerticalOptions = LayoutOptions.Center,
				FontSize = 14.5
			};
			Grid.SetRow (scoreLabel, 0);
			Grid.SetColumn (scoreLabel, 0);
			scoreLabel.SetBinding (Label.TextProperty, "ScoreLabel");
			scoreLabel.SetDynamicResource (Label.TextColorProperty, "BlueTextColor");

			var scoreValueLabel = new Label {
				StyleId = "scoreValueLabel",
				HorizontalTextAlignment = TextAlignment.Center,
				FontSize = 20,
				FontAttributes = FontAttributes.Bold,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center
			};
			Grid.SetRow (scoreValueLabel, 0);
			Grid.SetColumn (scoreValueLabel, 1);
			scoreValueLabel.SetBinding (Label.TextProperty, new Binding ("ScoreValue") { TargetNullValue = "X" });
			scoreValueLabel.SetBinding (Label.TextColorProperty, "ScoreColor");

			var reviewButton = new MultyLineButton {
				WidthRequest = 70,
				HorizontalOptions = LayoutOptions.Center,
				BackgroundColor = Color.FromRgb (67, 189, 172),
				TextColor = Color.White,
				FontSize = 14,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetColumn (reviewButton, 2);
			Grid.SetRow (reviewButton, 0);
			reviewButton.SetBinding (Button.TextProperty, "ButtonText");
			reviewButton.SetBinding (Button.CommandProperty, "ScoreReviewCommand");

			var scoreCountLabel = new Label {
				HorizontalTextAlignment = TextAlignment.Start,
				FontSize = 14,
				FontAttributes = FontAttributes.Bold,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Start
			};
			Grid.SetRow (scoreCountLabel, 1);
			Grid.SetColumn (scoreCountLabel, 0);
			Grid.SetColumnSpan (scoreCountLabel, 3);
			scoreCountLabel.SetBinding (Label.TextProperty, "ScoreCountLabel");
			scoreCountLabel.SetBinding (VisualElement.IsVisibleProperty, "IsVisibleFooter");
			scoreCountLabel.SetDynamicResource (Label.TextColorProperty, "BlueTextColor");

			var bottomSeparator = new BoxView {
				HeightRequest = 1,
				VerticalOptions = LayoutOptions.End,
				BackgroundColor = Color.LightGray,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetColumn (bottomSeparator, 0);
			Grid.SetRow (bottomSeparator, 1);
			Grid.SetColumnSpan (bottomSeparator, 3);

			var scoreGrid = new Grid {
				RowDefinitions = {
					new RowDefinition { Height = new GridLength (50) },
					new RowDefinition { Height = GridLength.Auto }
				},
				ColumnDefinitions = {
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = new GridLength (40) },
					new ColumnDefinition { Width = new GridLength (90) }
				},
				BackgroundColor = Color.Transparent,
				ColumnSpacing = 3,
				VerticalOptions = LayoutOptions.Center
			};
			scoreGrid.SetBinding (BindableObject.BindingContextProperty, "OneToFiveScoreItem");
			scoreGrid.Children.Add (topSeparator);
			scoreGrid.Children.Add (scoreLabel);
			scoreGrid.Children.Add (scoreValueLabel);
			scoreGrid.Children.Add (reviewButton);
			scoreGrid.Children.Add (scoreCountLabel);
			scoreGrid.Children.Add (bottomSeparator);

			var rootGrid = new Grid {
				Margin = new Thickness (10, 0)
			};
			rootGrid.Children.Add (scoreGrid);

			return new ViewCell { View = rootGrid };
		}

#if FOREIGN_PROGRAM
		public class LocationItem {
			public int Id { get; set; }

			public string Name { get; set; }

			public Location Source { get; set; }
		}

		public class AuditClassModel {
			public string Name { get; set; }

			public AuditClass Source { get; set; }
		}

		public class ProjectItem {
			public int Id { get; set; }

			public string Name { get; set; }

			public Project Source { get; set; }
		}
#endif
	}
}
