// Stand-in for SignaturePad.Forms: a signature pad whose strokes are set in code; its image is a blank PNG of the requested background colour.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public enum SignatureImageFormat { Png, Jpeg }

    public class ImageConstructionSettings
    {
        public Color? BackgroundColor { get; set; }
        public Color? StrokeColor { get; set; }
        public float? StrokeWidth { get; set; }
    }

    public class SignaturePadView : View
    {
        public static readonly BindableProperty StrokeColorProperty = BindableProperty.Create(nameof(StrokeColor), typeof(Color), typeof(SignaturePadView), Color.Black);
        public static readonly BindableProperty StrokeWidthProperty = BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(SignaturePadView), 2f);
        public static readonly BindableProperty CaptionTextProperty = BindableProperty.Create(nameof(CaptionText), typeof(string), typeof(SignaturePadView), "");
        public static readonly BindableProperty CaptionTextColorProperty = BindableProperty.Create(nameof(CaptionTextColor), typeof(Color), typeof(SignaturePadView), Color.Gray);
        public static readonly BindableProperty PromptTextProperty = BindableProperty.Create(nameof(PromptText), typeof(string), typeof(SignaturePadView), "");
        public static readonly BindableProperty ClearTextProperty = BindableProperty.Create(nameof(ClearText), typeof(string), typeof(SignaturePadView), "Clear");
        public static readonly BindableProperty ClearTextColorProperty = BindableProperty.Create(nameof(ClearTextColor), typeof(Color), typeof(SignaturePadView), Color.Gray);
        public static readonly BindableProperty ClearFontSizeProperty = BindableProperty.Create(nameof(ClearFontSize), typeof(double), typeof(SignaturePadView), 14d);
        public static readonly BindableProperty StrokeCompletedCommandProperty = BindableProperty.Create(nameof(StrokeCompletedCommand), typeof(ICommand), typeof(SignaturePadView));
        public static readonly BindableProperty ClearedCommandProperty = BindableProperty.Create(nameof(ClearedCommand), typeof(ICommand), typeof(SignaturePadView));

        List<Point[]> _strokes = new List<Point[]>();

        public event EventHandler StrokeCompleted;
        public event EventHandler Cleared;

        public Color StrokeColor { get => (Color)GetValue(StrokeColorProperty); set => SetValue(StrokeColorProperty, value); }
        public float StrokeWidth { get => (float)GetValue(StrokeWidthProperty); set => SetValue(StrokeWidthProperty, value); }
        public string CaptionText { get => (string)GetValue(CaptionTextProperty); set => SetValue(CaptionTextProperty, value); }
        public Color CaptionTextColor { get => (Color)GetValue(CaptionTextColorProperty); set => SetValue(CaptionTextColorProperty, value); }
        public string PromptText { get => (string)GetValue(PromptTextProperty); set => SetValue(PromptTextProperty, value); }
        public string ClearText { get => (string)GetValue(ClearTextProperty); set => SetValue(ClearTextProperty, value); }
        public Color ClearTextColor { get => (Color)GetValue(ClearTextColorProperty); set => SetValue(ClearTextColorProperty, value); }
        public double ClearFontSize { get => (double)GetValue(ClearFontSizeProperty); set => SetValue(ClearFontSizeProperty, value); }
        public ICommand StrokeCompletedCommand { get => (ICommand)GetValue(StrokeCompletedCommandProperty); set => SetValue(StrokeCompletedCommandProperty, value); }
        public ICommand ClearedCommand { get => (ICommand)GetValue(ClearedCommandProperty); set => SetValue(ClearedCommandProperty, value); }

        public bool IsBlank => _strokes.Count == 0;
        public IEnumerable<Point> Points => _strokes.SelectMany(s => s);

        public IEnumerable<IEnumerable<Point>> Strokes
        {
            get => _strokes;
            set
            {
                _strokes = value?.Select(s => s.ToArray()).Where(s => s.Length > 0).ToList() ?? new List<Point[]>();
                if (IsBlank) Clear();
                else
                {
                    StrokeCompleted?.Invoke(this, EventArgs.Empty);
                    if (StrokeCompletedCommand?.CanExecute(null) == true) StrokeCompletedCommand.Execute(null);
                }
            }
        }

        public void Clear()
        {
            _strokes = new List<Point[]>();
            Cleared?.Invoke(this, EventArgs.Empty);
            if (ClearedCommand?.CanExecute(null) == true) ClearedCommand.Execute(null);
        }

        /// <summary>
        /// The format is ignored, so Jpeg still yields PNG bytes; the size is fixed at 200 × 100,
        /// an unset BackgroundColor gives white, and StrokeColor and StrokeWidth have no effect,
        /// where the library draws the strokes in the chosen format and size.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, ImageConstructionSettings settings)
        {
            var c = settings?.BackgroundColor ?? Color.White;
            const int width = 200, height = 100;
            var raw = new byte[height * (1 + width * 4)];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    int i = y * (1 + width * 4) + 1 + x * 4;
                    raw[i] = (byte)(c.R * 255); raw[i + 1] = (byte)(c.G * 255); raw[i + 2] = (byte)(c.B * 255); raw[i + 3] = (byte)(c.A * 255);
                }
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            WriteInt(header, 0, width); WriteInt(header, 4, height);
            header[8] = 8; header[9] = 6;
            WriteChunk(png, "IHDR", header);
            var data = new MemoryStream();
            using (var z = new ZLibStream(data, CompressionLevel.Optimal, true)) z.Write(raw);
            WriteChunk(png, "IDAT", data.ToArray());
            WriteChunk(png, "IEND", Array.Empty<byte>());
            png.Position = 0;
            return Task.FromResult<Stream>(png);
        }

        static void WriteInt(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            var chunk = new byte[8 + data.Length];
            WriteInt(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++) chunk[4 + i] = (byte)type[i];
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < chunk.Length; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(chunk);
            var tail = new byte[4];
            WriteInt(tail, 0, (int)~crc);
            s.Write(tail);
        }
    }
}
