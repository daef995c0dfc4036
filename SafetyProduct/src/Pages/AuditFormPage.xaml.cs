/*
 * Code-behind that only loads the compiled XAML layout of the audit form.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class AuditFormPage : ContentPage {
		public AuditFormPage ()
		{
			InitializeComponent ();
		}
	}
}
