/*
 * Builds, in code, the list cell for a free-text audit question: a vertical layout whose binding
 * context is narrowed to the row's Question, holding a label for the question text and an editor
 * for the typed answer. Padding comes from the first StandardCellPadding resource found among
 * parentValues, then from application resources. The editor grows with its text and carries a
 * validator behavior.
 */
using System.Linq;
using SafetyProduct.Behaviors;
using SafetyProduct.Effects;
using SafetyProduct.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;



namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        private sealed partial class dc
        {
            /// <summary>
            /// Searched in array order for resources; only VisualElement entries are checked.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var cell = new ResizableViewCell();

                var layout = new StackLayout
                {
                    Spacing = 10d,
                    Margin = new Thickness(0d, 10d)
                };
                layout.SetDynamicResource(VisualElement.BackgroundColorProperty, "AuditListViewBackgroundColor");

                object padding = null;
                // The first parent holding the key wins, so earlier entries override later ones
                // and the application fallback.
                foreach (var parent in parentValues.OfType<VisualElement>())
                {
                    if (parent.Resources != null && parent.Resources.TryGetValue("StandardCellPadding", out padding))
                        break;
                }
                if (padding == null)
                    Application.Current?.Resources?.TryGetValue("StandardCellPadding", out padding);
                // Requires a Thickness to have been found somewhere; the unboxing cast fails on
                // null or any other type.
                layout.Padding = (Thickness)padding;

                // Bindings below resolve against the Question object, not the row item itself.
                layout.SetBinding(BindableObject.BindingContextProperty, new Binding("Question"));

                var questionLabel = new Label();
                questionLabel.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");
                questionLabel.FontSize = 14d;
                questionLabel.SetBinding(Label.TextProperty, new Binding("Text"));
                questionLabel.HorizontalOptions = LayoutOptions.Start;
                questionLabel.VerticalOptions = LayoutOptions.Center;
                layout.Children.Add(questionLabel);

                var responseEditor = new Editor();
                responseEditor.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightEntryColor");
                responseEditor.SetDynamicResource(Editor.TextColorProperty, "BlueTextColor");
                responseEditor.HorizontalOptions = LayoutOptions.FillAndExpand;
                var doneText = new TranslateExtension { Text = "Done" };
                // The extension supplies a binding rather than a fixed string, so the button text
                // follows the translation source.
                responseEditor.SetBinding(PickerDoneButtonEffect.DoneButtonTextProperty,
                    ((IMarkupExtension<BindingBase>)doneText).ProvideValue(null));
                responseEditor.VerticalOptions = LayoutOptions.FillAndExpand;
                responseEditor.SetBinding(Editor.TextProperty, new Binding("StringResponse"));
                responseEditor.SetBinding(Editor.PlaceholderProperty, new Binding("PlaceholderForText"));
                responseEditor.AutoSize = EditorAutoSizeOption.TextChanges;
                responseEditor.Behaviors.Add(new StringValidatorBehavior());
                layout.Children.Add(responseEditor);

                cell.View = layout;
                return cell;
            }
        }
}
}
