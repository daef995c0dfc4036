/*
 * Routing effects that resolve, by these group-qualified names, to platform effect implementations
 * registered under the same names.
 */
using Xamarin.Forms;

namespace SafetyProduct.Helpers.UI.Effects
{
    public class FocusEffect : RoutingEffect
    {
        public FocusEffect() : base("SafetyProduct.FocusEffect")
        {
        }
    }

    public class ToolbarEntryEffect : RoutingEffect
    {
        public ToolbarEntryEffect() : base("SafetyProduct.ToolbarEntryEffect")
        {
        }
    }
}
