using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.PopupPages
{
    /// <summary>
    /// Popup page for picking an item from a list
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PickerPopupPage
    {
        /// <summary>
        /// Initialize compenent from Xaml
        /// </summary>
        public PickerPopupPage()
        {
            // Builds the compiled XAML tree; named elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
