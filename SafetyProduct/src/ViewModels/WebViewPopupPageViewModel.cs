/*
 * Gives a popup page a close command that pops the top popup from the Rg.Plugins.Popup navigation
 * stack.
 */
using System;
using System.Windows.Input;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using Prism.Mvvm;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels
{
    public class WebViewPopupPageViewModel : BindableBase
    {
        private ICommand _closeCommand;

        public ICommand CloseCommand
        {
            get
            {
                // Created on first read and then reused, so every binding shares one command.
                return _closeCommand ?? (_closeCommand = new Command(async () => await OnCloseCommandAsync()));
            }
        }

        private async Task OnCloseCommandAsync()
        {
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
