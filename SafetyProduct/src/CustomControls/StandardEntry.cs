/*
 * Single-line entry preset with the shared colors and font plus the DoneTextStyle application
 * resource; the indexer throws if that key is missing.
 */
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class StandardEntry : Entry
    {
        public StandardEntry()
        {
            BackgroundColor = App.LookupColor("backgroundEditorColor");
            TextColor = App.LookupColor("BlueTextColor");
            FontFamily = Fonts.DefaultEntryFont;
            FontSize = Fonts.DefaultEntryFontSize;
            Style = (Style)Application.Current.Resources["DoneTextStyle"];
        }
    }
}
