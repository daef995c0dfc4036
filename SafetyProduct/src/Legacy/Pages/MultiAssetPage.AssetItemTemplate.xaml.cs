using SafetyProduct.Audits.Extensions;
#if FOREIGN_PROGRAM
using SafetyProduct.Audits.Resources;
using SafetyProduct.Common.Constants;
using SafetyProduct.Extensions;
using SafetyProduct.Legacy.Resources;
#endif
using SafetyProduct.CustomControls;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.CustomControls;
using SafetyProduct.Legacy.Extensions;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Localization;
using SafetyProduct.Resources;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Legacy.Pages
{
	public partial class MultiAssetPage : ContentPage
	{
		private DataTemplate CreateAssetItemTemplate()
		{
			return new DataTemplate(() =>
			{
				Grid templateGrid = new Grid
				{
					Padding = new Thickness(0),
					ColumnDefinitions = {
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = GridLength.Star },
						new ColumnDefinition { Width = 25 },
					},
					RowDefinitions = {
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto },
					},
					RowSpacing = 0,
					ColumnSpacing = 0
				};

				#region TrackingId
				var trackingId = new BorderEntryFocus
				{
					FontSize = 13,
					PlaceholderColor = Color.Gray,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HasBorder = true,
					HeightRequest = 35,
					Margin = new Thickness(0, 0, 10, 0),
				};

				trackingId.SetBinding(Entry.TextProperty, new Binding("TrackingId"));
				trackingId.SetDynamicResource(Entry.TextColorProperty, "BlueTextColor");
				trackingId.SetBinding(Entry.PlaceholderProperty, Translate("TrackingId"));
				trackingId.SetBinding(BorderEntryFocus.TryFocusProperty, new Binding("IsFocused"));
				trackingId.SetBinding(BorderEntryFocus.UnfocusCommandProperty, new Binding { Source = this, Path = "BindingContext.UnfocusCommand" });
				trackingId.SetBinding(BorderEntryFocus.UnfocusCommandParameterProperty, new Binding { Path = "." });
				trackingId.MaxLength = 512;
				templateGrid.Children.Add(trackingId, 0, 0);
				#endregion

				#region Template
				var template = new CustomBorderEntry
				{
					FontSize = 13,
					PlaceholderColor = Color.Gray,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					HasBorder = true,
					HeightRequest = 35,
					IsEnabled = false,
				};

				template.SetBinding(Entry.TextProperty, new Binding("AssetTemplateText"));
				template.SetDynamicResource(Entry.TextColorProperty, "BlueTextColor");
				template.SetBinding(Entry.PlaceholderProperty, Translate("AssetTemplate"));
				templateGrid.Children.Add(template, 1, 0);

				var templatePage = new Button
				{
					BorderColor = Color.Transparent,
					BackgroundColor = Color.Transparent,
					HeightRequest = 35,
				};
				templatePage.SetBinding(Button.CommandProperty, new Binding { Source = this, Path = "BindingContext.AssetItemClickCommand" });
				templatePage.SetBinding(Button.CommandParameterProperty, new Binding { Path = "." });
				templateGrid.Children.Add(templatePage, 1, 0);
				#endregion
				TapGestureRecognizer tapRemovedGestureRecognizer = new TapGestureRecognizer();
				tapRemovedGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Source = this, Path = "BindingContext.RemoveTrackingCommand" });
				tapRemovedGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Path = "." });
				var templateRemoveImage = new Image
				{
					Source = "red_del",
					WidthRequest = 15,
					HeightRequest = 15,
					VerticalOptions = LayoutOptions.Start,
					HorizontalOptions = LayoutOptions.EndAndExpand,
				};
				templateRemoveImage.GestureRecognizers.Add(tapRemovedGestureRecognizer);
				templateGrid.Children.Add(templateRemoveImage, 2, 0);

				var damagedStackLayout = new StackLayout()
				{
					Orientation = StackOrientation.Horizontal,
					Spacing = 5,
					Margin = new Thickness(0, 7, 0, 0),
					VerticalOptions = LayoutOptions.FillAndExpand,
					HorizontalOptions = LayoutOptions.Center,
				};
				var damagedLabel = new Label
				{
					FontSize = 14,
					VerticalOptions = LayoutOptions.Center,
					VerticalTextAlignment = TextAlignment.Center,
				};
				damagedLabel.SetBinding(Label.TextProperty, Translate("Damaged"));
				damagedLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
				damagedLabel.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");
				damagedStackLayout.Children.Add(damagedLabel);

				TapGestureRecognizer damagedImageTapGestureRecognizer = new TapGestureRecognizer();
				damagedImageTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Source = this, Path = "BindingContext.DamagedCommand" });
				damagedImageTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Path = "." });
				var assetDamageStackLayout = new ContentView();
				assetDamageStackLayout.GestureRecognizers.Add(damagedImageTapGestureRecognizer);
				assetDamageStackLayout.Content = new AuditCheckBox { VerticalOptions = LayoutOptions.Center, HeightRequest = 20, InputTransparent = true };
				assetDamageStackLayout.Content.SetBinding(AuditCheckBox.IsCheckedProperty, new Binding("IsSelectedDamaged"));
				damagedStackLayout.Children.Add(assetDamageStackLayout);

				var nonConformingLabel = new Label
				{
					FontSize = 14,
					VerticalOptions = LayoutOptions.CenterAndExpand,
				};
				nonConformingLabel.SetBinding(Label.TextProperty, Translate("NonConforming"));
				nonConformingLabel.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
				nonConformingLabel.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");
				damagedStackLayout.Children.Add(nonConformingLabel);

				TapGestureRecognizer nonConformingImageTapGestureRecognizer = new TapGestureRecognizer();
				nonConformingImageTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding { Source = this, Path = "BindingContext.NonConfirmCommand" });
				nonConformingImageTapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding { Path = "." });
				var nonConformingImage = new ContentView();
				nonConformingImage.GestureRecognizers.Add(nonConformingImageTapGestureRecognizer);
				nonConformingImage.Content = new AuditCheckBox { HeightRequest = 20, InputTransparent = true };
				nonConformingImage.Content.SetBinding(AuditCheckBox.IsCheckedProperty, new Binding("IsSelectedNonConforming"));
				damagedStackLayout.Children.Add(nonConformingImage);
				templateGrid.Children.Add(damagedStackLayout, 0, 3, 1, 2);

				var frame = new Frame
				{
					BackgroundColor = Color.Transparent,
					Padding = new Thickness(7, 5, 7, -7),
					Margin = new Thickness(0, 15, 0, 0),
					Content = templateGrid,
					HasShadow = false,
					BorderColor = Color.Transparent,
					CornerRadius = 0
				};
				return frame;
			});
		}
	}
}
