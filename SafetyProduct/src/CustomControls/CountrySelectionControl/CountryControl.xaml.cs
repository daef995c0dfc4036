/*
 * Shows one country as a dial code, a name and a flag, and redraws whenever its bindable Country
 * property changes. The property's change callback passes the new value to UpdateCountry.
 * UpdateCountry fills the labels and loads the flag from the model's URL or, failing that, from
 * the app-wide defaultCountry resource.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using SafetyProduct.CustomControls.CountrySelectionControl;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace SafetyProduct.CustomControls.CountrySelectionControl
{
    public partial class CountryControl : ContentView
    {
        public static readonly BindableProperty CountryProperty = BindableProperty.Create("Country", typeof(CountryModel), typeof(CountryControl), null, BindingMode.TwoWay, null, (bindable, value, newValue) =>
        {
            (bindable as CountryControl)?.UpdateCountry(newValue as CountryModel);
        });
        public CountryModel Country
        {
            get { return (CountryModel)GetValue(CountryProperty); }
            set { SetValue(CountryProperty, value); }
        }

        public CountryControl()
        {
            InitializeComponent();
        }

        private void UpdateCountry(CountryModel model)
        {
            if (model != null)
            {
                // For example, a CountryCode of 44 is shown as +44.
                CountryCodeLabel.Text = $"+{model?.CountryCode}";
                CountryNameLabel.Text = model?.CountryName;

                if (!string.IsNullOrEmpty(model?.FlagUrl))
                {
                    // The Uri constructor throws for a non-empty string that is not a valid
                    // absolute URI, so FlagUrl must hold a full address.
                    FlagImage.Source = ImageSource.FromUri(new System.Uri(model?.FlagUrl));
                }
                else
                {
                    FlagImage.Source = (FileImageSource)Application.Current.Resources["defaultCountry"];
                }
            }
            else
            {
                // For a null country, the code is cleared and the flag is reset, but the name
                // label keeps its previous text.
                FlagImage.Source = (FileImageSource)Application.Current.Resources["defaultCountry"];
                CountryCodeLabel.Text = string.Empty;
            }

        }
    }
}
