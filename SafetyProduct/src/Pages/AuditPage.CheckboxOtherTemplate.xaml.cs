/*
 * Builds the list-cell template for a checkbox question that has an extra free-text answer. Each
 * cell's grid binds to the item's Question, so the checkbox binds to BoolResponse, the label to
 * Text and the editor to StringResponse on that question object. The editor's visibility,
 * enablement and checked state follow the checkbox through direct source bindings, and the second
 * row is shown only when IsOther is true.
 */
using SafetyProduct.CustomControls;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Localization;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage {
		DataTemplate CreateCheckboxOtherTemplate()
		{
			// The factory runs for each cell the list creates, so every cell gets its own controls
			// and bindings.
			return new DataTemplate(() =>
			{
				var cell = new ViewCell();

				var questionGrid = new Grid
				{
					RowDefinitions =
					{
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto }
					}
				};

				object padding;
				// Page resources are tried first, then application resources; that second lookup
				// throws if the key is missing there too.
				if (!Resources.TryGetValue("StandardCellPadding", out padding))
					padding = Application.Current.Resources["StandardCellPadding"];
				questionGrid.Padding = (Thickness)padding;
				// Every path-only binding below resolves against Question, not against the list
				// item itself.
				questionGrid.SetBinding(BindableObject.BindingContextProperty, "Question");

				var headerLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				Grid.SetRow(headerLayout, 0);
				// A dynamic resource lets a runtime theme change recolour the header.
				headerLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "AuditListViewBackgroundColor");

				var checkBox = new CheckboxView
				{
					StyleId = "checkBox",
					BackgroundColor = Color.Transparent,
					WidthRequest = 35d,
					HeightRequest = 35d,
					HorizontalOptions = LayoutOptions.Start,
					VerticalOptions = LayoutOptions.FillAndExpand
				};
				checkBox.SetBinding(CheckboxView.IsCheckedProperty, "BoolResponse");
				headerLayout.Children.Add(checkBox);

				var questionLabel = new Label
				{
					HorizontalOptions = LayoutOptions.StartAndExpand,
					FontSize = 14d,
					Margin = new Thickness(0d, 0d, 5d, 0d),
					VerticalOptions = LayoutOptions.Center
				};
				questionLabel.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");
				questionLabel.SetBinding(Label.TextProperty, "Text");
				headerLayout.Children.Add(questionLabel);

				questionGrid.Children.Add(headerLayout);

				var otherGrid = new Grid
				{
					HeightRequest = 40d,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				// Row 1 holds the free-text editor and collapses when the question's IsOther is
				// false.
				Grid.SetRow(otherGrid, 1);
				otherGrid.SetBinding(VisualElement.IsVisibleProperty, "IsOther");

				var additionalInfoEditor = new AdditionalInfoEditor();
				// The translate extension yields a BindingBase rather than a string, so the
				// placeholder is applied with SetBinding.
				var placeHolder = ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "PleaseSpecify" }).ProvideValue(null);
				additionalInfoEditor.SetBinding(AdditionalInfoEditor.PlaceHolderProperty, placeHolder);
				additionalInfoEditor.SetBinding(AdditionalInfoEditor.TextProperty, "StringResponse");
				// These bindings name the checkbox as their source, so the editor tracks the
				// control's current IsChecked rather than the bound context.
				additionalInfoEditor.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsChecked", source: checkBox));
				additionalInfoEditor.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsChecked", source: checkBox));
				additionalInfoEditor.SetBinding(AdditionalInfoEditor.IsCheckedProperty, new Binding("IsChecked", source: checkBox));
				otherGrid.Children.Add(additionalInfoEditor);

				questionGrid.Children.Add(otherGrid);

				cell.View = questionGrid;
				return cell;
			});
		}
	}
}
