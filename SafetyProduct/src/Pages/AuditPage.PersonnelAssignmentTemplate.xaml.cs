/*
 * Builds in code the audit page's cell for personnel assignments. The outer template binds a cell
 * to PersonnelAssignmentVM, lists its PersonnelAssignmentCollection through a bindable layout and
 * adds an add-new button below the list. Each item in that collection gets its own row from
 * AssignmentRowTemplate.LoadDataTemplate, with an employee button, a task editor, two file buttons
 * under images and a delete button. The row loader holds the rows layout and the page in
 * parentValues, so FindResource can find converters in their resources before it tries the
 * application's resources. Bindings inside a row resolve against the collection item, and the
 * delete button's parameter is that item.
 */
using Xamarin.Forms;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : global::Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Returns a template rather than a view, so each use builds a fresh cell; the lambda
        /// captures the page as this, which later reaches FindResource through parentValues.
        /// </summary>
        private DataTemplate CreatePersonnelAssignmentTemplate()
        {
            return new DataTemplate(() =>
            {
                // The ItemsSource path is relative to the binding context set on content below,
                // which rows inherits, so it reads
                // PersonnelAssignmentVM.PersonnelAssignmentCollection; until content gets that
                // context the source stays empty, so the item template is set before any row is
                // built.
                var rows = new StackLayout { Margin = new Thickness(10, 0) };
                rows.SetBinding(BindableLayout.ItemsSourceProperty, "PersonnelAssignmentCollection");
                // One loader serves every row of this cell; parentValues lists rows before the
                // page, so FindResource checks the rows layout's resources first and the page's
                // second. The initializer sets parentValues before BindableLayout can call
                // LoadDataTemplate.
                var rowLoader = new AssignmentTemplates.AssignmentRowTemplate { parentValues = new object[] { rows, this } };
                // Wrapping the method group means LoadDataTemplate runs once per item, so no two
                // rows share controls.
                BindableLayout.SetItemTemplate(rows, new DataTemplate(rowLoader.LoadDataTemplate));
                var addNewButton = new Button { Margin = new Thickness(16, 20), CornerRadius = 8 };
                addNewButton.SetBinding(Button.CommandProperty, "AddNewTappedCommand");
                // The text is bound through whatever binding Translate returns for "AddNew", not
                // set as a fixed string.
                addNewButton.SetBinding(Button.TextProperty, Translate("AddNew"));
                var content = new StackLayout { Children = { rows, addNewButton } };
                // Setting the context on content rather than on the cell makes both the rows
                // source and the add-new command resolve against PersonnelAssignmentVM of the
                // object the cell is bound to.
                content.SetBinding(BindingContextProperty, "PersonnelAssignmentVM");
                return new ViewCell { View = content };
            });
        }

        private sealed partial class AssignmentTemplates
        {
            internal sealed partial class AssignmentRowTemplate
            {
                /// <summary>
                /// Candidate resource owners that FindResource searches in array order; if it is
                /// left null, only the application's resources are searched.
                /// </summary>
                internal object[] parentValues;

                /// <summary>
                /// Builds one item view, whose binding context is the collection item. An
                /// AbsoluteLayout stacks a grid covering the whole 100-unit row, with full-width
                /// hairlines at the top.
                /// </summary>
                internal object LoadDataTemplate()
                {
                    var absolutelayout = new global::Xamarin.Forms.AbsoluteLayout { HeightRequest = 100 };
                    global::Xamarin.Forms.BoxView boxview1 = default(global::Xamarin.Forms.BoxView);
                    boxview1 = new global::Xamarin.Forms.BoxView();
                    boxview1.HeightRequest = 1;
                    boxview1.BackgroundColor = global::Xamarin.Forms.Color.LightGray;
                    // PositionProportional puts (0,0) at the top-left and WidthProportional makes
                    // width 1 mean the full width, while height 1 stays absolute; in a 360-wide
                    // row this gives a 360 by 1 line along the top.
                    boxview1.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(0, 0, 1, 1));
                    boxview1.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.WidthProportional);
                    boxview1.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                    absolutelayout.Children.Add(boxview1);
                    var grid2 = default(global::Xamarin.Forms.Grid);
                    var rowdef1 = default(global::Xamarin.Forms.RowDefinition);
                    var rowdef2 = default(global::Xamarin.Forms.RowDefinition);
                    var coldef1 = default(global::Xamarin.Forms.ColumnDefinition);
                    var coldef2 = default(global::Xamarin.Forms.ColumnDefinition);
                    var coldef3 = default(global::Xamarin.Forms.ColumnDefinition);
                    var coldef4 = default(global::Xamarin.Forms.ColumnDefinition);
                    grid2 = new global::Xamarin.Forms.Grid { ColumnSpacing = 2, RowSpacing = 2 };
                    // With All flags, size (1,1) equals the parent, and proportional x =
                    // (parentWidth − childWidth) × 1 = 0, likewise for y, so the grid covers the
                    // row exactly.
                    grid2.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(1, 1, 1, 1));
                    grid2.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.All);
                    grid2.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                    // Rows of 40 and 60 add up to the row's requested 100 height; the 2-unit row
                    // spacing comes on top of that.
                    rowdef1 = new global::Xamarin.Forms.RowDefinition { Height = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("40") };
                    grid2.RowDefinitions.Add(rowdef1);
                    rowdef2 = new global::Xamarin.Forms.RowDefinition { Height = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("60") };
                    grid2.RowDefinitions.Add(rowdef2);
                    // The star column takes what the fixed columns leave: in a 400-wide row, 400 −
                    // (100 + 100 + 50) − 3 × 2 spacing = 144 for column 0.
                    coldef1 = new global::Xamarin.Forms.ColumnDefinition { Width = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("1*") };
                    grid2.ColumnDefinitions.Add(coldef1);
                    coldef2 = new global::Xamarin.Forms.ColumnDefinition { Width = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("100") };
                    grid2.ColumnDefinitions.Add(coldef2);
                    coldef3 = new global::Xamarin.Forms.ColumnDefinition { Width = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("100") };
                    grid2.ColumnDefinitions.Add(coldef3);
                    coldef4 = new global::Xamarin.Forms.ColumnDefinition { Width = (global::Xamarin.Forms.GridLength)new global::Xamarin.Forms.GridLengthTypeConverter().ConvertFromInvariantString("50") };
                    grid2.ColumnDefinitions.Add(coldef4);
                    // The editor sits in the lower cell of column 0. Editor text binds two-way by
                    // default, so typing writes back to the item's AssignedTask, capped at 512
                    // characters.
                    global::SafetyProduct.CustomControls.SYLARIAEditor sylaRiaEditor1 = default(global::SafetyProduct.CustomControls.SYLARIAEditor);
                    sylaRiaEditor1 = new global::SafetyProduct.CustomControls.SYLARIAEditor();
                    sylaRiaEditor1.SetValue(global::Xamarin.Forms.Grid.RowProperty, 1);
                    sylaRiaEditor1.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                    sylaRiaEditor1.SetDynamicResource(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, "summaryTileColor");
                    sylaRiaEditor1.HeightRequest = 50;
                    sylaRiaEditor1.SetDynamicResource(global::Xamarin.Forms.Editor.TextColorProperty, "BlueTextColor");
                    sylaRiaEditor1.Margin = new global::Xamarin.Forms.Thickness(18, 0);
                    sylaRiaEditor1.FontSize = (double)new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("14");
                    sylaRiaEditor1.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                    sylaRiaEditor1.MaxLength = 512;
                    sylaRiaEditor1.SetBinding(global::Xamarin.Forms.Editor.TextProperty, "AssignedTask");
                    sylaRiaEditor1.PlaceholderColor = global::Xamarin.Forms.Color.LightGray;
                    global::SafetyProduct.Localization.TranslateExtension translateextension1 = default(global::SafetyProduct.Localization.TranslateExtension);
                    translateextension1 = new global::SafetyProduct.Localization.TranslateExtension { Text = "AssignedTask" };
                    // The extension is used as a markup extension that yields a BindingBase, and
                    // ProvideValue is called here with a null service provider.
                    sylaRiaEditor1.SetBinding(global::Xamarin.Forms.Editor.PlaceholderProperty, ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)translateextension1).ProvideValue(null));
                    grid2.Children.Add(sylaRiaEditor1);
                    // The upper cell of column 0 shows the item's selected employee name in its
                    // EmployeeColor, and tapping runs the item's SelectSuperintendentCommand.
                    var button1 = new global::Xamarin.Forms.Button { Margin = new global::Xamarin.Forms.Thickness(8, 2), FontSize = (double)new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("12"), VerticalOptions = global::Xamarin.Forms.LayoutOptions.Fill };
                    button1.SetBinding(global::Xamarin.Forms.Button.TextColorProperty, "EmployeeColor");
                    button1.HeightRequest = 30;
                    button1.BorderColor = global::Xamarin.Forms.Color.LightGray;
                    button1.BorderWidth = 1;
                    button1.SetDynamicResource(global::Xamarin.Forms.VisualElement.BackgroundColorProperty, "LightEntryColor");
                    button1.CornerRadius = 8;
                    button1.SetBinding(global::Xamarin.Forms.Button.CommandProperty, "SelectSuperintendentCommand");
                    button1.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Fill;
                    button1.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                    button1.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                    button1.SetBinding(global::Xamarin.Forms.Button.TextProperty, "SelectedEmployeeFullName");
                    grid2.Children.Add(button1);
                    // A 1-wide box aligned to the End of column 0 and spanning both rows draws the
                    // vertical rule between columns 0 and 1; the boxes for columns 1 and 2 follow
                    // the same pattern.
                    var boxview2 = new global::Xamarin.Forms.BoxView { WidthRequest = 1 };
                    boxview2.BackgroundColor = global::Xamarin.Forms.Color.LightGray;
                    boxview2.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                    boxview2.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                    boxview2.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 2);
                    boxview2.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                    boxview2.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End;
                    grid2.Children.Add(boxview2);
                    // The button and image share this grid's single cell, which spans both rows of
                    // column 1; the image is added second, so it is drawn on top.
                    var grid3 = new global::Xamarin.Forms.Grid { HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Fill, VerticalOptions = global::Xamarin.Forms.LayoutOptions.Fill };
                    grid3.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                    grid3.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                    grid3.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 2);
                    var wrappedbutton1 = new global::SafetyProduct.Legacy.CustomControls.WrappedButton { BackgroundColor = global::Xamarin.Forms.Color.Transparent };
                    wrappedbutton1.SetBinding(global::Xamarin.Forms.Button.TextColorProperty, "FirstButtonTextColor");
                    // The path must match the item's property name exactly as written, including
                    // its spelling.
                    wrappedbutton1.SetBinding(global::Xamarin.Forms.Button.CommandProperty, "FirtsAssignmentTappedCommand");
                    wrappedbutton1.FontSize = (double)new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("14");
                    wrappedbutton1.FontAttributes = (global::Xamarin.Forms.FontAttributes)new global::Xamarin.Forms.FontAttributesConverter().ConvertFromInvariantString("Bold");
                    wrappedbutton1.SetBinding(global::Xamarin.Forms.Button.TextProperty, "FirstButtonText");
                    // Enabled state comes from FirstFileUrl through the IsNullConverter that
                    // FindResource looks up on each row build. If no resource has that key, the
                    // null cast leaves the binding with no converter.
                    wrappedbutton1.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.Binding("FirstFileUrl", converter: (global::Xamarin.Forms.IValueConverter)FindResource("IsNullConverter")));
                    grid3.Children.Add(wrappedbutton1);
                    // InputTransparent passes taps through to the button underneath, so the bound
                    // image works as the button's face without taking its clicks.
                    var image1 = new global::Xamarin.Forms.Image { InputTransparent = true, Aspect = default(global::Xamarin.Forms.Aspect) };
                    image1.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "FirstImageSource");
                    image1.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                    image1.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 0);
                    grid3.Children.Add(image1);
                    grid2.Children.Add(grid3);
                    var boxview3 = new global::Xamarin.Forms.BoxView { WidthRequest = 1 };
                    boxview3.BackgroundColor = global::Xamarin.Forms.Color.LightGray;
                    boxview3.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 1);
                    boxview3.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                    boxview3.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 2);
                    boxview3.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                    boxview3.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End;
                    grid2.Children.Add(boxview3);
                    var grid4 = new global::Xamarin.Forms.Grid
                    {
                        VerticalOptions = global::Xamarin.Forms.LayoutOptions.Fill,
                        HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Fill
                    };
                    grid4.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
                    grid4.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                    grid4.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 2);
                    // Mirrors the first file button in column 2, using the Second* properties of
                    // the item.
                    var wrappedbutton2 = new global::SafetyProduct.Legacy.CustomControls.WrappedButton { BackgroundColor = global::Xamarin.Forms.Color.Transparent };
                    wrappedbutton2.SetBinding(global::Xamarin.Forms.Button.TextColorProperty, "SecondButtonTextColor");
                    wrappedbutton2.SetBinding(global::Xamarin.Forms.Button.CommandProperty, "SecondAssignmentTappedCommand");
                    wrappedbutton2.FontSize = (double)new global::Xamarin.Forms.FontSizeConverter().ConvertFromInvariantString("14");
                    wrappedbutton2.FontAttributes = (global::Xamarin.Forms.FontAttributes)new global::Xamarin.Forms.FontAttributesConverter().ConvertFromInvariantString("Bold");
                    wrappedbutton2.SetBinding(global::Xamarin.Forms.Button.TextProperty, "SecondButtonText");
                    wrappedbutton2.SetBinding(global::Xamarin.Forms.VisualElement.IsEnabledProperty, new global::Xamarin.Forms.Binding("SecondFileUrl", converter: (global::Xamarin.Forms.IValueConverter)FindResource("IsNullConverter")));
                    grid4.Children.Add(wrappedbutton2);
                    var image2 = new global::Xamarin.Forms.Image { InputTransparent = true, Aspect = default(global::Xamarin.Forms.Aspect) };
                    image2.SetBinding(global::Xamarin.Forms.Image.SourceProperty, "SecondImageSource");
                    // With no grid position set, the image takes row 0, column 0 of grid4, the
                    // same cell as the button, and is drawn over it.
                    grid4.Children.Add(image2);
                    grid2.Children.Add(grid4);
                    // Draws the rule between column 2 and the delete column.
                    var boxview4 = new global::Xamarin.Forms.BoxView { WidthRequest = 1 };
                    boxview4.BackgroundColor = global::Xamarin.Forms.Color.LightGray;
                    boxview4.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 2);
                    boxview4.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                    boxview4.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 2);
                    boxview4.VerticalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                    boxview4.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.End;
                    grid2.Children.Add(boxview4);
                    // A 32 by 32 button with 8 padding, centred over both rows in the 50-wide
                    // column 3; the "red_del" source is resolved by ImageSourceConverter.
                    var imagebutton1 = new global::Xamarin.Forms.ImageButton { HeightRequest = 32, BackgroundColor = global::Xamarin.Forms.Color.Transparent, WidthRequest = 32, Aspect = global::Xamarin.Forms.Aspect.AspectFill, Padding = new global::Xamarin.Forms.Thickness(8) };
                    imagebutton1.SetValue(global::Xamarin.Forms.Grid.RowProperty, 0);
                    imagebutton1.SetValue(global::Xamarin.Forms.Grid.RowSpanProperty, 2);
                    imagebutton1.VerticalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                    imagebutton1.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.Center;
                    imagebutton1.SetValue(global::Xamarin.Forms.Grid.ColumnProperty, 3);
                    imagebutton1.SetValue(global::Xamarin.Forms.ImageButton.SourceProperty, new global::Xamarin.Forms.ImageSourceConverter().ConvertFromInvariantString("red_del"));
                    imagebutton1.SetBinding(global::Xamarin.Forms.ImageButton.CommandProperty, "DeleteCommand");
                    // "." binds the parameter to the binding context itself, so DeleteCommand
                    // receives the item this row shows.
                    imagebutton1.SetBinding(global::Xamarin.Forms.ImageButton.CommandParameterProperty, ".");
                    grid2.Children.Add(imagebutton1);
                    absolutelayout.Children.Add(grid2);
                    // Same bounds and flags as the first hairline, but added after the grid, so it
                    // is drawn over the grid's top edge.
                    var boxview5 = new global::Xamarin.Forms.BoxView { HeightRequest = 1 };
                    boxview5.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutBoundsProperty, new global::Xamarin.Forms.Rectangle(0, 0, 1, 1));
                    boxview5.SetValue(global::Xamarin.Forms.AbsoluteLayout.LayoutFlagsProperty, global::Xamarin.Forms.AbsoluteLayoutFlags.PositionProportional | global::Xamarin.Forms.AbsoluteLayoutFlags.WidthProportional);
                    boxview5.BackgroundColor = global::Xamarin.Forms.Color.LightGray;
                    boxview5.HorizontalOptions = global::Xamarin.Forms.LayoutOptions.FillAndExpand;
                    absolutelayout.Children.Add(boxview5);
                    return absolutelayout;
                }

                /// <summary>
                /// Walks parentValues in order and returns the first match found in a
                /// VisualElement's own Resources; it does not climb to those elements' parents.
                /// Entries that are null or not VisualElements fail the pattern and are skipped.
                /// </summary>
                private object FindResource(string key)
                {
                    if (parentValues != null)
                    {
                        foreach (var parent in parentValues)
                        {
                            if (parent is global::Xamarin.Forms.VisualElement element && element.Resources.TryGetValue(key, out var value))
                                return value;
                        }
                    }
                    // Application.Current can be null, so the fallback is guarded before its
                    // resources are read.
                    var application = global::Xamarin.Forms.Application.Current;
                    if (application != null && application.Resources.TryGetValue(key, out var applicationValue))
                        return applicationValue;
                    // Callers cast this result directly, so a missing key yields a null converter
                    // and not an exception.
                    return null;
                }
            }
        }
    }
}
