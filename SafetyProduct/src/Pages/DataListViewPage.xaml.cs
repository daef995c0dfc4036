/*
 * Shows a popup page that builds a DataListViewPageModel from the constructor arguments and the
 * page's Navigation, then sets it as the binding context before loading the XAML.
 */
using SafetyProduct.Converters;
using Rg.Plugins.Popup.Pages;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.ViewModels;
using SafetyProduct.Data.WebServices.Response_Objects;
using System.Collections.Generic;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DataListViewPage : PopupPage
    {
        public DataListViewPage(EListDataType listDataType,
                                ContractorResponse addNewItem = null,
                                bool isRestrictedDisabled = false,
                                IEnumerable<ResponseObject> alreadyAddedItemsList = null,
                                object parameter = null,
                                bool lookForFile = false,
                                int? defaultAssetTemplateId = null,
                                int? projectId = null)
        {
            // The model's last argument is projectId only when parameter is null. For example,
            // parameter null and projectId 7 gives the model a boxed 7, while any non-null
            // parameter is passed instead and projectId is dropped.
            BindingContext = new DataListViewPageModel(Navigation,
                                                       listDataType,
                                                       addNewItem,
                                                       isRestrictedDisabled,
                                                       alreadyAddedItemsList,
                                                       parameter ?? projectId);

            // The binding context is already set, so the XAML elements created here inherit the
            // model as they are built.
            InitializeComponent();
        }
    }
}
