/*
 * Builds the contractors section of the audit page as a ViewCell. The cell's StackLayout takes its
 * binding context from the ContractorsViewModel property, holding a list of contractor work items
 * and an "add new" button below it. Each list row is produced by the nested work-item loader,
 * which asks the owning page to create the cell.
 */
using System;
using SafetyProduct.Localization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace SafetyProduct.Pages
{
    public partial class AuditPage : ContentPage
    {
        private sealed partial class ContractorsCellTemplate
        {
            internal object[] parentValues;
            internal AuditPage root;

            internal object LoadDataTemplate()
            {
                ListView contractorsList = new ListView();
                StackLayout contractorsLayout = new StackLayout();
                Button addNewButton = new Button();
                ViewCell contractorsItem = new ViewCell();

                // Rebinding the layout's context means the child bindings below (height, items
                // source, command) resolve against ContractorsViewModel rather than the cell's own
                // item.
                contractorsLayout.SetBinding(BindingContextProperty, new Binding("ContractorsViewModel"));

                contractorsList.Margin = new Thickness(10.0, 0.0);
                // The list height is driven by the view model, and the vertical scroll bar is
                // hidden.
                contractorsList.SetBinding(VisualElement.HeightRequestProperty, new Binding("ContractorsCollectionHeight"));
                Grid.SetRow(contractorsList, 0);
                contractorsList.HasUnevenRows = true;
                contractorsList.VerticalScrollBarVisibility = ScrollBarVisibility.Never;
                contractorsList.BackgroundColor = Color.Transparent;
                contractorsList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, new Binding("AuditFormContractorWorkItemCollection"));

                // Builds the parent chain for the nested template: four new slots first, then the
                // existing parents shifted up; e.g. two existing parents give a six-element array
                // with them at indices 4 and 5.
                object[] workItemParents = new object[parentValues.Length + 4];
                Array.Copy(parentValues, 0, workItemParents, 4, parentValues.Length);
                DataTemplate workItemTemplate = new DataTemplate();
                workItemParents[0] = workItemTemplate;
                workItemParents[1] = contractorsList;
                workItemParents[2] = contractorsLayout;
                workItemParents[3] = contractorsItem;
                ContractorWorkItemCellTemplate workItemLoader = new ContractorWorkItemCellTemplate
                {
                    parentValues = workItemParents,
                    root = root
                };
                ((Xamarin.Forms.Internals.IDataTemplate)workItemTemplate).LoadTemplate = workItemLoader.LoadDataTemplate;
                contractorsList.ItemTemplate = workItemTemplate;
                contractorsLayout.Children.Add(contractorsList);

                addNewButton.Margin = new Thickness(16.0, 20.0);
                addNewButton.HeightRequest = 35.0;
                addNewButton.CornerRadius = 8;
                addNewButton.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightEntryColor");
                addNewButton.VerticalOptions = LayoutOptions.Start;
                addNewButton.SetDynamicResource(Button.TextColorProperty, "BlueTextColor");
                addNewButton.SetBinding(Button.CommandProperty, new Binding("AddNewTappedCommand"));
                // The translate extension supplies a binding for the "AddNew" key, so the button
                // text is localized rather than fixed.
                addNewButton.SetBinding(Button.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension
                {
                    Text = "AddNew"
                }).ProvideValue(new XamlServiceProvider()));
                addNewButton.HorizontalOptions = LayoutOptions.Fill;
                contractorsLayout.Children.Add(addNewButton);

                contractorsItem.View = contractorsLayout;
                return contractorsItem;
            }

            internal sealed partial class ContractorWorkItemCellTemplate
            {
                internal object[] parentValues;
                internal AuditPage root;

                /// <summary>
                /// Each row cell comes from the page's CreateAuditItemCell, so the row layout is
                /// defined on the page itself.
                /// </summary>
                internal object LoadDataTemplate() => root.CreateAuditItemCell();
            }
        }
    }
}
