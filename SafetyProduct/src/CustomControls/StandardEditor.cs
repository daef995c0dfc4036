/*
 * Multi-line editor preset with the shared editor colors and font, limiting input to 512
 * characters.
 */
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class StandardEditor : Editor
    {
        public StandardEditor()
        {
            BackgroundColor = App.LookupColor("backgroundEditorColor");
            TextColor = App.LookupColor("BlueTextColor");
            FontFamily = Fonts.DefaultEditorFont;
            FontSize = Fonts.DefaultEditorFontSize;
            MaxLength = 512;
        }
    }
}
