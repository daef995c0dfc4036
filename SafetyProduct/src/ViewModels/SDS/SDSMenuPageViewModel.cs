/*
 * Offers two menu actions as commands built in the constructor: opening the SDS list and opening
 * the new SDS request page. Both check the network connection first, and when offline they show a
 * no-internet alert instead of navigating.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Navigation;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.ViewModels.SDS
{
  public class SDSMenuPageViewModel : NewBaseViewModel
  {
    public SDSMenuPageViewModel(INavigationService navigationService) : base(navigationService)
    {
      GoToSDSListCommand = new Command(async () => {
        await GoToSDSListCommandAsync(); 
      });

      GoToRequestNewSdsCommand = new Command(async () =>
      {
        await GoToRequestNewSdsCommandAsync();
      });
    }

    public ICommand GoToSDSListCommand { get; }

    public ICommand GoToRequestNewSdsCommand { get; }

    private async Task GoToRequestNewSdsCommandAsync()
    {
      if (WebServices.HasNetworkConnection())
      {
        await NavigationService.NavigateAsync<NewSDSRequestPageViewModel>();
      }
      else
      {
        await DialogService.AlertAsync(
          LocalizationStrings.NoInternet,
          LocalizationStrings.Info,
          LocalizationStrings.OK);
      }
    }

    private async Task GoToSDSListCommandAsync()
    {
      // The list page fetches its data as soon as it opens, so it is opened only while a
      // connection is reported.
      if (WebServices.HasNetworkConnection())
      {
        await NavigationService.NavigateAsync<SDSMaterialsListPageViewModel>();
      }
      else
      {
        await DialogService.AlertAsync(
          LocalizationStrings.NoInternet,
          LocalizationStrings.Info,
          LocalizationStrings.OK);
      }
    }
  }
}
