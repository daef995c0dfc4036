// Stand-in for Xamarin.Forms: NavigableElement, VisualElement, View and gesture recognizers (no renderer, no layout engine).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(VisualElement visualElement) { VisualElement = visualElement; }
        public VisualElement VisualElement { get; }
    }

    public interface IVisual { }
    public static class VisualMarker
    {
        sealed class V : IVisual { public string N; public override string ToString() => N; }
        public static IVisual Default { get; } = new V { N = "Default" };
        public static IVisual MatchParent { get; } = new V { N = "MatchParent" };
        public static IVisual Material { get; } = new V { N = "Material" };
    }

    public class NavigableElement : Element
    {
        public static readonly BindableProperty StyleProperty = BindableProperty.Create(nameof(Style), typeof(Style), typeof(NavigableElement), null,
            propertyChanged: (b, o, n) => ((Element)b).OnStyleChanged((Style)n));
        public static readonly BindableProperty NavigationProperty = BindableProperty.Create(nameof(Navigation), typeof(INavigation), typeof(NavigableElement),
            defaultValueCreator: b => new NavigationProxy((NavigableElement)b));
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public INavigation Navigation { get => (INavigation)GetValue(NavigationProperty); internal set => SetInternal(NavigationProperty, value); }
        internal override Style ExplicitStyle => Style;
    }

    public partial class VisualElement : NavigableElement, IResourcesProvider
    {
        public new static readonly BindableProperty StyleProperty = NavigableElement.StyleProperty;
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty IsEnabledProperty = BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(VisualElement), true);
        public static readonly BindableProperty OpacityProperty = BindableProperty.Create(nameof(Opacity), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty WidthRequestProperty = BindableProperty.Create(nameof(WidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty HeightRequestProperty = BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumWidthRequestProperty = BindableProperty.Create(nameof(MinimumWidthRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty MinimumHeightRequestProperty = BindableProperty.Create(nameof(MinimumHeightRequest), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(VisualElement), Color.Default);
        public static readonly BindableProperty InputTransparentProperty = BindableProperty.Create(nameof(InputTransparent), typeof(bool), typeof(VisualElement), false);
        public static readonly BindablePropertyKey IsFocusedPropertyKey = BindableProperty.CreateReadOnly("IsFocused", typeof(bool), typeof(VisualElement), false,
            propertyChanged: (b, o, n) => ((VisualElement)b).OnFocusChanged((bool)n));
        public static readonly BindableProperty ScaleProperty = BindableProperty.Create(nameof(Scale), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty ScaleYProperty = BindableProperty.Create(nameof(ScaleY), typeof(double), typeof(VisualElement), 1d);
        public static readonly BindableProperty RotationProperty = BindableProperty.Create(nameof(Rotation), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationXProperty = BindableProperty.Create(nameof(TranslationX), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty TranslationYProperty = BindableProperty.Create(nameof(TranslationY), typeof(double), typeof(VisualElement), 0d);
        public static readonly BindableProperty VisualProperty = BindableProperty.Create(nameof(Visual), typeof(IVisual), typeof(VisualElement), VisualMarker.MatchParent);
        static readonly BindablePropertyKey XPropertyKey = BindableProperty.CreateReadOnly(nameof(X), typeof(double), typeof(VisualElement), 0d);
        static readonly BindablePropertyKey YPropertyKey = BindableProperty.CreateReadOnly(nameof(Y), typeof(double), typeof(VisualElement), 0d);
        static readonly BindablePropertyKey WidthPropertyKey = BindableProperty.CreateReadOnly(nameof(Width), typeof(double), typeof(VisualElement), -1d);
        static readonly BindablePropertyKey HeightPropertyKey = BindableProperty.CreateReadOnly(nameof(Height), typeof(double), typeof(VisualElement), -1d);
        public static readonly BindableProperty XProperty = XPropertyKey.BindableProperty;
        public static readonly BindableProperty YProperty = YPropertyKey.BindableProperty;
        public static readonly BindableProperty WidthProperty = WidthPropertyKey.BindableProperty;
        public static readonly BindableProperty HeightProperty = HeightPropertyKey.BindableProperty;

        ResourceDictionary _resources;
        AttachedCollection<Behavior> _behaviors;
        TriggerCollection _triggers;

        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }
        public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty) && IsEnabledCore; set => SetValue(IsEnabledProperty, value); }
        public double Opacity { get => (double)GetValue(OpacityProperty); set => SetValue(OpacityProperty, value); }
        public double WidthRequest { get => (double)GetValue(WidthRequestProperty); set => SetValue(WidthRequestProperty, value); }
        public double HeightRequest { get => (double)GetValue(HeightRequestProperty); set => SetValue(HeightRequestProperty, value); }
        public double MinimumWidthRequest { get => (double)GetValue(MinimumWidthRequestProperty); set => SetValue(MinimumWidthRequestProperty, value); }
        public double MinimumHeightRequest { get => (double)GetValue(MinimumHeightRequestProperty); set => SetValue(MinimumHeightRequestProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public bool InputTransparent { get => (bool)GetValue(InputTransparentProperty); set => SetValue(InputTransparentProperty, value); }
        public double Scale { get => (double)GetValue(ScaleProperty); set => SetValue(ScaleProperty, value); }
        public double ScaleY { get => (double)GetValue(ScaleYProperty); set => SetValue(ScaleYProperty, value); }
        public double Rotation { get => (double)GetValue(RotationProperty); set => SetValue(RotationProperty, value); }
        public double TranslationX { get => (double)GetValue(TranslationXProperty); set => SetValue(TranslationXProperty, value); }
        public double TranslationY { get => (double)GetValue(TranslationYProperty); set => SetValue(TranslationYProperty, value); }
        public IVisual Visual { get => (IVisual)GetValue(VisualProperty); set => SetValue(VisualProperty, value); }
        public double X => (double)GetValue(XProperty);
        public double Y => (double)GetValue(YProperty);
        public double Width => (double)GetValue(WidthProperty);
        public double Height => (double)GetValue(HeightProperty);
        public Rectangle Bounds { get => new Rectangle(X, Y, Width, Height); private set => Layout(value); }

        public event EventHandler<FocusEventArgs> Focused;
        public event EventHandler<FocusEventArgs> Unfocused;

        public IList<Behavior> Behaviors => _behaviors ??= new AttachedCollection<Behavior>(this);
        public IList<TriggerBase> Triggers => _triggers ??= new TriggerCollection(this);

        bool IResourcesProvider.IsResourcesCreated => _resources != null;
        public ResourceDictionary Resources
        {
            get => _resources ??= new ResourceDictionary();
            set { var old = _resources; _resources = value; if (old != value) ResourcesReplaced(old, value); }
        }

        /// <summary>
        /// Lists the behaviors as context children, so they receive this element's binding context.
        /// Xamarin.Forms behaviors do not get it.
        /// </summary>
        internal override IEnumerable<BindableObject> ContextChildren => _behaviors ?? Enumerable.Empty<BindableObject>();

        protected virtual bool IsEnabledCore => true;
        // as in Xamarin.Forms, a button's command (set, or its CanExecute changed) sets IsEnabled to what the command allows
        internal void OnCanExecuteChanged(object s, EventArgs e) { SetValueCore(IsEnabledProperty, IsEnabledCore, false); OnPropertyChanged(nameof(IsEnabled)); }

        /// <summary>
        /// Only stores the four values. This stub raises no SizeChanged event, does not call
        /// OnSizeAllocated and lays out no children. Xamarin.Forms raises the size notifications
        /// when the bounds change.
        /// </summary>
        public void Layout(Rectangle bounds)
        {
            SetValue(XPropertyKey, bounds.X); SetValue(YPropertyKey, bounds.Y);
            SetValue(WidthPropertyKey, bounds.Width); SetValue(HeightPropertyKey, bounds.Height);
        }

        /// <summary>
        /// Sets IsFocused straight away and returns true whenever the element is enabled and
        /// visible. In Xamarin.Forms, focus is requested from the platform renderer, and the call
        /// returns false when no renderer handles the request. Nothing in this stub ever sets
        /// IsFocused back to false, so Unfocused is never raised here.
        /// </summary>
        public bool Focus()
        {
            if (!IsEnabled || !IsVisible) return false;
            SetValue(IsFocusedPropertyKey, true);
            return true;
        }

        void OnFocusChanged(bool focused)
        {
            if (focused) Focused?.Invoke(this, new FocusEventArgs(this));
            else Unfocused?.Invoke(this, new FocusEventArgs(this));
        }

    }

    public class View : VisualElement
    {
        public static readonly BindableProperty HorizontalOptionsProperty = BindableProperty.Create(nameof(HorizontalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty VerticalOptionsProperty = BindableProperty.Create(nameof(VerticalOptions), typeof(LayoutOptions), typeof(View), LayoutOptions.Fill);
        public static readonly BindableProperty MarginProperty = BindableProperty.Create(nameof(Margin), typeof(Thickness), typeof(View), default(Thickness));
        ObservableCollection<IGestureRecognizer> _gestures;

        public LayoutOptions HorizontalOptions { get => (LayoutOptions)GetValue(HorizontalOptionsProperty); set => SetValue(HorizontalOptionsProperty, value); }
        public LayoutOptions VerticalOptions { get => (LayoutOptions)GetValue(VerticalOptionsProperty); set => SetValue(VerticalOptionsProperty, value); }
        public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }

        public IList<IGestureRecognizer> GestureRecognizers
        {
            get
            {
                if (_gestures != null) return _gestures;
                _gestures = new ObservableCollection<IGestureRecognizer>();
                _gestures.CollectionChanged += (s, e) =>
                {
                    foreach (var g in (e.OldItems ?? new object[0]).OfType<Element>()) if (g.Parent == this) g.Parent = null;
                    foreach (var g in (e.NewItems ?? new object[0]).OfType<Element>()) g.Parent = this;
                };
                return _gestures;
            }
        }

        protected internal void ChildInternal(Element oldChild, Element newChild)
        {
            if (oldChild != null && oldChild.Parent == this) oldChild.Parent = null;
            if (newChild != null) newChild.Parent = this;
        }
    }

    public interface IGestureRecognizer { }

    public class GestureRecognizer : Element, IGestureRecognizer { }

    public sealed class TapGestureRecognizer : GestureRecognizer
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(TapGestureRecognizer));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(TapGestureRecognizer));
        public static readonly BindableProperty NumberOfTapsRequiredProperty = BindableProperty.Create(nameof(NumberOfTapsRequired), typeof(int), typeof(TapGestureRecognizer), 1);
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int NumberOfTapsRequired { get => (int)GetValue(NumberOfTapsRequiredProperty); set => SetValue(NumberOfTapsRequiredProperty, value); }
        public event EventHandler Tapped;
        readonly Action<View> _tappedCallback;
        public TapGestureRecognizer() { }
        [Obsolete] public TapGestureRecognizer(Action<View> tappedCallback) { _tappedCallback = tappedCallback; }

        public void SendTapped(View sender)
        {
            _tappedCallback?.Invoke(sender);
            var cmd = Command;
            if (cmd != null && cmd.CanExecute(CommandParameter)) cmd.Execute(CommandParameter);
            // Raised with EventArgs.Empty. Xamarin.Forms passes a TappedEventArgs that carries
            // CommandParameter.
            Tapped?.Invoke(sender, EventArgs.Empty);
        }
    }
}
