/*
 * StandardLabel variant that sets the bold font after the base constructor has set the text color.
 */
using SafetyProduct.Resources;

namespace SafetyProduct.CustomControls
{
    public class StandardBoldLabel : StandardLabel
    {
        public StandardBoldLabel()
        {
            FontFamily = Fonts.BoldFontName;
        }
    }
}
