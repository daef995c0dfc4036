/*
 * Builds, in code, the list cell for an audit question answered with a whole number: a
 * three-column grid holding the question text, a numeric entry and an optional unit label. The
 * grid's binding context is switched to the row's Question, so the child bindings resolve against
 * that question object. Entry text passes through the IntegerConverter resource to IntResponse,
 * and each edit also reaches the page's Entry_OnTextChanged handler.
 */
namespace SafetyProduct.Pages;

using Behaviors;
using CustomControls;
using Effects;
using Helpers.UI.Effects;
using Legacy.Data.Audit;
using Legacy.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

public partial class AuditPage : ContentPage
{
    private ViewCell CreateIntegerQuestionCell()
    {
        var cell = new ViewCell();

        var grid = new Grid
        {
            Padding = (Thickness)GetStaticResource("StandardCellPadding")
        };
        grid.SetDynamicResource(VisualElement.BackgroundColorProperty, "AuditListViewBackgroundColor");
        // Children inherit this context, so paths such as Text and IntResponse are looked up on
        // the question, not on the row item.
        grid.SetBinding(BindableObject.BindingContextProperty, "Question");
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
        // Only the first column stretches: with a 400-unit-wide grid interior and the default
        // 6-unit column spacing, the question label gets 400 − 115 − 38 − 12 = 235 units.
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(115) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(38) });

        var questionLabel = new Label();
        Grid.SetColumn(questionLabel, 0);
        questionLabel.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");
        questionLabel.FontSize = 14;
        questionLabel.SetBinding(Label.TextProperty, "Text");
        questionLabel.HorizontalOptions = LayoutOptions.StartAndExpand;
        questionLabel.VerticalOptions = LayoutOptions.Center;
        grid.Children.Add(questionLabel);

        var responseEntry = new Entry();
        Grid.SetColumn(responseEntry, 1);
        responseEntry.Keyboard = Keyboard.Numeric;
        // Entry.Text binds two-way by default, so typed text goes back through IntegerConverter
        // into IntResponse as well as being displayed from it.
        responseEntry.SetBinding(Entry.TextProperty, new Binding("IntResponse", converter: (IValueConverter)GetStaticResource("IntegerConverter")));
        responseEntry.VerticalOptions = LayoutOptions.Center;
        responseEntry.FontSize = 14;
        responseEntry.HeightRequest = 45;
        responseEntry.HorizontalTextAlignment = TextAlignment.Center;
        responseEntry.SetBinding(Entry.PlaceholderProperty, "PlaceholderForText");
        responseEntry.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightEntryColor");
        responseEntry.SetDynamicResource(Entry.TextColorProperty, "BlueTextColor");
        responseEntry.TextChanged += Entry_OnTextChanged;
        responseEntry.HorizontalOptions = LayoutOptions.FillAndExpand;
        responseEntry.Effects.Add(new ToolbarEntryEffect());
        responseEntry.Behaviors.Add(new IntegerValidatorBehavior());
        grid.Children.Add(responseEntry);

        var unitLabel = new Label();
        Grid.SetColumn(unitLabel, 2);
        unitLabel.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");
        unitLabel.VerticalOptions = LayoutOptions.Center;
        unitLabel.LineBreakMode = LineBreakMode.WordWrap;
        unitLabel.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
        unitLabel.HorizontalOptions = LayoutOptions.Start;
        unitLabel.HorizontalTextAlignment = TextAlignment.Start;
        // The 38-unit third column stays reserved even when the label is hidden, because its width
        // is fixed.
        unitLabel.SetBinding(VisualElement.IsVisibleProperty, "HasUnitType");
        unitLabel.SetBinding(Label.TextProperty, "QuestionUnitTypeText");
        grid.Children.Add(unitLabel);

        cell.View = grid;
        return cell;
    }
}
