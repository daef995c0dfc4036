/*
 * A two-button segmented toggle whose one bindable bool, IsToggled, decides which button is
 * painted as the active one. Each button's command flips IsToggled only if that button is not
 * already active, so tapping the highlighted button does nothing. Any change to IsToggled, from a
 * tap or from a two-way binding, reaches OnPropertyChanged, which repaints both buttons through
 * SetToggleState. The constructor also calls SetToggleState once, so the starting state is drawn.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyProduct.CustomControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomToggleControl : ContentView
    {
        /// <summary>
        /// TwoWay means a tap writes the new value back to the bound source. The default of false
        /// shows the first button as active.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool),
            typeof(CustomToggleControl), false, BindingMode.TwoWay);

        public static readonly BindableProperty FirstButtonTextProperty = BindableProperty.Create(nameof(FirstButtonText), typeof(string),
            typeof(CustomToggleControl), string.Empty, BindingMode.OneWay);

        public static readonly BindableProperty SecondButtonTextProperty = BindableProperty.Create(nameof(SecondButtonText), typeof(string),
            typeof(CustomToggleControl), string.Empty, BindingMode.OneWay);

        public static readonly BindableProperty SecondButtonColorProperty = BindableProperty.Create(nameof(SecondButtonColor), typeof(Color),
            typeof(CustomToggleControl), Color.Transparent, BindingMode.OneWay);

        public static readonly BindableProperty FirstButtonColorProperty = BindableProperty.Create(nameof(FirstButtonColor), typeof(Color),
            typeof(CustomToggleControl), Color.Transparent, BindingMode.OneWay);

        public bool IsToggled {
            get => (bool)GetValue(IsToggledProperty);
            set => SetValue(IsToggledProperty, value);
        }

        public string FirstButtonText {
            get => (string)GetValue(FirstButtonTextProperty);
            set => SetValue(FirstButtonTextProperty, value);
        }

        public string SecondButtonText {
            get => (string)GetValue(SecondButtonTextProperty);
            set => SetValue(SecondButtonTextProperty, value);
        }

        public Color SecondButtonColor {
            get => (Color)GetValue(SecondButtonColorProperty);
            set => SetValue(SecondButtonColorProperty, value);
        }

        public Color FirstButtonColor {
            get => (Color)GetValue(FirstButtonColorProperty);
            set => SetValue(FirstButtonColorProperty, value);
        }

        public CustomToggleControl ()
        {
            InitializeComponent();

            firstButton.Command = new Command(OnToggleFirstButton);
            secondButton.Command = new Command(OnToggleSecondButton);
            // This must follow InitializeComponent, because it touches the named XAML elements.
            // Setting the default value raises no change, so without this call the buttons would
            // not be painted at all.
            SetToggleState();
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only IsToggled triggers a repaint. Changes to the text and color properties pass
            // through to the base class untouched.
            if (propertyName == nameof(IsToggled))
                SetToggleState();
        }
        void OnToggleFirstButton ()
        {
            // The active button carries DefaultButtonBGColor. For example, with IsToggled false
            // the first button has that color, so its tap is ignored, while a tap on the second
            // button flips the state to true.
            if (firstButton.BackgroundColor != SafetyProduct.Resources.Colors.DefaultButtonBGColor)
            {
                IsToggled = !IsToggled;
                // SetToggleState resets this container only when the new state is false. This line
                // covers the true case as well.
                mainBGContainer.BackgroundColor = App.LookupColor("backgroundEditorColor");
            }
        }

        void OnToggleSecondButton()
        {
            if (secondButton.BackgroundColor != SafetyProduct.Resources.Colors.DefaultButtonBGColor)
            {
                IsToggled = !IsToggled;
                mainBGContainer.BackgroundColor = App.LookupColor("backgroundEditorColor");
            }
         }

        void SetToggleState ()
        {
            // With true, the second button becomes active with the default background, white text
            // and size 14, while the first becomes inactive with the editor background, blue text
            // and size 13. With false, the roles swap.
            secondButton.BackgroundColor = IsToggled ? SafetyProduct.Resources.Colors.DefaultButtonBGColor : App.LookupColor("backgroundEditorColor");
            firstButton.BackgroundColor = IsToggled ? App.LookupColor("backgroundEditorColor") : SafetyProduct.Resources.Colors.DefaultButtonBGColor;
            secondButton.TextColor = IsToggled ? Color.White : App.LookupColor("BlueTextColor");
            firstButton.TextColor = IsToggled ? App.LookupColor("BlueTextColor") : Color.White;
            secondButton.FontSize = IsToggled ? 14 : 13;
            firstButton.FontSize = IsToggled ? 13 : 14;

            // When the state is true, the container keeps whatever color it already had.
            if (!IsToggled)
            {
                mainBGContainer.BackgroundColor = App.LookupColor("backgroundEditorColor");
            }
        }
    }
}
