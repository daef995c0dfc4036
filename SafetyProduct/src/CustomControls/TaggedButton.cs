/*
 * A Button with a settable Tag that can hold any object alongside it.
 */
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class TaggedButton : Button
    {
        public TaggedButton() : base()
        {

        }
        #region Properties
        public object Tag { get; set; }

        #endregion
    }
}
