/*
 * Button preset with 8-unit rounded corners and the default button colors and font from the
 * resource classes.
 */
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class StandardButton : Button
    {
        public StandardButton()
        {
            CornerRadius = 8;

            BackgroundColor = Colors.DefaultButtonBGColor;
            TextColor = Colors.DefaultButtonTextColor;
            FontFamily = Fonts.DefaultButtonFont;
        }
    }
}
