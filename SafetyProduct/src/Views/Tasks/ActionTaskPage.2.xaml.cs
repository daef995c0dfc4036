using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SafetyProduct.ViewModels.Tasks;
using SafetyProduct.Models.Tasks;

namespace SafetyProduct.Views.Tasks
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionTaskPage : ContentPage
    {
    }
}
