// Stand-in for Xamarin.Forms.Platform.Android: Forms.Init, FormsAppCompatActivity (LoadApplication runs the app), renderers that
// create a plain native control for their element (SetElement), PlatformEffect and Color.ToAndroid. Nothing is drawn.
using System;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Widget;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using AColor = Android.Graphics.Color;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static Context Context { get; private set; }
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// This only stores the context and sets the flag; the real Init also sets up the platform
        /// services that Forms needs.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsEditText : EditText
    {
        public FormsEditText(Context context) : base(context) { }
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        protected void LoadApplication(Application application)
        {
            if (!Forms.IsInitialized) throw new InvalidOperationException("Call Forms.Init() before LoadApplication()");
            Application.Current = application ?? throw new ArgumentNullException(nameof(application));
            // No renderer or native view is built for MainPage here, so the page tree lives only
            // in Application.Current.
            application.SendStart();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }
        void SetElement(VisualElement element);
    }

    public class ViewRenderer<TView, TNativeView> : AViewGroup, IVisualElementRenderer where TView : View where TNativeView : AView
    {
        public ViewRenderer(Context context) : base(context) { }
        public TView Element { get; private set; }
        public TNativeView Control { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;

        public void SetElement(VisualElement element)
        {
            var old = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, Element));
        }

        protected virtual TNativeView CreateNativeControl() => default;

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.NewElement != null && Control == null && CreateNativeControl() is TNativeView control) SetNativeControl(control);
        }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null) RemoveView(Control);
            Control = control;
            AddView(control);
        }
    }

    public abstract class EntryRendererBase<TControl> : ViewRenderer<Entry, TControl> where TControl : EditText
    {
        protected EntryRendererBase(Context context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Text and Placeholder are copied once, when the element is set, so later changes to
            // the Entry don't reach the control; Xamarin.Forms renderers follow PropertyChanged.
            if (e.NewElement != null && Control != null) { Control.Text = e.NewElement.Text ?? ""; Control.Hint = e.NewElement.Placeholder; }
        }
    }

    public class EntryRenderer : EntryRendererBase<FormsEditText>
    {
        public EntryRenderer(Context context) : base(context) { }
        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    public abstract class EditorRendererBase<TControl> : ViewRenderer<Editor, TControl> where TControl : EditText
    {
        protected EditorRendererBase(Context context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);
            // As for Entry, the values are copied once, with no PropertyChanged updates.
            if (e.NewElement != null && Control != null) { Control.Text = e.NewElement.Text ?? ""; Control.Hint = e.NewElement.Placeholder; }
        }
    }

    public class EditorRenderer : EditorRendererBase<FormsEditText>
    {
        public EditorRenderer(Context context) : base(context) { }
        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    public class ButtonRenderer : ViewRenderer<Button, global::Android.Widget.Button>
    {
        public ButtonRenderer(Context context) : base(context) { }
        protected override global::Android.Widget.Button CreateNativeControl() => new global::Android.Widget.Button(Context);
        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            // The text is copied once, with no PropertyChanged updates.
            if (e.NewElement != null && Control != null) Control.Text = e.NewElement.Text ?? "";
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context) { }
        protected override TextView CreateNativeControl() => new TextView(Context);
        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            // The text is copied once and FormattedText is ignored, while the real LabelRenderer
            // shows its spans.
            if (e.NewElement != null && Control != null) Control.Text = e.NewElement.Text ?? "";
        }
    }

    public abstract class PlatformEffect : PlatformEffect<AViewGroup, AView> { }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self) =>
            new AColor((int)Math.Round(self.R * 255), (int)Math.Round(self.G * 255), (int)Math.Round(self.B * 255), (int)Math.Round(self.A * 255));
    }
}
