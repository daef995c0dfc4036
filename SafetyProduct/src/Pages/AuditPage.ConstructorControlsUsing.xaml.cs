/*
 * Builds the audit page by loading its compiled XAML layout, with no other setup in the
 * constructor.
 */
using Prism.Navigation;
using SafetyProduct.Models;
using SafetyProduct.Services;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Microsoft.CSharp.RuntimeBinder;
using Acr.UserDialogs;
using SafetyProduct.ViewModels;
using SafetyProduct.Controls;

namespace SafetyProduct.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditPage : ContentPage
    {

        public AuditPage()
        {
            // Named elements declared in the XAML stay null until this call loads the markup, so
            // any code using them must run after it.
            InitializeComponent();

        }
    }
}
