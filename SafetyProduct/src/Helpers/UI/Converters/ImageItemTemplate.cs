/*
 * Builds a list-item view: an image filling its cell that shows the bound item and, on tap, sends
 * that item to the root page's ImageSelectedCommand.
 */
using SafetyProduct.Views.PopupPages;
using Xamarin.Forms;

namespace SafetyProduct.Helpers.UI.Converters
{
    public class ImageItemTemplate
    {
        public CertificateDetailsPopupPage root;

        public object LoadDataTemplate()
        {
            var image = new Image { Aspect = Aspect.AspectFill, VerticalOptions = LayoutOptions.FillAndExpand, HorizontalOptions = LayoutOptions.FillAndExpand };
            image.SetBinding(Image.SourceProperty, ".");
            var tap = new TapGestureRecognizer();
            // The source is read from root when this line runs, so root must be set before
            // loading.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.ImageSelectedCommand", source: root));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            image.GestureRecognizers.Add(tap);
            return image;
        }
    }
}
