/*
 * Builds the page from its XAML, which is compiled at build time, through a parameterless
 * constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SafetyProduct.CustomControls;
using SafetyProduct.Models;
using SafetyProduct.Services;
using SafetyProduct.Utils;
using Auditings.Models;
using SafetyProduct.Views.Common;

namespace SafetyProduct.Views.Inspections
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ActionRequiredPage : ContentPage
	{
		public ActionRequiredPage()
		{
            // Loads the XAML layout; named elements are usable only after this call.
            InitializeComponent();
		}
	}
}
