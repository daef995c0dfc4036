using SafetyProduct.Resources;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.CustomControls
{
    /// <summary>
    /// A radio-style pair, with No in the left column and Yes in the right. Labels sit in row 0 and
    /// buttons in row 1.
    /// </summary>
    public class YesNoSelectionControl : Grid
    {
        ImageButton _yesButton;
        ImageButton _noButton;

        Label _noLabel;
        Label _yesLabel;

        /// <summary>
        /// TwoWay by default, so a tap writes the answer back to the bound source. Visual updates
        /// are handled in OnPropertyChanged, not through a callback here.
        /// </summary>
        public static BindableProperty IsYesSelectedProperty = BindableProperty.Create("IsYesSelected",
                                                                                typeof(bool?),
                                                                                typeof(YesNoSelectionControl),
                                                                               defaultBindingMode: BindingMode.TwoWay,
                                                                              propertyChanged: null);

        /// <summary>
        /// The value is null until it is set. Null draws the same as false, with the No button
        /// shown as on.
        /// </summary>
        public bool? IsYesSelected
        {
            get { return (bool?)GetValue(IsYesSelectedProperty); }
            set { SetValue(IsYesSelectedProperty, value); }
        }

        public YesNoSelectionControl()
        {
            CreateUI();
        }

        private void CreateUI()
        {
            //Define the grid to have a \ label\control\ appearance
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            // The 30-unit row fits the 30 by 30 buttons. Each 40-unit column holds one label and
            // its button.
            RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

            _noLabel = new Label
            {
                FontSize = 13,
                Text = LocalizationStrings.No,
                HorizontalOptions = LayoutOptions.Center
            };

            _yesLabel = new Label
            {
                FontSize = 13,
                Text = LocalizationStrings.Yes,
                HorizontalOptions = LayoutOptions.Center
            };

            // No starts on and Yes off, matching how the default null value is drawn.
            _noButton = new ImageButton
            {
                Source = "radio_on.png",
                HeightRequest = 30,
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                Command = new Command<bool>(AnswerButtonTapped),
                CommandParameter = false,
                BindingContext = this,
                Aspect = Aspect.Fill,
                BackgroundColor = Color.Transparent            //Android.. prevent IOS from auto putting this back in as the invisible button.
            };


            _yesButton = new ImageButton
            {
                Source = "radio_off.png",
                HeightRequest = 30,
                WidthRequest = 30,
                HorizontalOptions = LayoutOptions.Center,
                Command = new Command<bool>(AnswerButtonTapped),
                CommandParameter = true,
                BindingContext = this,
                Aspect = Aspect.Fill,
                BackgroundColor = Color.Transparent               //Android.. prevent IOS from auto putting this back in as the invisible button.
            };


            //Add the label/control sub views to the grid
            Children.Add(_noLabel, 0, 0);
            Children.Add(_yesLabel, 1, 0);
            Children.Add(_noButton, 0, 1);
            Children.Add(_yesButton, 1, 1);
        }

        private void ChangeVisualButtonsState(bool? isYesSelected)
        {
            if (isYesSelected == true)
            {
                //The Yes is on, we need to turn off the 'No' image
                _noButton.Source = "radio_off.png";
                _yesButton.Source = "radio_on.png";
            }
            else
            {
                //The 'No' is on, and we need to turn off the 'Yes' image
                _yesButton.Source = "radio_off.png";
                _noButton.Source = "radio_on.png";
            }
        }

        /// <summary>
        /// The visuals are set directly first. When the new value equals the current one, no
        /// property change is raised, so OnPropertyChanged would not refresh them.
        /// </summary>
        private void AnswerButtonTapped(bool answer)
        {
            //Change the visuals of the question selection buttons
            this.ChangeVisualButtonsState(answer);

            //The current 'default' button that the user selected
            this.IsYesSelected = answer;

        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // This also catches values that come in through a binding, not only taps, so the
            // buttons stay in step with the source.
            if (propertyName == nameof(IsYesSelected))
            {
                this.ChangeVisualButtonsState(this.IsYesSelected);
            }
        }
    }
}
