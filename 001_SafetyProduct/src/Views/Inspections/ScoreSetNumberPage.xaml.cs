using System;
using SafetyProduct.ViewModels.Inspections.Score;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Views.Inspections
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScoreSetNumberPage : ContentPage
    {
        readonly ScoreSetNumberPageViewModel _vm;

        public ScoreSetNumberPage(ScoreSetNumberPageViewModel viewModel)
        {
            InitializeComponent();
            BindingContext = _vm = viewModel;
        }

        // GoToNextCommand's CanExecute is always false, so the button runs it itself and takes its state from IsEnableNext.
        void OnNextClicked(object sender, EventArgs e) => _vm.GoToNextCommand.Execute(null);
    }
}
