/*
 * Code-behind that only loads the compiled XAML layout of the audit details page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class AuditDetailsPage : ContentPage {
		public AuditDetailsPage ()
		{
			InitializeComponent ();
		}
	}
}
