/*
 * Settable pair of an InjuryArea value and an Image.
 */
using SafetyProduct.Enums;
using Xamarin.Forms;

namespace SafetyProduct.Custom_Rendered
{
    public class InjuryImage
    {
        public InjuryArea Area { get; set; }

        public Image AreaImage { get; set; }
    }
}
