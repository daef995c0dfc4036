/*
 * A list view that passes item taps and item appearances to bindable commands instead of keeping a
 * selection. The constructor attaches the two handlers. A tap runs TappedCommand with the tapped
 * data item and then clears SelectedItem. When a row appears, ItemAppearingCommand is run with
 * that row's item. Cells use recycle-element caching.
 */
using System.Windows.Input;
using System.Linq;
using SafetyProduct.Utilities;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
#pragma warning disable XCA0021 // using System.Linq.Enumerable; 

    public class SelectionListView : ListView
    {
        /// <summary>
        /// RecycleElement reuses cell views as rows scroll, so what a cell shows must come from its
        /// binding to the current item.
        /// </summary>
        public SelectionListView() : base(ListViewCachingStrategy.RecycleElement)

        {
            // Removing before adding keeps each handler attached at most once.
            UnSubscribe();
            Subscribe();
        }

        ~SelectionListView()
        {
            UnSubscribe();
        }

        #region Subscriptions

        void Subscribe()
        {
            ItemTapped += SelectionListView_ItemTapped;
            ItemAppearing += SelectionListView_ItemAppearing;
        }

        void UnSubscribe()
        {
            ItemTapped -= SelectionListView_ItemTapped;
            ItemAppearing -= SelectionListView_ItemAppearing;
        }
        #endregion

        #region Events
        /// <summary>
        /// The command receives the data item, not the cell; with no command set, nothing happens.
        /// </summary>
        void SelectionListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (ItemAppearingCommand != null)
            {
                ItemAppearingCommand?.Execute(e.Item);
            }
        }

        void SelectionListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            if (TappedCommand != null)
            {
                TappedCommand?.Execute(e.Item);
            }
            // Clearing the selection after every tap leaves no row marked as selected.
            SelectedItem = null;
        }

        #endregion

        #region Bindable Properties
        /// <summary>
        /// One-way with a null default, so the command only flows in from the binding source.
        /// </summary>
        public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create(
                                                                    propertyName: "TappedCommand",
                                                                    returnType: typeof(ICommand),
                                                                    declaringType: typeof(SelectionListView), defaultValue: default(ICommand), defaultBindingMode: BindingMode.OneWay);

        public ICommand TappedCommand
        {
            set { SetValue(TappedCommandProperty, value); }
            get { return (ICommand)GetValue(TappedCommandProperty); }
        }

        public static readonly BindableProperty ItemAppearingCommandProperty = BindableProperty.Create(
                                                            propertyName: "ItemAppearingCommand",
                                                            returnType: typeof(ICommand),
                                                            declaringType: typeof(SelectionListView), defaultValue: default(ICommand), defaultBindingMode: BindingMode.OneWay);

        public ICommand ItemAppearingCommand
        {
            set { SetValue(ItemAppearingCommandProperty, value); }
            get { return (ICommand)GetValue(ItemAppearingCommandProperty); }
        }
        #endregion
    }
#pragma warning restore XCA0021 // using System.Linq.Enumerable; 

}
