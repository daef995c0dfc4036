/*
 * Builds in code a list cell for the audit page: a ViewCell whose three-row Grid holds a centered
 * heading label and a thin divider in row 0, an employee ListView in row 1, and a button in row 2.
 * The grid's binding context is bound to MultyEmployeeListVM, so the list, height and command
 * bindings set on the grid's children resolve against that object. Rows of the inner list come
 * from a DataTemplate whose loader, dx, hands each row over to the page's CreateEmployeeRowCell.
 * Both loader classes carry parentValues, the chain of enclosing objects, and root, the page, and
 * both must be set before LoadDataTemplate is called.
 */
using SafetyProduct.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        private sealed partial class dw
        {
            /// <summary>
            /// Enclosing objects of this template, innermost first; it must not be null, because
            /// its Length is read both when building the row template and in CreateServiceProvider.
            /// </summary>
            internal object[] parentValues;
            /// <summary>
            /// Page instance that is passed unchanged to the employee row loader, which calls back
            /// into it.
            /// </summary>
            internal AuditPage root;

            /// <summary>
            /// Creates a new cell on every call, so each list item gets its own controls, bindings
            /// and name scope. The result is typed object to match the Func&lt;object&gt; signature
            /// of template loaders.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ViewCell viewCell1 = new ViewCell();
                global::Xamarin.Forms.Internals.NameScope nameScope1 = new global::Xamarin.Forms.Internals.NameScope();
                // Attaching the name scope to the cell lets the service providers built below
                // resolve names within this cell rather than across the whole page.
                global::Xamarin.Forms.Internals.NameScope.SetNameScope((BindableObject)viewCell1, (global::Xamarin.Forms.Internals.INameScope)nameScope1);
                Grid grid = new Grid();
                BindingExtension bindingExtension = new BindingExtension();
                // The binding has no Source, so it is relative to the context the cell inherits;
                // every child then inherits MultyEmployeeListVM as its context.
                bindingExtension.Path = "MultyEmployeeListVM";
                global::Xamarin.Forms.BindingBase bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)bindingExtension).ProvideValue((global::System.IServiceProvider)null);
                ((BindableObject)grid).SetBinding(BindableObject.BindingContextProperty, bindingBase);
                // Row heights are 40, Auto and 60: a fixed header, a list row sized to its
                // content, and a fixed button strip.
                RowDefinition rowDefinition = new RowDefinition();
                ((BindableObject)rowDefinition).SetValue(RowDefinition.HeightProperty, (object)new GridLengthTypeConverter().ConvertFromInvariantString("40"));
                ((DefinitionCollection<RowDefinition>)((BindableObject)grid).GetValue(Grid.RowDefinitionsProperty)).Add(rowDefinition);
                RowDefinition rowDefinition1 = new RowDefinition();
                ((BindableObject)rowDefinition1).SetValue(RowDefinition.HeightProperty, (object)new GridLengthTypeConverter().ConvertFromInvariantString("Auto"));
                ((DefinitionCollection<RowDefinition>)((BindableObject)grid).GetValue(Grid.RowDefinitionsProperty)).Add(rowDefinition1);
                RowDefinition rowDefinition2 = new RowDefinition();
                ((BindableObject)rowDefinition2).SetValue(RowDefinition.HeightProperty, (object)new GridLengthTypeConverter().ConvertFromInvariantString("60"));
                ((DefinitionCollection<RowDefinition>)((BindableObject)grid).GetValue(Grid.RowDefinitionsProperty)).Add(rowDefinition2);
                Label label = new Label();
                ((BindableObject)label).SetValue(Label.HorizontalTextAlignmentProperty, (object)new TextAlignmentConverter().ConvertFromInvariantString("Center"));
                ((BindableObject)label).SetValue(Grid.RowProperty, (object)0);
                StaticResourceExtension margin = new StaticResourceExtension();
                margin.Key = "StandardCellPadding";
                // StaticResource needs the target property and the ancestor chain to search for
                // the key, so it gets a full service provider. The value is read once, and the
                // cast throws if the resource is not a Thickness.
                var cellPadding = margin.ProvideValue(CreateServiceProvider(View.MarginProperty, nameScope1, label, grid, viewCell1));
                ((View)label).Margin = (Thickness)cellPadding;
                ((BindableObject)label).SetValue(Label.FontSizeProperty, (object)new FontSizeConverter().ConvertFromInvariantString("16"));
                ((BindableObject)label).SetValue(View.HorizontalOptionsProperty, (object)LayoutOptions.Center);
                TranslateExtension translateExtension = new TranslateExtension();
                translateExtension.Text = "Employee";
                // The extension's result is used as a binding for Text, and it gets the same
                // ancestor-aware provider as the margin lookup.
                global::Xamarin.Forms.BindingBase bindingBase1 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)translateExtension).ProvideValue(CreateServiceProvider(Label.TextProperty, nameScope1, label, grid, viewCell1));
                ((BindableObject)label).SetBinding(Label.TextProperty, bindingBase1);
                ((BindableObject)label).SetValue(View.VerticalOptionsProperty, (object)LayoutOptions.Center);
                BindingExtension bindingExtension1 = new BindingExtension();
                // This rebinds the label's own context to Question on the view model, so any
                // context-relative bindings on the label resolve against Question, not
                // MultyEmployeeListVM.
                bindingExtension1.Path = "Question";
                global::Xamarin.Forms.BindingBase bindingBase2 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)bindingExtension1).ProvideValue((global::System.IServiceProvider)null);
                ((BindableObject)label).SetBinding(BindableObject.BindingContextProperty, bindingBase2);
                DynamicResourceExtension dynamicResourceExtension = new DynamicResourceExtension();
                dynamicResourceExtension.Key = "BlueTextColor";
                // Only the resource key is taken from the extension; SetDynamicResource keeps the
                // color tied to the key, so replacing BlueTextColor in the resources recolors the
                // label.
                Xamarin.Forms.Internals.DynamicResource dynamicResource = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.Internals.DynamicResource>)dynamicResourceExtension).ProvideValue((global::System.IServiceProvider)new Xamarin.Forms.Xaml.Internals.XamlServiceProvider());
                ((Xamarin.Forms.Internals.IDynamicResourceHandler)label).SetDynamicResource(Label.TextColorProperty, dynamicResource.Key);
                ((global::System.Collections.Generic.ICollection<View>)((Layout<View>)grid).Children).Add((View)label);
                // Also placed in row 0, with height 1 and vertical End, so it draws a one-unit
                // divider along the bottom of the header, over the label's row.
                BoxView boxView = new BoxView();
                ((BindableObject)boxView).SetValue(Grid.RowProperty, (object)0);
                ((BindableObject)boxView).SetValue(VisualElement.HeightRequestProperty, (object)1.0);
                ((BindableObject)boxView).SetValue(VisualElement.BackgroundColorProperty, (object)Color.LightGray);
                ((BindableObject)boxView).SetValue(View.VerticalOptionsProperty, (object)LayoutOptions.End);
                ((BindableObject)boxView).SetValue(View.HorizontalOptionsProperty, (object)LayoutOptions.FillAndExpand);
                ((global::System.Collections.Generic.ICollection<View>)((Layout<View>)grid).Children).Add((View)boxView);
                // HasUnevenRows lets each employee row size itself. The list's own height comes
                // from EmployeesCollectionHeight in the view model rather than from measuring,
                // because the list sits inside a cell.
                ListView listView = new ListView();
                BindingExtension bindingExtension2 = new BindingExtension();
                bindingExtension2.Path = "EmployeeCollection";
                global::Xamarin.Forms.BindingBase bindingBase3 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)bindingExtension2).ProvideValue((global::System.IServiceProvider)null);
                ((BindableObject)listView).SetBinding(ItemsView<Cell>.ItemsSourceProperty, bindingBase3);
                ((BindableObject)listView).SetValue(ListView.HasUnevenRowsProperty, (object)true);
                BindingExtension bindingExtension3 = new BindingExtension();
                bindingExtension3.Path = "EmployeesCollectionHeight";
                global::Xamarin.Forms.BindingBase bindingBase4 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)bindingExtension3).ProvideValue((global::System.IServiceProvider)null);
                ((BindableObject)listView).SetBinding(VisualElement.HeightRequestProperty, bindingBase4);
                ((BindableObject)listView).SetValue(Grid.RowProperty, (object)1);
                DataTemplate dataTemplate = new DataTemplate();
                dx employeeTemplateLoader = new dx();
                // The row loader's chain is this template's new objects, innermost first, followed
                // by the existing chain. For example, with 3 entries in parentValues the array has
                // 7: dataTemplate, listView, grid, viewCell1, then the 3 copied parents at indexes
                // 4 to 6.
                object[] templateParentValues = new object[parentValues.Length + 4];
                global::System.Array.Copy(parentValues, 0, templateParentValues, 4, parentValues.Length);
                templateParentValues[0] = dataTemplate;
                templateParentValues[1] = listView;
                templateParentValues[2] = grid;
                templateParentValues[3] = viewCell1;
                employeeTemplateLoader.parentValues = templateParentValues;
                employeeTemplateLoader.root = root;
                ((global::Xamarin.Forms.Internals.IDataTemplate)dataTemplate).LoadTemplate = new global::System.Func<object>(employeeTemplateLoader.LoadDataTemplate);
                ((BindableObject)listView).SetValue(ItemsView<Cell>.ItemTemplateProperty, (object)dataTemplate);
                ((global::System.Collections.Generic.ICollection<View>)((Layout<View>)grid).Children).Add((View)listView);
                // The button sits in the 60-high row: its margin is 16 at left and right and 10 at
                // top and bottom, its height request is 35, and its corner radius is 8.
                Button button1 = new Button();
                ((BindableObject)button1).SetValue(Grid.RowProperty, (object)2);
                ((BindableObject)button1).SetValue(View.MarginProperty, (object)new Thickness(16.0, 10.0));
                ((BindableObject)button1).SetValue(Button.CornerRadiusProperty, (object)8);
                ((BindableObject)button1).SetValue(VisualElement.HeightRequestProperty, (object)35.0);
                // Background and text color are both kept live through resource keys, in the same
                // way as the label's color.
                DynamicResourceExtension dynamicResourceExtension4 = new DynamicResourceExtension();
                dynamicResourceExtension4.Key = "LightEntryColor";
                Xamarin.Forms.Internals.DynamicResource dynamicResource4 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.Internals.DynamicResource>)dynamicResourceExtension4).ProvideValue((global::System.IServiceProvider)new Xamarin.Forms.Xaml.Internals.XamlServiceProvider());
                ((Xamarin.Forms.Internals.IDynamicResourceHandler)button1).SetDynamicResource(VisualElement.BackgroundColorProperty, dynamicResource4.Key);
                DynamicResourceExtension dynamicResourceExtension5 = new DynamicResourceExtension();
                dynamicResourceExtension5.Key = "BlueTextColor";
                Xamarin.Forms.Internals.DynamicResource dynamicResource5 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.Internals.DynamicResource>)dynamicResourceExtension5).ProvideValue((global::System.IServiceProvider)new Xamarin.Forms.Xaml.Internals.XamlServiceProvider());
                ((Xamarin.Forms.Internals.IDynamicResourceHandler)button1).SetDynamicResource(Button.TextColorProperty, dynamicResource5.Key);
                BindingExtension bindingExtension7 = new BindingExtension();
                // The command is resolved on the grid's context, MultyEmployeeListVM, so tapping
                // the button runs that view model's AddNewTappedCommand.
                bindingExtension7.Path = "AddNewTappedCommand";
                global::Xamarin.Forms.BindingBase bindingBase10 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)bindingExtension7).ProvideValue((global::System.IServiceProvider)null);
                ((BindableObject)button1).SetBinding(Button.CommandProperty, bindingBase10);
                TranslateExtension translateExtension3 = new TranslateExtension();
                translateExtension3.Text = "AddNew";
                // The button's own object chain (button1, grid, viewCell1) is passed, so the
                // extension sees the button's Text as its target.
                global::Xamarin.Forms.BindingBase bindingBase11 = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)translateExtension3).ProvideValue(CreateServiceProvider(Button.TextProperty, nameScope1, button1, grid, viewCell1));
                ((BindableObject)button1).SetBinding(Button.TextProperty, bindingBase11);
                ((BindableObject)button1).SetValue(View.HorizontalOptionsProperty, (object)LayoutOptions.Fill);
                ((global::System.Collections.Generic.ICollection<View>)((Layout<View>)grid).Children).Add((View)button1);
                // The grid becomes the cell's content only after all four children have been
                // added.
                viewCell1.View = (View)grid;
                return viewCell1;
            }

            /// <summary>
            /// Puts the target object and its containers ahead of the inherited chain. For example,
            /// label, grid and viewCell1 with 3 parents give 6 entries, the label first, and the
            /// target property is passed with them. The same provider object is registered for both
            /// services, so value lookup and reference lookup see the same chain.
            /// </summary>
            private global::System.IServiceProvider CreateServiceProvider(BindableProperty targetProperty, global::Xamarin.Forms.Internals.INameScope nameScope, params object[] elements)
            {
                object[] objectAndParents = new object[elements.Length + parentValues.Length];
                global::System.Array.Copy(elements, 0, objectAndParents, 0, elements.Length);
                global::System.Array.Copy(parentValues, 0, objectAndParents, elements.Length, parentValues.Length);
                Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider valueTargetProvider = new Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(objectAndParents, (object)targetProperty, nameScope);
                Xamarin.Forms.Xaml.Internals.XamlServiceProvider serviceProvider = new Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
                serviceProvider.Add(typeof(IProvideValueTarget), valueTargetProvider);
                serviceProvider.Add(typeof(IReferenceProvider), valueTargetProvider);
                return serviceProvider;
            }
        }

        /// <summary>
        /// Loader for each row of the inner employee list; its fields are filled by the cell loader
        /// before the template is used.
        /// </summary>
        private sealed class dx
        {
            internal object[] parentValues;
            internal AuditPage root;

            /// <summary>
            /// Builds the row by delegating to the page, so the row layout is defined by
            /// CreateEmployeeRowCell; a null root throws here on every row load.
            /// </summary>
            internal object LoadDataTemplate() => root.CreateEmployeeRowCell();
        }
    }
}
