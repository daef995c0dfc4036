// Stand-in for Xamarin.Forms: controls (Label/Span/FormattedString, Button, ImageButton, InputView/Entry/Editor/SearchBar, Picker,
// DatePicker, TimePicker, Switch, Slider, Image, BoxView, WebView) and their event args.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(string oldTextValue, string newTextValue) { OldTextValue = oldTextValue; NewTextValue = newTextValue; }
        public string OldTextValue { get; }
        public string NewTextValue { get; }
    }
    public class ToggledEventArgs : EventArgs { public ToggledEventArgs(bool value) { Value = value; } public bool Value { get; } }
    /// <summary>
    /// DateChangedEventArgs carries no dates in this stub. The Xamarin.Forms class has OldDate and
    /// NewDate, which its constructor sets.
    /// </summary>
    public class DateChangedEventArgs : EventArgs { }
    /// <summary>
    /// This stub's WebNavigatingEventArgs holds only Url. The Xamarin.Forms class also carries the
    /// navigation event, the source and a settable Cancel flag that lets a handler stop the
    /// navigation.
    /// </summary>
    public class WebNavigatingEventArgs : EventArgs
    {
        public WebNavigatingEventArgs(string url) { Url = url; }
        public string Url { get; }
    }

    internal static class P
    {
        internal static BindableProperty Create<TOwner>(string name, Type type, object def = null, BindingMode mode = BindingMode.OneWay, BindableProperty.BindingPropertyChangedDelegate changed = null)
            => BindableProperty.Create(name, type, typeof(TOwner), def, mode, propertyChanged: changed);
    }

    [ContentProperty(nameof(Text))]
    public class Label : View
    {
        public static readonly BindableProperty TextProperty = P.Create<Label>(nameof(Text), typeof(string));
        public static readonly BindableProperty FormattedTextProperty = P.Create<Label>(nameof(FormattedText), typeof(FormattedString), null, BindingMode.OneWay,
            (b, o, n) => ((Label)b).ChildInternal((Element)o, (Element)n));
        public static readonly BindableProperty TextColorProperty = P.Create<Label>(nameof(TextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty FontSizeProperty = P.Create<Label>(nameof(FontSize), typeof(double), 14d);
        public static readonly BindableProperty FontFamilyProperty = P.Create<Label>(nameof(FontFamily), typeof(string));
        public static readonly BindableProperty FontAttributesProperty = P.Create<Label>(nameof(FontAttributes), typeof(FontAttributes), FontAttributes.None);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = P.Create<Label>(nameof(HorizontalTextAlignment), typeof(TextAlignment), TextAlignment.Start);
        public static readonly BindableProperty VerticalTextAlignmentProperty = P.Create<Label>(nameof(VerticalTextAlignment), typeof(TextAlignment), TextAlignment.Start);
        public static readonly BindableProperty LineBreakModeProperty = P.Create<Label>(nameof(LineBreakMode), typeof(LineBreakMode), LineBreakMode.WordWrap);
        public static readonly BindableProperty MaxLinesProperty = P.Create<Label>(nameof(MaxLines), typeof(int), -1);
        public static readonly BindableProperty TextTransformProperty = P.Create<Label>(nameof(TextTransform), typeof(TextTransform), TextTransform.Default);
        public static readonly BindableProperty TextTypeProperty = P.Create<Label>(nameof(TextType), typeof(TextType), TextType.Text);
        public static readonly BindableProperty TextDecorationsProperty = P.Create<Label>(nameof(TextDecorations), typeof(TextDecorations), TextDecorations.None);
        public static readonly BindableProperty PaddingProperty = P.Create<Label>(nameof(Padding), typeof(Thickness), default(Thickness));
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public int MaxLines { get => (int)GetValue(MaxLinesProperty); set => SetValue(MaxLinesProperty, value); }
        public TextTransform TextTransform { get => (TextTransform)GetValue(TextTransformProperty); set => SetValue(TextTransformProperty, value); }
        public TextType TextType { get => (TextType)GetValue(TextTypeProperty); set => SetValue(TextTypeProperty, value); }
        public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    }

    public class GestureElement : Element
    {
        readonly ElementCollection<GestureRecognizer> _gestures;
        readonly ObservableCollection<IGestureRecognizer> _view = new ObservableCollection<IGestureRecognizer>();
        public GestureElement()
        {
            _gestures = new ElementCollection<GestureRecognizer>(this);
            _view.CollectionChanged += (s, e) =>
            {
                foreach (var g in (e.OldItems ?? new object[0]).OfType<GestureRecognizer>()) _gestures.Remove(g);
                foreach (var g in (e.NewItems ?? new object[0]).OfType<GestureRecognizer>()) _gestures.Add(g);
            };
        }
        public IList<IGestureRecognizer> GestureRecognizers => _view;
    }

    [ContentProperty(nameof(Text))]
    public class Span : GestureElement
    {
        public static readonly BindableProperty StyleProperty = P.Create<Span>(nameof(Style), typeof(Style), null, BindingMode.OneWay, (b, o, n) => ((Element)b).OnStyleChanged((Style)n));
        public static readonly BindableProperty TextProperty = P.Create<Span>(nameof(Text), typeof(string), "");
        public static readonly BindableProperty TextColorProperty = P.Create<Span>(nameof(TextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty BackgroundColorProperty = P.Create<Span>(nameof(BackgroundColor), typeof(Color), Color.Default);
        public static readonly BindableProperty FontSizeProperty = P.Create<Span>(nameof(FontSize), typeof(double), -1d);
        public static readonly BindableProperty FontFamilyProperty = P.Create<Span>(nameof(FontFamily), typeof(string));
        public static readonly BindableProperty FontAttributesProperty = P.Create<Span>(nameof(FontAttributes), typeof(FontAttributes), FontAttributes.None);
        public static readonly BindableProperty TextDecorationsProperty = P.Create<Span>(nameof(TextDecorations), typeof(TextDecorations), TextDecorations.None);
        public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public TextDecorations TextDecorations { get => (TextDecorations)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
        internal override Style ExplicitStyle => Style;
    }

    [ContentProperty(nameof(Spans))]
    public class FormattedString : Element
    {
        readonly ElementCollection<Span> _spans;
        public FormattedString()
        {
            _spans = new ElementCollection<Span>(this);
            _spans.CollectionChanged += (s, e) =>
            {
                foreach (Span x in e.OldItems ?? new Span[0]) x.PropertyChanged -= OnSpanChanged;
                foreach (Span x in e.NewItems ?? new Span[0]) x.PropertyChanged += OnSpanChanged;
                OnPropertyChanged(nameof(Spans));
            };
        }
        void OnSpanChanged(object s, System.ComponentModel.PropertyChangedEventArgs e) => OnPropertyChanged(nameof(Spans));
        public IList<Span> Spans => _spans;
        public static implicit operator FormattedString(string text) => new FormattedString { Spans = { new Span { Text = text } } };
        public static explicit operator string(FormattedString formatted) => formatted?.ToString();
        public override string ToString() => string.Concat(Spans.Select(s => s.Text));
    }

    internal static class ButtonElement
    {
        internal static BindableProperty Command<T>() => P.Create<T>(nameof(Button.Command), typeof(ICommand), null, BindingMode.OneWay, (b, o, n) =>
        {
            var x = (VisualElement)b;
            if (o is ICommand oc) oc.CanExecuteChanged -= x.OnCanExecuteChanged;
            if (n is ICommand nc) nc.CanExecuteChanged += x.OnCanExecuteChanged;
            x.OnCanExecuteChanged(null, null);
        });
        internal static BindableProperty CommandParameter<T>()
            => P.Create<T>(nameof(Button.CommandParameter), typeof(object), null, BindingMode.OneWay, (b, o, n) => ((VisualElement)b).OnCanExecuteChanged(null, null));
        internal static void SendClicked(VisualElement x, ICommand command, object parameter, EventHandler clicked)
        {
            if (!x.IsEnabled) return;
            command?.Execute(parameter);
            clicked?.Invoke(x, EventArgs.Empty);
        }
    }

    public class Button : View
    {
        public static readonly BindableProperty TextProperty = P.Create<Button>(nameof(Text), typeof(string));
        public static readonly BindableProperty TextColorProperty = P.Create<Button>(nameof(TextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty FontSizeProperty = P.Create<Button>(nameof(FontSize), typeof(double), 14d);
        public static readonly BindableProperty FontFamilyProperty = P.Create<Button>(nameof(FontFamily), typeof(string));
        public static readonly BindableProperty FontAttributesProperty = P.Create<Button>(nameof(FontAttributes), typeof(FontAttributes), FontAttributes.None);
        public static readonly BindableProperty CommandProperty = ButtonElement.Command<Button>();
        public static readonly BindableProperty CommandParameterProperty = ButtonElement.CommandParameter<Button>();
        public static readonly BindableProperty ImageSourceProperty = P.Create<Button>(nameof(ImageSource), typeof(ImageSource));
        public static readonly BindableProperty CornerRadiusProperty = P.Create<Button>(nameof(CornerRadius), typeof(int), -1);
        public static readonly BindableProperty BorderColorProperty = P.Create<Button>(nameof(BorderColor), typeof(Color), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = P.Create<Button>(nameof(BorderWidth), typeof(double), -1d);
        public static readonly BindableProperty PaddingProperty = P.Create<Button>(nameof(Padding), typeof(Thickness), default(Thickness));
        public static readonly BindableProperty TextTransformProperty = P.Create<Button>(nameof(TextTransform), typeof(TextTransform), TextTransform.Default);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public TextTransform TextTransform { get => (TextTransform)GetValue(TextTransformProperty); set => SetValue(TextTransformProperty, value); }
        public event EventHandler Clicked;
        protected override bool IsEnabledCore => Command?.CanExecute(CommandParameter) ?? true;
        public void SendClicked() => ButtonElement.SendClicked(this, Command, CommandParameter, Clicked);
    }

    public class ImageButton : View
    {
        public static readonly BindableProperty SourceProperty = P.Create<ImageButton>(nameof(Source), typeof(ImageSource));
        public static readonly BindableProperty AspectProperty = P.Create<ImageButton>(nameof(Aspect), typeof(Aspect), Aspect.AspectFit);
        public static readonly BindableProperty CommandProperty = ButtonElement.Command<ImageButton>();
        public static readonly BindableProperty CommandParameterProperty = ButtonElement.CommandParameter<ImageButton>();
        public static readonly BindableProperty CornerRadiusProperty = P.Create<ImageButton>(nameof(CornerRadius), typeof(int), 0);
        public static readonly BindableProperty BorderColorProperty = P.Create<ImageButton>(nameof(BorderColor), typeof(Color), Color.Default);
        public static readonly BindableProperty BorderWidthProperty = P.Create<ImageButton>(nameof(BorderWidth), typeof(double), -1d);
        public static readonly BindableProperty PaddingProperty = P.Create<ImageButton>(nameof(Padding), typeof(Thickness), default(Thickness));
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }
        public int CornerRadius { get => (int)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
        public event EventHandler Clicked;
        protected override bool IsEnabledCore => Command?.CanExecute(CommandParameter) ?? true;
        public void SendClicked() => ButtonElement.SendClicked(this, Command, CommandParameter, Clicked);
    }

    public class InputView : View
    {
        public static readonly BindableProperty TextProperty = P.Create<InputView>(nameof(Text), typeof(string), null, BindingMode.TwoWay,
            (b, o, n) => ((InputView)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)));
        public static readonly BindableProperty KeyboardProperty = P.Create<InputView>(nameof(Keyboard), typeof(Keyboard), Keyboard.Default);
        public static readonly BindableProperty IsSpellCheckEnabledProperty = P.Create<InputView>(nameof(IsSpellCheckEnabled), typeof(bool), true);
        public static readonly BindableProperty IsTextPredictionEnabledProperty = P.Create<InputView>(nameof(IsTextPredictionEnabled), typeof(bool), true);
        public static readonly BindableProperty MaxLengthProperty = P.Create<InputView>(nameof(MaxLength), typeof(int), int.MaxValue);
        public static readonly BindableProperty PlaceholderProperty = P.Create<InputView>(nameof(Placeholder), typeof(string));
        public static readonly BindableProperty PlaceholderColorProperty = P.Create<InputView>(nameof(PlaceholderColor), typeof(Color), Color.Default);
        public static readonly BindableProperty TextColorProperty = P.Create<InputView>(nameof(TextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty TextTransformProperty = P.Create<InputView>(nameof(TextTransform), typeof(TextTransform), TextTransform.Default);
        public static readonly BindableProperty FontSizeProperty = P.Create<InputView>(nameof(FontSize), typeof(double), 14d);
        public static readonly BindableProperty FontFamilyProperty = P.Create<InputView>(nameof(FontFamily), typeof(string));
        public static readonly BindableProperty FontAttributesProperty = P.Create<InputView>(nameof(FontAttributes), typeof(FontAttributes), FontAttributes.None);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = P.Create<InputView>(nameof(HorizontalTextAlignment), typeof(TextAlignment), TextAlignment.Start);
        public static readonly BindableProperty VerticalTextAlignmentProperty = P.Create<InputView>(nameof(VerticalTextAlignment), typeof(TextAlignment), TextAlignment.Center);
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }
        public bool IsSpellCheckEnabled { get => (bool)GetValue(IsSpellCheckEnabledProperty); set => SetValue(IsSpellCheckEnabledProperty, value); }
        public bool IsTextPredictionEnabled { get => (bool)GetValue(IsTextPredictionEnabledProperty); set => SetValue(IsTextPredictionEnabledProperty, value); }
        public int MaxLength { get => (int)GetValue(MaxLengthProperty); set => SetValue(MaxLengthProperty, value); }
        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }
        public Color PlaceholderColor { get => (Color)GetValue(PlaceholderColorProperty); set => SetValue(PlaceholderColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public TextTransform TextTransform { get => (TextTransform)GetValue(TextTransformProperty); set => SetValue(TextTransformProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public event EventHandler<TextChangedEventArgs> TextChanged;
    }

    public class Entry : InputView
    {
        public static readonly BindableProperty ReturnTypeProperty = P.Create<Entry>(nameof(ReturnType), typeof(ReturnType), ReturnType.Default);
        public static readonly BindableProperty IsPasswordProperty = P.Create<Entry>(nameof(IsPassword), typeof(bool), false);
        /// <summary>
        /// CursorPosition and SelectionLength accept any int here, negatives included.
        /// Xamarin.Forms validates both as non-negative and throws ArgumentException otherwise.
        /// </summary>
        public static readonly BindableProperty CursorPositionProperty = P.Create<Entry>(nameof(CursorPosition), typeof(int), 0);
        public static readonly BindableProperty SelectionLengthProperty = P.Create<Entry>(nameof(SelectionLength), typeof(int), 0);
        public ReturnType ReturnType { get => (ReturnType)GetValue(ReturnTypeProperty); set => SetValue(ReturnTypeProperty, value); }
        public bool IsPassword { get => (bool)GetValue(IsPasswordProperty); set => SetValue(IsPasswordProperty, value); }
        public int CursorPosition { get => (int)GetValue(CursorPositionProperty); set => SetValue(CursorPositionProperty, value); }
        public int SelectionLength { get => (int)GetValue(SelectionLengthProperty); set => SetValue(SelectionLengthProperty, value); }
        public event EventHandler Completed;

        /// <summary>
        /// This raises only Completed. Xamarin.Forms Entry also runs its ReturnCommand with
        /// ReturnCommandParameter when the entry completes.
        /// </summary>
        public void SendCompleted() { if (IsEnabled) Completed?.Invoke(this, EventArgs.Empty); }
    }

    public class Editor : InputView
    {
        public static readonly BindableProperty AutoSizeProperty = P.Create<Editor>(nameof(AutoSize), typeof(EditorAutoSizeOption), EditorAutoSizeOption.Disabled);
        public EditorAutoSizeOption AutoSize { get => (EditorAutoSizeOption)GetValue(AutoSizeProperty); set => SetValue(AutoSizeProperty, value); }
        public event EventHandler Completed;
        public void SendCompleted() { if (IsEnabled) Completed?.Invoke(this, EventArgs.Empty); }
    }

    public class SearchBar : InputView
    {
        public static readonly BindableProperty SearchCommandProperty = P.Create<SearchBar>(nameof(SearchCommand), typeof(ICommand));
        public static readonly BindableProperty CancelButtonColorProperty = P.Create<SearchBar>(nameof(CancelButtonColor), typeof(Color), Color.Default);
        public ICommand SearchCommand { get => (ICommand)GetValue(SearchCommandProperty); set => SetValue(SearchCommandProperty, value); }
        public Color CancelButtonColor { get => (Color)GetValue(CancelButtonColorProperty); set => SetValue(CancelButtonColorProperty, value); }
        public event EventHandler SearchButtonPressed;

        /// <summary>
        /// SearchCommand is checked and executed with a null parameter. Xamarin.Forms SearchBar
        /// passes its SearchCommandParameter to both CanExecute and Execute.
        /// </summary>
        public void OnSearchButtonPressed()
        {
            var cmd = SearchCommand;
            if (cmd != null && !cmd.CanExecute(null)) return;
            cmd?.Execute(null);
            SearchButtonPressed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Picker : View
    {
        public static readonly BindableProperty TitleProperty = P.Create<Picker>(nameof(Title), typeof(string));
        public static readonly BindableProperty TitleColorProperty = P.Create<Picker>(nameof(TitleColor), typeof(Color), Color.Default);
        public static readonly BindableProperty TextColorProperty = P.Create<Picker>(nameof(TextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty FontSizeProperty = P.Create<Picker>(nameof(FontSize), typeof(double), 14d);
        public static readonly BindableProperty FontFamilyProperty = P.Create<Picker>(nameof(FontFamily), typeof(string));
        public static readonly BindableProperty FontAttributesProperty = P.Create<Picker>(nameof(FontAttributes), typeof(FontAttributes), FontAttributes.None);
        public static readonly BindableProperty HorizontalTextAlignmentProperty = P.Create<Picker>(nameof(HorizontalTextAlignment), typeof(TextAlignment), TextAlignment.Start);
        public static readonly BindableProperty VerticalTextAlignmentProperty = P.Create<Picker>(nameof(VerticalTextAlignment), typeof(TextAlignment), TextAlignment.Center);
        public static readonly BindableProperty ItemsSourceProperty = P.Create<Picker>(nameof(ItemsSource), typeof(IList), null, BindingMode.OneWay,
            (b, o, n) => ((Picker)b).OnItemsSourceChanged((IList)o, (IList)n));
        /// <summary>
        /// SelectedIndex has no coercion here, so setting it directly to 7 with three items keeps 7
        /// and selects null. Xamarin.Forms coerces it into the range -1 to Items.Count - 1. Clamp
        /// in this stub only lowers a too-high index after a collection change.
        /// </summary>
        public static readonly BindableProperty SelectedIndexProperty = P.Create<Picker>(nameof(SelectedIndex), typeof(int), -1, BindingMode.TwoWay,
            (b, o, n) => ((Picker)b).OnSelectedIndexChanged());
        public static readonly BindableProperty SelectedItemProperty = P.Create<Picker>(nameof(SelectedItem), typeof(object), null, BindingMode.TwoWay,
            (b, o, n) => ((Picker)b).OnSelectedItemChanged(n));
        /// <summary>
        /// Items stays writable while ItemsSource is set, and the next ResetItems overwrites any
        /// such edits. Xamarin.Forms locks Items in that state and throws InvalidOperationException
        /// on changes.
        /// </summary>
        readonly ObservableCollection<string> _items = new ObservableCollection<string>();
        BindingBase _display;
        bool _syncing;

        public Picker() { _items.CollectionChanged += (s, e) => { if (ItemsSource == null) Clamp(); }; }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public Color TitleColor { get => (Color)GetValue(TitleColorProperty); set => SetValue(TitleColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public TextAlignment HorizontalTextAlignment { get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty); set => SetValue(HorizontalTextAlignmentProperty, value); }
        public TextAlignment VerticalTextAlignment { get => (TextAlignment)GetValue(VerticalTextAlignmentProperty); set => SetValue(VerticalTextAlignmentProperty, value); }
        public IList<string> Items => _items;
        public IList ItemsSource { get => (IList)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public BindingBase ItemDisplayBinding { get => _display; set { if (_display == value) return; _display = value; ResetItems(); } }
        public event EventHandler SelectedIndexChanged;

        void OnItemsSourceChanged(IList o, IList n)
        {
            if (o is INotifyCollectionChanged oc) oc.CollectionChanged -= OnSourceCollectionChanged;
            if (n is INotifyCollectionChanged nc) nc.CollectionChanged += OnSourceCollectionChanged;
            ResetItems();
        }

        void OnSourceCollectionChanged(object s, NotifyCollectionChangedEventArgs e) => ResetItems();

        void ResetItems()
        {
            // When ItemsSource becomes null this returns at once, so Items keeps the strings built
            // from the old source. Xamarin.Forms clears Items in that case.
            if (ItemsSource == null) return;
            _syncing = true;
            try { _items.Clear(); foreach (var i in ItemsSource) _items.Add(BindingEvaluator.Evaluate(_display, i)?.ToString() ?? i?.ToString()); }
            finally { _syncing = false; }
            int idx = SelectedItem != null ? ItemsSource.IndexOf(SelectedItem) : -1;
            if (idx >= 0) SetInternal(SelectedIndexProperty, idx); else Clamp();
        }

        void Clamp()
        {
            int count = ItemsSource?.Count ?? _items.Count;
            int idx = SelectedIndex >= count ? count - 1 : SelectedIndex;
            if (idx != SelectedIndex) SetInternal(SelectedIndexProperty, idx); else OnSelectedIndexChanged();
        }

        void OnSelectedIndexChanged()
        {
            if (_syncing) return;
            int i = SelectedIndex;
            object item = ItemsSource != null ? (i >= 0 && i < ItemsSource.Count ? ItemsSource[i] : null) : (i >= 0 && i < _items.Count ? _items[i] : null);
            _syncing = true;
            try { SetInternal(SelectedItemProperty, item); }
            finally { _syncing = false; }
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnSelectedItemChanged(object item)
        {
            if (_syncing) return;
            int idx = ItemsSource != null ? ItemsSource.IndexOf(item) : (item is string s ? _items.IndexOf(s) : -1);
            _syncing = true;
            try { SetInternal(SelectedIndexProperty, idx); }
            finally { _syncing = false; }
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    internal sealed class BindingEvaluator : BindableObject
    {
        static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(object), typeof(BindingEvaluator));
        internal static object Evaluate(BindingBase binding, object source)
        {
            if (binding == null) return source;
            var e = new BindingEvaluator { BindingContext = source };
            e.SetBinding(ValueProperty, binding);
            var v = e.GetValue(ValueProperty);
            e.RemoveBinding(ValueProperty);
            return v;
        }
    }

    public class DatePicker : View
    {
        public static readonly BindableProperty FormatProperty = P.Create<DatePicker>(nameof(Format), typeof(string), "d");
        /// <summary>
        /// The clamp runs only when Date itself is set. Changing MinimumDate or MaximumDate later
        /// leaves an out-of-range Date as it is, while Xamarin.Forms moves Date into the new range.
        /// DateSelected gets args with no dates here.
        /// </summary>
        public static readonly BindableProperty DateProperty = BindableProperty.Create(nameof(Date), typeof(DateTime), typeof(DatePicker), default(DateTime), BindingMode.TwoWay,
            coerceValue: (b, v) => ((DatePicker)b).Clamp(((DateTime)v).Date), propertyChanged: (b, o, n) => ((DatePicker)b).DateSelected?.Invoke(b, new DateChangedEventArgs()),
            defaultValueCreator: b => DateTime.Today);
        public static readonly BindableProperty MinimumDateProperty = P.Create<DatePicker>(nameof(MinimumDate), typeof(DateTime), new DateTime(1900, 1, 1));
        public static readonly BindableProperty MaximumDateProperty = P.Create<DatePicker>(nameof(MaximumDate), typeof(DateTime), new DateTime(2100, 12, 31));
        public static readonly BindableProperty TextColorProperty = P.Create<DatePicker>(nameof(TextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty FontSizeProperty = P.Create<DatePicker>(nameof(FontSize), typeof(double), 14d);
        public static readonly BindableProperty FontFamilyProperty = P.Create<DatePicker>(nameof(FontFamily), typeof(string));
        public static readonly BindableProperty FontAttributesProperty = P.Create<DatePicker>(nameof(FontAttributes), typeof(FontAttributes), FontAttributes.None);
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public DateTime Date { get => (DateTime)GetValue(DateProperty); set => SetValue(DateProperty, value); }
        public DateTime MinimumDate { get => (DateTime)GetValue(MinimumDateProperty); set => SetValue(MinimumDateProperty, value); }
        public DateTime MaximumDate { get => (DateTime)GetValue(MaximumDateProperty); set => SetValue(MaximumDateProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
        public event EventHandler<DateChangedEventArgs> DateSelected;
        DateTime Clamp(DateTime d) => d < MinimumDate ? MinimumDate : d > MaximumDate ? MaximumDate : d;
    }

    public class TimePicker : View
    {
        public static readonly BindableProperty FormatProperty = P.Create<TimePicker>(nameof(Format), typeof(string), "t");
        /// <summary>
        /// Time accepts any TimeSpan here. Xamarin.Forms rejects negative values and values of 24
        /// hours or more with ArgumentException.
        /// </summary>
        public static readonly BindableProperty TimeProperty = P.Create<TimePicker>(nameof(Time), typeof(TimeSpan), TimeSpan.Zero, BindingMode.TwoWay);
        public static readonly BindableProperty TextColorProperty = P.Create<TimePicker>(nameof(TextColor), typeof(Color), Color.Default);
        public static readonly BindableProperty FontSizeProperty = P.Create<TimePicker>(nameof(FontSize), typeof(double), 14d);
        public static readonly BindableProperty FontFamilyProperty = P.Create<TimePicker>(nameof(FontFamily), typeof(string));
        public static readonly BindableProperty FontAttributesProperty = P.Create<TimePicker>(nameof(FontAttributes), typeof(FontAttributes), FontAttributes.None);
        public string Format { get => (string)GetValue(FormatProperty); set => SetValue(FormatProperty, value); }
        public TimeSpan Time { get => (TimeSpan)GetValue(TimeProperty); set => SetValue(TimeProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string FontFamily { get => (string)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
        public FontAttributes FontAttributes { get => (FontAttributes)GetValue(FontAttributesProperty); set => SetValue(FontAttributesProperty, value); }
    }

    public class Switch : View
    {
        public static readonly BindableProperty IsToggledProperty = P.Create<Switch>(nameof(IsToggled), typeof(bool), false, BindingMode.TwoWay,
            (b, o, n) => ((Switch)b).Toggled?.Invoke(b, new ToggledEventArgs((bool)n)));
        public static readonly BindableProperty OnColorProperty = P.Create<Switch>(nameof(OnColor), typeof(Color), Color.Default);
        public static readonly BindableProperty ThumbColorProperty = P.Create<Switch>(nameof(ThumbColor), typeof(Color), Color.Default);
        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
        public Color OnColor { get => (Color)GetValue(OnColorProperty); set => SetValue(OnColorProperty, value); }
        public Color ThumbColor { get => (Color)GetValue(ThumbColorProperty); set => SetValue(ThumbColorProperty, value); }
        public event EventHandler<ToggledEventArgs> Toggled;
    }

    public class Slider : View
    {
        public static readonly BindableProperty MinimumProperty = P.Create<Slider>(nameof(Minimum), typeof(double), 0d);
        public static readonly BindableProperty MaximumProperty = P.Create<Slider>(nameof(Maximum), typeof(double), 1d);
        /// <summary>
        /// Value is clamped only at the moment it is set. Changing Minimum or Maximum afterwards
        /// does not re-clamp it, and no ValueChanged event exists. Xamarin.Forms Slider re-clamps
        /// Value when the bounds move and raises ValueChanged.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(Slider), 0d, BindingMode.TwoWay,
            coerceValue: (b, v) => Math.Min(((Slider)b).Maximum, Math.Max(((Slider)b).Minimum, (double)v)));
        public static readonly BindableProperty MinimumTrackColorProperty = P.Create<Slider>(nameof(MinimumTrackColor), typeof(Color), Color.Default);
        public static readonly BindableProperty MaximumTrackColorProperty = P.Create<Slider>(nameof(MaximumTrackColor), typeof(Color), Color.Default);
        public static readonly BindableProperty ThumbColorProperty = P.Create<Slider>(nameof(ThumbColor), typeof(Color), Color.Default);
        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public Color MinimumTrackColor { get => (Color)GetValue(MinimumTrackColorProperty); set => SetValue(MinimumTrackColorProperty, value); }
        public Color MaximumTrackColor { get => (Color)GetValue(MaximumTrackColorProperty); set => SetValue(MaximumTrackColorProperty, value); }
        public Color ThumbColor { get => (Color)GetValue(ThumbColorProperty); set => SetValue(ThumbColorProperty, value); }
    }

    public class Image : View
    {
        public static readonly BindableProperty SourceProperty = P.Create<Image>(nameof(Source), typeof(ImageSource));
        public static readonly BindableProperty AspectProperty = P.Create<Image>(nameof(Aspect), typeof(Aspect), Aspect.AspectFit);
        public ImageSource Source { get => (ImageSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public Aspect Aspect { get => (Aspect)GetValue(AspectProperty); set => SetValue(AspectProperty, value); }
    }

    public class BoxView : View
    {
        public static readonly BindableProperty ColorProperty = P.Create<BoxView>(nameof(Color), typeof(Color), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = P.Create<BoxView>(nameof(CornerRadius), typeof(CornerRadius), default(CornerRadius));
        public Color Color { get => (Color)GetValue(ColorProperty); set => SetValue(ColorProperty, value); }
        public CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public class WebView : View
    {
        public static readonly BindableProperty SourceProperty = P.Create<WebView>(nameof(Source), typeof(WebViewSource), null, BindingMode.OneWay,
            (b, o, n) => ((WebView)b).OnSourceChanged((WebViewSource)n));
        public WebViewSource Source { get => (WebViewSource)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public event EventHandler<WebNavigatingEventArgs> Navigating;

        void OnSourceChanged(WebViewSource source)
        {
            // Setting a non-null Source raises Navigating directly, with a null Url for any source
            // other than UrlWebViewSource. In Xamarin.Forms the platform renderer raises
            // Navigating when loading actually starts.
            if (source != null) SendNavigating((source as UrlWebViewSource)?.Url);
        }

        public bool SendNavigating(string url)
        {
            Navigating?.Invoke(this, new WebNavigatingEventArgs(url));
            // This always returns true, and the args have no Cancel flag, so no handler can cancel
            // a navigation through this stub.
            return true;
        }

    }
}
