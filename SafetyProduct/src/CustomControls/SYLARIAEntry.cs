/*
 * Entry that exposes TextXAlignment as a read-write alias of its HorizontalTextAlignment.
 */
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class SYLARIAEntry : Entry
    {
        public TextAlignment TextXAlignment { get => HorizontalTextAlignment; set => HorizontalTextAlignment = value; }
    }
}
