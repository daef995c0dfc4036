using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Extended;
using Xamarin.Forms.Xaml;


namespace SafetyProduct.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AuditPage : ContentPage
	{
       
    }
}
