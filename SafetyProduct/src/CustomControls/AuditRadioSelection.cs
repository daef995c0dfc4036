/*
 * Horizontally scrolling row of radio-style buttons, built from a list of texts, with a two-way
 * bound selected index and an optional command for each button. Setting TextDisplays rebuilds all
 * buttons, while changing SelectedIndexBind only swaps the radio images. A click sets the index,
 * then runs the command at the same position.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class AuditRadioSelection : ScrollView
    {
        public static readonly BindableProperty TextDisplaysProperty = BindableProperty.Create(nameof(TextDisplays), typeof(IList<string>), typeof(AuditRadioSelection), null,
            propertyChanged: (b, o, n) => ((AuditRadioSelection)b).Populate());
        public static readonly BindableProperty CheckedCommandsProperty = BindableProperty.Create(nameof(CheckedCommands), typeof(IList<ICommand>), typeof(AuditRadioSelection));
        /// <summary>
        /// The default of -1 means nothing is selected, so every button starts with the off image.
        /// </summary>
        public static readonly BindableProperty SelectedIndexBindProperty = BindableProperty.Create(nameof(SelectedIndexBind), typeof(int), typeof(AuditRadioSelection), -1, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((AuditRadioSelection)b).UpdateButtons());

        readonly StackLayout _layout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 15 };
        readonly List<Button> _buttons = new List<Button>();

        public AuditRadioSelection()
        {
            Orientation = ScrollOrientation.Horizontal;
            Content = _layout;
        }

        public IList<string> TextDisplays { get => (IList<string>)GetValue(TextDisplaysProperty); set => SetValue(TextDisplaysProperty, value); }
        public IList<ICommand> CheckedCommands { get => (IList<ICommand>)GetValue(CheckedCommandsProperty); set => SetValue(CheckedCommandsProperty, value); }
        public int SelectedIndexBind { get => (int)GetValue(SelectedIndexBindProperty); set => SetValue(SelectedIndexBindProperty, value); }

        public Task ScrollTo(double x, double y, ScrollToPosition position, bool animated) => ScrollToAsync(x, y, animated);

        void Select(int index)
        {
            // A disabled control ignores clicks, and indexes outside the built buttons are
            // rejected.
            if (!IsEnabled || index < 0 || index >= _buttons.Count) return;
            // Setting the index first updates the images and pushes the value through the two-way
            // binding, before the command runs.
            SelectedIndexBind = index;
            // CheckedCommands may be null or shorter than the texts; with three texts and two
            // commands, the third button only selects.
            var command = CheckedCommands != null && index < CheckedCommands.Count ? CheckedCommands[index] : null;
            if (command?.CanExecute(null) == true) command.Execute(null);
        }

        void Populate()
        {
            // Both collections are cleared so that old buttons are dropped; a null TextDisplays
            // leaves the row empty.
            _layout.Children.Clear();
            _buttons.Clear();
            for (var i = 0; i < (TextDisplays?.Count ?? 0); i++)
            {
                // The loop variable is copied so that each click handler captures its own index.
                var index = i;
                var button = new Button { Text = TextDisplays[i], BackgroundColor = Color.Transparent, FontSize = Fonts.DefaultButtonFontSize, Padding = new Thickness(0) };
                button.SetDynamicResource(Button.TextColorProperty, "BlueTextColor");
                button.Clicked += (s, e) => Select(index);
                _buttons.Add(button);
                _layout.Children.Add(button);
            }
            // Reapplies the current selection to the new buttons.
            UpdateButtons();
        }

        void UpdateButtons()
        {
            for (var i = 0; i < _buttons.Count; i++) _buttons[i].ImageSource = i == SelectedIndexBind ? "radio_on.png" : "radio_off.png";
        }
    }
}
