/*
 * Button that takes a FormattedString and keeps its plain Text equal to that string's text form.
 * Text is updated when FormattedText is replaced and also when the current formatted string raises
 * PropertyChanged. The button also carries bindable MaxLines (default -1) and LineBreakMode
 * (default WordWrap) values.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class MultyLineButton : Button
    {
        public static readonly BindableProperty MaxLinesProperty = BindableProperty.Create(nameof(MaxLines), typeof(int), typeof(MultyLineButton), -1);
        public static readonly BindableProperty LineBreakModeProperty = BindableProperty.Create(nameof(LineBreakMode), typeof(LineBreakMode), typeof(MultyLineButton), LineBreakMode.WordWrap);
        public static readonly BindableProperty FormattedTextProperty = BindableProperty.Create(nameof(FormattedText), typeof(FormattedString), typeof(MultyLineButton), null,
            propertyChanged: (b, o, n) => ((MultyLineButton)b).OnFormattedTextChanged((FormattedString)o, (FormattedString)n));

        public int MaxLines { get => (int)GetValue(MaxLinesProperty); set => SetValue(MaxLinesProperty, value); }
        public LineBreakMode LineBreakMode { get => (LineBreakMode)GetValue(LineBreakModeProperty); set => SetValue(LineBreakModeProperty, value); }
        public FormattedString FormattedText { get => (FormattedString)GetValue(FormattedTextProperty); set => SetValue(FormattedTextProperty, value); }

        void OnFormattedTextChanged(FormattedString oldText, FormattedString newText)
        {
            // Detaching from the previous string stops its later edits from overwriting Text after
            // it has been replaced.
            if (oldText != null) oldText.PropertyChanged -= OnSpansChanged;
            ChildInternal(oldText, newText);
            if (newText != null) newText.PropertyChanged += OnSpansChanged;
            // Assigning a null FormattedText sets Text to null.
            Text = newText?.ToString();
        }

        /// <summary>
        /// Reads the current FormattedText rather than the sender, so only the string that is
        /// attached right now decides Text.
        /// </summary>
        void OnSpansChanged(object sender, PropertyChangedEventArgs e) => Text = FormattedText?.ToString();
    }
}
