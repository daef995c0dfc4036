using System;
using System.Threading.Tasks;
using SafetyProduct.Data.WebServices.Response_Objects;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.Legacy.Pages
{
    public partial class MaterialAmountPopupPage : ContentPage
    {
        private async void InternalValueChanged(object sender = null, EventArgs e = null)
        {
            await Task.Delay(100);

            _context.IsValideEstimatedDigitValues = !string.IsNullOrWhiteSpace(firstEntry.Text) && firstEntry.TextColor != Color.Red && !string.IsNullOrWhiteSpace(secondEntry.Text) && secondEntry.TextColor != Color.Red && !string.IsNullOrWhiteSpace(firdEntry.Text) && firdEntry.TextColor != Color.Red;
            _context.IsValideEstimatedValues = !string.IsNullOrWhiteSpace(materialNameEntry.Text) && _context.IsValideEstimatedDigitValues;
            _context.IsValideProvidedValues = !string.IsNullOrWhiteSpace(releasedEntry.Text) && releasedEntry.TextColor != Color.Red && !string.IsNullOrWhiteSpace(materialNameEntry.Text);

            _context.RefreshCanExecutes();
            if (_context.IsValideEstimatedDigitValues)
            {
                _context.CalculateGallons();
            }
        }
    }
}
