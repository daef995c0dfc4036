/*
 * Builds, in code, the item view for the task log list on ActionTaskPage: a bordered frame holding
 * a grid of labels bound to one log entry, a list of its images and a delete button.
 * TaskLogItemTemplate.LoadDataTemplate constructs the whole tree on each call and wires the images
 * list to a FileItemTemplate, giving it the page root and an extended parentValues array.
 * Converters are looked up in the page's resources first, then in the application's. The
 * IsNotUpdateItem flag decides which labels share rows 2 and 3 and whether the assigned-to rows
 * and images show.
 */
using System;

using SafetyProduct.Localization;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.Tasks
{
    public partial class ActionTaskPage
    {
        /// <summary>
        /// Loader for one image row; TaskLogItemTemplate sets its fields before handing
        /// LoadDataTemplate to the images template.
        /// </summary>
        private sealed class FileItemTemplate
        {
            /// <summary>
            /// Chain of enclosing objects, innermost first: the image DataTemplate, images layout,
            /// grid and frame, then the outer template's own values.
            /// </summary>
            internal object[] parentValues;
            internal ActionTaskPage root;

            /// <summary>
            /// Each call builds a fresh photo template from CreatePhotoItemTemplate and creates its
            /// content, so every image gets its own view.
            /// </summary>
            internal object LoadDataTemplate() => CreatePhotoItemTemplate().CreateContent();
        }

        private sealed partial class TaskLogItemTemplate
        {
            /// <summary>
            /// Must be set before LoadDataTemplate runs, because its length sizes the array passed
            /// down to the image rows.
            /// </summary>
            internal object[] parentValues;
            internal ActionTaskPage root;

            /// <summary>
            /// Builds the view for one log entry on each call; everything is bound by property
            /// name, so the result works for any item the list binds to it.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var frame = new Frame { BorderColor = Color.LightGray, HasShadow = false };
                // Rows 0 to 7 hold text and auto-size, so a row whose labels are hidden collapses;
                // column 1 is a fixed 50 units for the delete button.
                var grid = new Grid
                {
                    RowSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(50) }
                    }
                };

                // The title spans both columns so it centres across the full card width.
                var titleLabel = CreateLabel(0, true);
                Grid.SetColumn(titleLabel, 0);
                Grid.SetColumnSpan(titleLabel, 2);
                titleLabel.HorizontalOptions = LayoutOptions.Center;
                titleLabel.SetBinding(Label.TextProperty, "Title");
                grid.Children.Add(titleLabel);

                var updatedLabel = new Label
                {
                    FontSize = 16,
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = Color.Gray
                };
                Grid.SetRow(updatedLabel, 1);
                // The converter is resolved once per built view through FindResource.
                updatedLabel.SetBinding(Label.TextProperty, new Binding("UpdatedDateTime", converter: (IValueConverter)FindResource("DateTimeDetailsConverter")));
                grid.Children.Add(updatedLabel);

                // Rows 2 and 3 are shared: action title and updated-by show when IsNotUpdateItem
                // is false, the assigned-by caption and name below show when it is true, so only
                // one pair is visible.
                var actionTitleLabel = CreateLabel(2, true);
                actionTitleLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotUpdateItem", converter: (IValueConverter)FindResource("boolInverseConverter")));
                actionTitleLabel.SetBinding(Label.TextProperty, "ActionTitle");
                grid.Children.Add(actionTitleLabel);

                var updatedByLabel = CreateLabel(3, false);
                updatedByLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotUpdateItem", converter: (IValueConverter)FindResource("boolInverseConverter")));
                updatedByLabel.SetBinding(Label.TextProperty, "UpdatedBy.Name");
                grid.Children.Add(updatedByLabel);

                var assignedByCaption = CreateLabel(2, true);
                assignedByCaption.SetBinding(VisualElement.IsVisibleProperty, "IsNotUpdateItem");
                assignedByCaption.SetBinding(Label.TextProperty, Translate("AssignedBy"));
                grid.Children.Add(assignedByCaption);

                var assignedByLabel = CreateLabel(3, false);
                assignedByLabel.SetBinding(VisualElement.IsVisibleProperty, "IsNotUpdateItem");
                assignedByLabel.SetBinding(Label.TextProperty, "AssignedBy.Name");
                grid.Children.Add(assignedByLabel);

                // The assigned-to rows appear only when IsNotUpdateItem is true; otherwise rows 4
                // and 5 stay empty.
                var assignedToCaption = CreateLabel(4, true);
                assignedToCaption.SetBinding(VisualElement.IsVisibleProperty, "IsNotUpdateItem");
                assignedToCaption.SetBinding(Label.TextProperty, Translate("AssignedTo"));
                grid.Children.Add(assignedToCaption);

                var assignedToLabel = CreateLabel(5, false);
                assignedToLabel.SetBinding(VisualElement.IsVisibleProperty, "IsNotUpdateItem");
                assignedToLabel.SetBinding(Label.TextProperty, "AssignedTo.Name");
                grid.Children.Add(assignedToLabel);

                var messageCaption = CreateLabel(6, true);
                // Only the caption is hidden for empty Text; the message label below is always
                // visible and then shows nothing.
                messageCaption.SetBinding(VisualElement.IsVisibleProperty, new Binding("Text", converter: (IValueConverter)FindResource("IsNotNullOrEmptyConverter")));
                messageCaption.SetBinding(Label.TextProperty, Translate("Message"));
                grid.Children.Add(messageCaption);

                var messageLabel = CreateLabel(7, false);
                messageLabel.SetBinding(Label.TextProperty, "Text");
                grid.Children.Add(messageLabel);

                // Images sit in row 8 below all text and show only when IsNotUpdateItem is false.
                var imagesLayout = new StackLayout { Margin = new Thickness(0, 10, 0, 0) };
                imagesLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotUpdateItem", converter: (IValueConverter)FindResource("boolInverseConverter")));
                Grid.SetRow(imagesLayout, 8);
                Grid.SetColumn(imagesLayout, 0);
                Grid.SetColumnSpan(imagesLayout, 2);
                imagesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Images");

                var imageTemplate = new DataTemplate();
                var fileItemTemplate = new FileItemTemplate();
                // Four slots are reserved in front of the copied values; with two outer values the
                // new array has six entries, the new objects in 0 to 3 and the copied ones in 4
                // and 5.
                var itemParentValues = new object[parentValues.Length + 4];
                Array.Copy(parentValues, 0, itemParentValues, 4, parentValues.Length);
                itemParentValues[0] = imageTemplate;
                itemParentValues[1] = imagesLayout;
                itemParentValues[2] = grid;
                itemParentValues[3] = frame;
                fileItemTemplate.parentValues = itemParentValues;
                fileItemTemplate.root = root;
                ((IDataTemplate)imageTemplate).LoadTemplate = fileItemTemplate.LoadDataTemplate;
                // BindableLayout then calls FileItemTemplate.LoadDataTemplate once for each entry
                // in Images.
                BindableLayout.SetItemTemplate(imagesLayout, imageTemplate);
                grid.Children.Add(imagesLayout);

                var deleteButton = new ImageButton
                {
                    BackgroundColor = Color.Transparent,
                    Source = "red_del",
                    HorizontalOptions = LayoutOptions.Fill,
                    Padding = new Thickness(12),
                    VerticalOptions = LayoutOptions.Center,
                    HeightRequest = 40
                };
                deleteButton.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleDeleteButton");
                Grid.SetRow(deleteButton, 0);
                // Spanning rows 0 to 7 in column 1 keeps the button vertically centred beside all
                // text rows.
                Grid.SetRowSpan(deleteButton, 8);
                Grid.SetColumn(deleteButton, 1);
                // The command is taken from the nearest ancestor whose BindingContext is an
                // ActionTaskPageViewModel, and the "." parameter passes the log entry itself.
                deleteButton.SetBinding(ImageButton.CommandProperty, new Binding("DeleteLogCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ActionTaskPageViewModel))));
                deleteButton.SetBinding(ImageButton.CommandParameterProperty, ".");
                grid.Children.Add(deleteButton);

                frame.Content = grid;
                return frame;
            }

            /// <summary>
            /// Shared label factory: size 16, start-aligned, bold font when requested, placed in
            /// the given row of column 0.
            /// </summary>
            private static Label CreateLabel(int row, bool bold)
            {
                var label = new Label { FontSize = 16, HorizontalOptions = LayoutOptions.Start };
                if (bold)
                    label.FontFamily = Fonts.BoldFontName;
                // A dynamic resource, so the colour follows later changes to the BlueTextColor
                // resource.
                label.SetDynamicResource(Label.TextColorProperty, "BlueTextColor");
                Grid.SetRow(label, row);
                return label;
            }

            /// <summary>
            /// Wraps a TranslateExtension to get a binding for a localized caption; ProvideValue is
            /// called with no service provider.
            /// </summary>
            private static BindingBase Translate(string text)
            {
                return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = text }).ProvideValue(null);
            }

            /// <summary>
            /// Page resources win over application resources when both define the key.
            /// </summary>
            private object FindResource(string key)
            {
                if (root.Resources != null && root.Resources.TryGetValue(key, out var value))
                    return value;
                return Application.Current.Resources[key];
            }
        }
    }
}
