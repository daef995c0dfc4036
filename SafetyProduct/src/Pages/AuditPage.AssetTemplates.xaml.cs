/*
 * Builds two list-item templates for the audit page in code. One yields a ViewCell wrapping an
 * empty padded StackLayout, registered by name in a name scope attached to the cell, so a name
 * lookup on that cell can find it. The other yields a Label whose formatted text joins a bound
 * attribute name and a bound attribute value with a space.
 */
using System;
using Prism.Navigation;
using SafetyProduct.Constants;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        private static DataTemplate CreateMultiAssetSelectionTemplate()
        {
            return new DataTemplate(() =>
            {
                var parentView = new StackLayout
                {
                    StyleId = "MultiAssetSelectionParentView",
                    Spacing = 0d,
                    Padding = new Thickness(10d, 0d)
                };

                var cell = new ViewCell();
                var scope = new NameScope();
                // Each template run attaches a fresh scope to its own cell, so repeated cells
                // never register the same name twice in one scope.
                NameScope.SetNameScope(cell, scope);
                ((INameScope)scope).RegisterName("MultiAssetSelectionParentView", parentView);

                cell.View = parentView;
                return cell;
            });
        }

        private static DataTemplate CreateAssetAttributeTemplate()
        {
            return new DataTemplate(() =>
            {
                var nameSpan = new Span();
                nameSpan.SetBinding(Span.TextProperty, new Binding("AttributeName", stringFormat: "{0}"));
                nameSpan.SetDynamicResource(Span.StyleProperty, "RegularLabelStyle");
                nameSpan.FontSize = 14d;

                var separatorSpan = new Span { Text = " " };

                var valueSpan = new Span();
                valueSpan.SetDynamicResource(Span.StyleProperty, "BoldLabelStyle");
                valueSpan.FontAttributes = FontAttributes.Bold;
                // The value renders as ": value" after the space: name "Color" and value "Red"
                // give "Color : Red". A null or failed binding leaves nothing after the name.
                valueSpan.SetBinding(Span.TextProperty, new Binding("AttributeValue", BindingMode.OneWay, stringFormat: ": {0}")
                {
                    FallbackValue = "",
                    TargetNullValue = ""
                });

                var formattedText = new FormattedString();
                formattedText.Spans.Add(nameSpan);
                formattedText.Spans.Add(separatorSpan);
                formattedText.Spans.Add(valueSpan);

                return new Label { FormattedText = formattedText };
            });
        }
    }
}
