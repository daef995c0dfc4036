/*
 * Builds a DataTemplate that shows each approver comment as a frame with no shadow. The frame
 * holds a bold localized heading above the item's Content text, and both labels take their styles
 * from dynamic resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SafetyProduct.Localization;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        private DataTemplate CreateApproverCommentTemplate()
        {
            // Created once outside the factory, so every item built from this template shares this
            // one extension instance.
            TranslateExtension contentText = new TranslateExtension() { Text = "ApproverComment" };

            // The factory runs once for each rendered item, so each item gets its own labels and
            // frame.
            var itemTemplate = new DataTemplate(() =>
            {
                var titleLabel = new Label();
                // The heading takes its text from the translation binding, not from the bound
                // item.
                titleLabel.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)contentText).ProvideValue(null));
                // A dynamic resource lets a later change to the style in the resources update
                // labels that already exist.
                titleLabel.SetDynamicResource(VisualElement.StyleProperty, "BoldLabelStyle");

                var contentLabel = new Label
                {
                    Text = "",
                    FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Default")
                };
                // This binding to the bound item's Content replaces the empty Text set above.
                contentLabel.SetBinding(Label.TextProperty, new Binding("Content"));
                contentLabel.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");

                var contentFrame = new Frame
                {
                    HasShadow = false,
                    Margin = 5,
                    Content = new StackLayout
                    {
                        Children =
                        {
                            titleLabel,
                            contentLabel
                        }
                    }
                };

                return contentFrame;
            });
            return itemTemplate;
        }
    }
}
