/*
 * Declares the audit page's parameterless constructor, which only loads its XAML layout.
 */
using SafetyProduct.Classes.View;
using SafetyProduct.Model;
using SafetyProduct.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using IDatabase = SafetyProduct.Services.IDatabase;

namespace SafetyProduct.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditPage : ContentPage
    {
        public AuditPage()
        {
            // Named XAML elements exist only after this call.
            InitializeComponent();
        }
    }
}
