/*
 * Code-behind that only loads the compiled XAML layout of the audit image page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Pages {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class AuditImagePage : ContentPage {
		public AuditImagePage ()
		{
			InitializeComponent ();
		}
	}
}
