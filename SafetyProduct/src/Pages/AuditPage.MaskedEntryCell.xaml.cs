/*
 * Builds, in code, a list cell for one audit question: a label showing the question text above a
 * text entry for the answer, with an input mask and a string validator attached. The stack
 * layout's binding context is set to the item's Question, so every later binding path resolves
 * against that question object. Static resources are searched for in the stored parent elements
 * first, then in the application's resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        private sealed partial class dd
        {
            /// <summary>
            /// Elements searched in order for static resources before the application dictionary is
            /// used; null skips straight to the application.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                var viewCell = new ViewCell();

                var stackLayout = new StackLayout
                {
                    Spacing = 10
                };
                stackLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "AuditListViewBackgroundColor");
                // The cast requires the resource found under this key to be a Thickness.
                stackLayout.Padding = (Thickness)FindStaticResource("StandardCellPadding");
                // From here on, paths such as Text, StringResponse and the mask path resolve
                // against Question rather than the list item.
                stackLayout.SetBinding(BindableObject.BindingContextProperty, "Question");

                var label = new Label();
                label.SetDynamicResource(VisualElement.StyleProperty, "RegularLabelStyle");
                label.FontSize = 14;
                label.SetBinding(Label.TextProperty, "Text");
                label.HorizontalOptions = LayoutOptions.Start;
                label.VerticalOptions = LayoutOptions.Center;
                stackLayout.Children.Add(label);

                var entry = new Entry();
                entry.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightEntryColor");
                entry.SetDynamicResource(Entry.TextColorProperty, "BlueTextColor");
                entry.HorizontalOptions = LayoutOptions.FillAndExpand;

                var translateExtension = new global::SafetyProduct.Localization.TranslateExtension
                {
                    Text = "Done"
                };
                // The translate extension yields a binding rather than a string, so the
                // done-button text is attached with SetBinding.
                BindingBase doneButtonTextBinding = ((IMarkupExtension<BindingBase>)translateExtension).ProvideValue(null);
                entry.SetBinding(global::SafetyProduct.Effects.PickerDoneButtonEffect.DoneButtonTextProperty, doneButtonTextBinding);

                entry.VerticalOptions = LayoutOptions.FillAndExpand;
                entry.HeightRequest = 45;
                entry.SetBinding(Entry.TextProperty, "StringResponse");
                entry.SetBinding(Entry.PlaceholderProperty, "PlaceholderForText");

                var maskedBehavior = new Xamarin.CommunityToolkit.Behaviors.MaskedBehavior();
                // Because the path resolves against Question, each question can carry its own
                // mask.
                maskedBehavior.SetBinding(Xamarin.CommunityToolkit.Behaviors.MaskedBehavior.MaskProperty, "AnswerTypeModelForValidation.Mask");
                entry.Behaviors.Add(maskedBehavior);
                entry.Behaviors.Add(new global::SafetyProduct.Behaviors.StringValidatorBehavior());

                stackLayout.Children.Add(entry);
                viewCell.View = stackLayout;
                return viewCell;
            }

            private object FindStaticResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        // The first parent whose resources hold the key wins; parents that are not
                        // visual elements are passed over.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                        {
                            return value;
                        }
                    }
                }

                // Reached when no parent supplies the key.
                return Application.Current.Resources[key];
            }
        }
    }
}
