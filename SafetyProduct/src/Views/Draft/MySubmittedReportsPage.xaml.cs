/*
 * Page that loads its compiled XAML layout, then sets how each entry in ReportsList is drawn.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.Draft
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MySubmittedReportsPage : ContentPage
    {
        public MySubmittedReportsPage()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates ReportsList from the XAML.
            ReportsList.ItemTemplate = CreateReportTemplate(); // the template of a submitted report (MySubmittedReportsPage.ReportTemplate.xaml.cs)
        }
    }
}
