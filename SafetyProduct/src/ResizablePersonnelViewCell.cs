/*
 * ViewCell subclass whose constructor adds no content or behaviour to the base cell.
 */
using Xamarin.Forms;

namespace SafetyProduct
{
    public class ResizablePersonnelViewCell : ViewCell
    {
        public ResizablePersonnelViewCell()
        {
            var isAndroid = Device.RuntimePlatform == "iOS";
        }
    }
}
