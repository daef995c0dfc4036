/*
 * Entry that switches its keyboard to numeric when it is constructed.
 */
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class SYLARIACurrencyEntry : Entry
    {
        public SYLARIACurrencyEntry()
        {
            Keyboard = Keyboard.Numeric;
        }
    }
}
