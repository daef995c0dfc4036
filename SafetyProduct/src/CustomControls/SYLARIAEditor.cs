/*
 * An Editor preset with a 512-character limit, the app's DoneTextStyle, spell checking and text
 * prediction.
 */
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class SYLARIAEditor : Editor
    {
        public SYLARIAEditor()
        {
            MaxLength = 512;
            Style = (Style) Application.Current.Resources["DoneTextStyle"];
            IsSpellCheckEnabled = true;
            IsTextPredictionEnabled = true;
        }
    }
}
