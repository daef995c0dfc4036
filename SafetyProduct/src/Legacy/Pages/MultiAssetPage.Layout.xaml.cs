/*
 * Builds the page layout in code: caption labels, two dropdowns, a shipment entry, a date field,
 * an asset list and a save button, bound by property name to the binding context.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SafetyProduct.Localization;
using SafetyProduct.Legacy.CustomControls;
using SafetyProduct.Resources;

namespace SafetyProduct.Legacy.Pages
{
	public partial class MultiAssetPage : Xamarin.Forms.ContentPage
	{
		private StackLayout MultiAssetSelectionParentView;

		private sealed class AssetItemTemplateLoader
		{
			internal object[] parentValues;
			internal MultiAssetPage root;

			/// <summary>
			/// Each time the list needs item content, it is built by the page's
			/// CreateAssetItemTemplate.
			/// </summary>
			internal object LoadDataTemplate() => root.CreateAssetItemTemplate().CreateContent();
		}

		/// <summary>
		/// The date field stacks an invisible DatePicker under an input-transparent entry, so taps
		/// open the picker while the entry shows the formatted date.
		/// </summary>
		private void InitializeComponent()
		{
			var parentView = new StackLayout();

			var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
			Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("MultiAssetSelectionParentView", parentView);
			if (parentView.StyleId == null)
				parentView.StyleId = "MultiAssetSelectionParentView";
			MultiAssetSelectionParentView = parentView;

			SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
			BackgroundColor = (Color)Application.Current.Resources["AuditListViewBackgroundColor"];

			parentView.Spacing = 0;
			parentView.Padding = new Thickness(10, 0);
			parentView.BackgroundColor = (Color)Application.Current.Resources["AuditListViewBackgroundColor"];

			parentView.Children.Add(CreateCaptionLabel("Project", new Thickness(0, 7, 0, 0)));

			var projectDropdown = new SafetyProduct.CustomControls.DropdownControl
			{
				Margin = new Thickness(0, 7, 0, 0)
			};
			projectDropdown.SetBinding(SafetyProduct.CustomControls.DropdownControl.TextProperty, "SelectedProjectTemplate.Name");
			projectDropdown.SetBinding(SafetyProduct.CustomControls.DropdownControl.TapCommandProperty, "ProjectsDropdownCommand");
			parentView.Children.Add(projectDropdown);

			parentView.Children.Add(CreateCaptionLabel("DefaultProductTemplate", new Thickness(0, 15, 0, 0)));

			var assetTemplateDropdown = new SafetyProduct.CustomControls.DropdownControl
			{
				Margin = new Thickness(0, 7, 0, 0),
				BackgroundColor = Color.Transparent
			};
			assetTemplateDropdown.SetBinding(SafetyProduct.CustomControls.DropdownControl.TextProperty, "SelectedAssetTemplate.Label");
			assetTemplateDropdown.SetBinding(SafetyProduct.CustomControls.DropdownControl.TapCommandProperty, "DefaultAssetTemplateCommand");
			parentView.Children.Add(assetTemplateDropdown);

			parentView.Children.Add(CreateCaptionLabel("BolShipment", new Thickness(0, 15, 0, 0)));

			var shipmentEntry = new CustomBorderEntry
			{
				FontSize = 13,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HasBorder = true,
				PlaceholderColor = Color.Gray,
				HeightRequest = 40,
				Margin = new Thickness(0, 7, 0, 0)
			};
			shipmentEntry.SetBinding(Entry.TextProperty, "BolShipment");
			shipmentEntry.SetDynamicResource(Entry.TextColorProperty, "BlueTextColor");
			shipmentEntry.SetBinding(Entry.PlaceholderProperty, Translate("BolShipment"));
			parentView.Children.Add(shipmentEntry);

			parentView.Children.Add(CreateCaptionLabel("TransactionDate", new Thickness(0, 15, 0, 0)));

			var dateGrid = new Grid
			{
				HeightRequest = 40,
				MinimumHeightRequest = 40,
				Margin = new Thickness(0, 7, 0, 0)
			};

			var datePicker = new DatePicker
			{
				Opacity = 0,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			datePicker.SetBinding(DatePicker.DateProperty, "TransactionDate");
			datePicker.SetBinding(DatePicker.MaximumDateProperty, "MaxDate");
			dateGrid.Children.Add(datePicker);

			var dateEntry = new CustomBorderEntry
			{
				FontSize = 13,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HasBorder = true,
				PlaceholderColor = Color.Gray,
				InputTransparent = true
			};
			dateEntry.SetBinding(Entry.TextProperty, "TransactionDateString");
			dateEntry.SetDynamicResource(Entry.TextColorProperty, "BlueTextColor");
			dateEntry.SetBinding(Entry.PlaceholderProperty, Translate("TransactionDate"));
			dateGrid.Children.Add(dateEntry);

			parentView.Children.Add(dateGrid);

			var assetsView = new CollectionViewScrollToTopControl
			{
				Margin = new Thickness(0, 15, 0, 0),
				BackgroundColor = Color.Transparent,
				VerticalOptions = LayoutOptions.Start,
				VerticalScrollBarVisibility = ScrollBarVisibility.Never,
				ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical) { VerticalItemSpacing = 7 }
			};
			assetsView.SetBinding(ItemsView.ItemsSourceProperty, "AssetsList");
			assetsView.SetBinding(CollectionViewScrollToTopControl.TriggerScrollProperty, new Binding("TriggerScroll", BindingMode.TwoWay));
			assetsView.SetBinding(CollectionViewScrollToTopControl.CountProperty, "AssetsList.Count");

			var itemTemplate = new DataTemplate();
			var itemTemplateLoader = new AssetItemTemplateLoader
			{
				parentValues = new object[] { itemTemplate, assetsView, parentView, this },
				root = this
			};
			((Xamarin.Forms.Internals.IDataTemplate)itemTemplate).LoadTemplate = itemTemplateLoader.LoadDataTemplate;
			assetsView.ItemTemplate = itemTemplate;
			parentView.Children.Add(assetsView);

			var saveButton = new SafetyProduct.CustomControls.StandardButton
			{
				WidthRequest = 150,
				Margin = new Thickness(0, 5),
				HorizontalOptions = LayoutOptions.Center
			};
			saveButton.SetBinding(Button.TextProperty, Translate("Save"));
			saveButton.SetBinding(Button.CommandProperty, "SaveCommand");
			parentView.Children.Add(saveButton);

			Content = parentView;
		}

		private static Label CreateCaptionLabel(string textKey, Thickness margin)
		{
			var label = new Label
			{
				FontFamily = Fonts.SummaryQuestionFont,
				FontSize = 13,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				Margin = margin
			};
			label.SetBinding(Label.TextProperty, Translate(textKey));
			label.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
			label.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");
			return label;
		}

		private static BindingBase Translate(string key)
		{
			// No service provider is passed; the resulting binding supplies the translated text
			// for the key.
			return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
		}
	}
}
