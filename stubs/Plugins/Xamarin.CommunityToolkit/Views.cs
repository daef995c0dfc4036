// Stand-in for Xamarin.CommunityToolkit: Expander (UI.Views) and MaskedBehavior (Behaviors).
using System.ComponentModel;
using System.Text;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    /// <summary>
    /// This stub is only a ContentView, so Content always shows and Header is never laid out or
    /// tapped. In Xamarin.CommunityToolkit, Expander draws the Header, toggles IsExpanded when the
    /// header is tapped, and shows Content only while expanded.
    /// </summary>
    public class Expander : ContentView
    {
        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null,
            propertyChanged: (b, o, n) => ((Expander)b).OnHeaderChanged((View)n));
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false, BindingMode.TwoWay);

        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }

        void OnHeaderChanged(View header)
        {
            if (header == null) return;
            header.Parent = this;
            SetInheritedBindingContext(header, BindingContext);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (Header != null) SetInheritedBindingContext(Header, BindingContext);
        }
    }

    namespace Options
    {
        static class NamespaceAnchor { }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    static class NamespaceAnchor { }
}

namespace Xamarin.CommunityToolkit.Behaviors
{
    public class MaskedBehavior : Behavior<InputView>
    {
        public static readonly BindableProperty MaskProperty = BindableProperty.Create(nameof(Mask), typeof(string), typeof(MaskedBehavior), null,
            propertyChanged: (b, o, n) => ((MaskedBehavior)b).ApplyMask());

        InputView _view;

        public string Mask { get => (string)GetValue(MaskProperty); set => SetValue(MaskProperty, value); }
        /// <summary>
        /// The placeholder is fixed at 'X' here. The toolkit's MaskedBehavior exposes it as a
        /// bindable UnMaskedCharacter property whose default is 'X'.
        /// </summary>
        const char UnMaskedCharacter = 'X';

        protected override void OnAttachedTo(InputView bindable)
        {
            base.OnAttachedTo(bindable);
            _view = bindable;
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            bindable.PropertyChanged += OnViewPropertyChanged;
            ApplyMask();
        }

        protected override void OnDetachingFrom(InputView bindable)
        {
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            bindable.PropertyChanged -= OnViewPropertyChanged;
            _view = null;
            base.OnDetachingFrom(bindable);
        }

        void OnViewBindingContextChanged(object sender, System.EventArgs e) => BindingContext = _view?.BindingContext;

        void OnViewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(InputView.Text)) ApplyMask();
        }

        void ApplyMask()
        {
            var mask = Mask;
            var text = _view?.Text;
            if (string.IsNullOrEmpty(mask) || string.IsNullOrEmpty(text)) return;
            var raw = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
                if (i >= mask.Length || mask[i] == UnMaskedCharacter || text[i] != mask[i]) raw.Append(text[i]);
            var result = new StringBuilder();
            int r = 0;
            for (int i = 0; i < mask.Length && r < raw.Length; i++)
                result.Append(mask[i] == UnMaskedCharacter ? raw[r++] : mask[i]);
            if (result.ToString() != text) _view.Text = result.ToString();
        }
    }
}
