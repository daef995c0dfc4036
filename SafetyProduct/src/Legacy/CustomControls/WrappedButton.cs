/*
 * Subclasses Button without adding or overriding any members of its own.
 */
using Xamarin.Forms;

namespace SafetyProduct.Legacy.CustomControls
{
    public class WrappedButton : Button
    {
    }
}
