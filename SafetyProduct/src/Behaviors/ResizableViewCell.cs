/*
 * A list cell that recomputes its height whenever any input view inside it changes text. When View
 * is set, it walks layouts and content views to find those inputs.
 */
using Xamarin.Forms;

namespace SafetyProduct.Behaviors
{
    public class ResizableViewCell : ViewCell
    {
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(View)) Watch(View);
        }

        void Watch(View view)
        {
            switch (view)
            {
                case InputView input:
                    // Removing the handler first keeps a re-walk of the same view from subscribing
                    // twice.
                    input.TextChanged -= OnTextChanged;
                    input.TextChanged += OnTextChanged;
                    break;
                case Layout<View> layout:
                    // Only the children present when View is set get watched.
                    foreach (var child in layout.Children) Watch(child);
                    break;
                case ContentView content:
                    Watch(content.Content);
                    break;
            }
        }

        void OnTextChanged(object sender, TextChangedEventArgs e) => ForceUpdateSize();
    }
}
