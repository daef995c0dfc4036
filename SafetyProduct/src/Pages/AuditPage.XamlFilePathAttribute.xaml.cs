namespace SafetyProduct.Pages {
    using Xamarin.Forms.Xaml;
    
    
    [XamlFilePathAttribute("Legacy/Pages/AuditPage.xaml")]
    [XamlCompilationAttribute(XamlCompilationOptions.Compile)]
    public partial class AuditPage : global::Xamarin.Forms.ContentPage {
    }
}
