// Stand-in for Mono.Android: Android.Views (View, ViewGroup, Window), Android.Views.InputMethods, Android.Widget text views,
// Android.Text spans and Android.Graphics (Color, Typeface, Bitmap sizes read from PNG/JPEG headers). Nothing is drawn.
using System;
using System.Buffers.Binary;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;

namespace Android.OS
{
    public class Binder : Java.Lang.Object, IBinder { }
}

namespace Android.Views
{
    public enum GravityFlags { NoGravity = 0, CenterHorizontal = 1, Left = 3, Right = 5, CenterVertical = 16, Center = 17, Top = 48, Bottom = 80, Start = 8388611, End = 8388613 }

    public enum DescendantFocusability { BeforeDescendants = 131072, AfterDescendants = 262144, BlockDescendants = 393216 }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }
        public Context Context { get; }
        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public Android.Graphics.Drawables.Drawable Background { get; set; }
        public bool FocusableInTouchMode { get; set; }
        /// <summary>
        /// This is always a new Binder, even for a view in no window; Android's getWindowToken
        /// gives null until the view is attached.
        /// </summary>
        public IBinder WindowToken { get; } = new Binder();
        public event EventHandler Click;

        public void SetPadding(int left, int top, int right, int bottom) { PaddingLeft = left; PaddingTop = top; PaddingRight = right; PaddingBottom = bottom; }
        public void SetBackgroundColor(Color color) => Background = new Android.Graphics.Drawables.ColorDrawable(color);
        public bool PerformClick() { Click?.Invoke(this, EventArgs.Empty); return Click != null; }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }
        public DescendantFocusability DescendantFocusability { get; set; } = DescendantFocusability.BeforeDescendants;
        public System.Collections.Generic.List<View> Children { get; } = new System.Collections.Generic.List<View>();
        /// <summary>
        /// There is no parent check here, unlike Android's addView, which throws
        /// IllegalStateException for a child that already has a parent.
        /// </summary>
        public void AddView(View child) { child.LayoutParameters ??= new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent); Children.Add(child); }
        public void RemoveView(View child) => Children.Remove(child);

        public class LayoutParams : Java.Lang.Object
        {
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }
            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }
    }

    public class Window : Java.Lang.Object
    {
        public View DecorView { get; } = new View(Android.App.Application.Context);
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        static readonly InputMethodManager Instance = new InputMethodManager();
        public static InputMethodManager FromContext(Context context) => Instance;
        /// <summary>
        /// This returns true for any non-null token; Android returns false when no keyboard was
        /// shown to hide.
        /// </summary>
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
    }
}

namespace Android.Widget
{
    public class TextView : Android.Views.View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; } = "";
        public string Hint { get; set; }
        public Typeface Typeface { get; set; }
        public float TextSize { get; set; } = 14;
        public Android.Views.GravityFlags Gravity { get; set; } = Android.Views.GravityFlags.Top | Android.Views.GravityFlags.Start;
        public Color CurrentTextColor { get; private set; } = Color.Black;
        public Color CurrentHintTextColor { get; private set; } = Color.Gray;
        public bool AllCaps { get; private set; }
        public void SetTextColor(Color color) => CurrentTextColor = color;
        public void SetHintTextColor(Color color) => CurrentHintTextColor = color;
        public void SetAllCaps(bool allCaps) => AllCaps = allCaps;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { Gravity = Android.Views.GravityFlags.Center; SetAllCaps(true); }
    }
}

namespace Android.Text
{
    public enum SpanTypes { InclusiveExclusive = 17, InclusiveInclusive = 18, ExclusiveExclusive = 33, ExclusiveInclusive = 34 }

    public class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
    {
        readonly string _text;
        public SpannableString(string source) { _text = source ?? throw new ArgumentNullException(nameof(source)); }
        public int Length() => _text.Length;
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            // Only the range is checked; the span itself is dropped, whereas Android's
            // SpannableString keeps it for drawing and lookup.
            if (start < 0 || end > _text.Length || start > end) throw new IndexOutOfRangeException($"span {start}..{end} of {_text.Length}");
        }
        public override string ToString() => _text;
    }
}

namespace Android.Text.Style
{
    public class ForegroundColorSpan : Java.Lang.Object
    {
        public ForegroundColorSpan(Color color) { ForegroundColor = color; }
        public Color ForegroundColor { get; }
    }
}

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a) { R = (byte)r; G = (byte)g; B = (byte)b; A = (byte)a; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }
        public static Color Black => new Color(0, 0, 0, 255);
        public static Color Gray => new Color(0x88, 0x88, 0x88, 255);
        public static Color Transparent => new Color(0, 0, 0, 0);
        public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
    }

    public class Typeface : Java.Lang.Object
    {
        Typeface(string assetPath) { AssetPath = assetPath; }
        public string AssetPath { get; }
        /// <summary>
        /// Any path gives a Typeface here; Android throws a RuntimeException when the font asset is
        /// missing or unreadable.
        /// </summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface(path);
    }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height) { Width = width; Height = height; }
        public int Width { get; }
        public int Height { get; }
    }

    public static class BitmapFactory
    {
        public class Options : Java.Lang.Object
        {
            public bool InJustDecodeBounds { get; set; }
            public int InSampleSize { get; set; }
            public int OutWidth { get; set; }
            public int OutHeight { get; set; }
        }

        public static Task<Bitmap> DecodeByteArrayAsync(byte[] data, int offset, int length, Options opts) => Task.FromResult(DecodeByteArray(data, offset, length, opts));

        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts)
        {
            var (w, h) = ImageSize(new ReadOnlySpan<byte>(data, offset, length));
            if (opts != null) { opts.OutWidth = w; opts.OutHeight = h; }
            if (w <= 0 || opts?.InJustDecodeBounds == true) return null;
            // Any sample size divides directly, so 300x200 with InSampleSize 3 gives 100x66 here;
            // Android rounds the sample down to a power of two and gives 150x100.
            var sample = Math.Max(1, opts?.InSampleSize ?? 1);
            return new Bitmap(Math.Max(1, w / sample), Math.Max(1, h / sample));
        }

        /// <summary>
        /// Only PNG and JPEG headers are read, so GIF, WebP or BMP data yields -1 sizes and null,
        /// though Android decodes those formats.
        /// </summary>
        static (int, int) ImageSize(ReadOnlySpan<byte> d)
        {
            if (d.Length >= 24 && d[0] == 0x89 && d[1] == (byte)'P' && d[2] == (byte)'N' && d[3] == (byte)'G')
                return (BinaryPrimitives.ReadInt32BigEndian(d.Slice(16)), BinaryPrimitives.ReadInt32BigEndian(d.Slice(20)));
            if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return (-1, -1);
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) return (-1, -1);
                var marker = d[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    return (BinaryPrimitives.ReadUInt16BigEndian(d.Slice(i + 7)), BinaryPrimitives.ReadUInt16BigEndian(d.Slice(i + 5)));
                i += 2 + BinaryPrimitives.ReadUInt16BigEndian(d.Slice(i + 2));
            }
            return (-1, -1);
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; }
    }
}
