/*
 * An injury area paired with an array of Xamarin.Forms points.
 */
using SafetyProduct.Enums;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class InjuryLocation
    {
        public InjuryArea Area { get; set; }

        public Point[] Points { get; set; }
    }
}
