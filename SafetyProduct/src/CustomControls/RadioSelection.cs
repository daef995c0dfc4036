/*
 * Builds a group of radio choices, each a round image button next to a text label, and tracks
 * which one is chosen. Clicking a button or tapping its label goes through RadioButtonClicked into
 * the SelectedIndex setter. That setter redraws every button image, raises ItemSelected, calls the
 * protected OnItemSelected callback and asks the keyboard service to hide the keyboard. The button
 * list and the label list are filled in the same order as the display strings, so position i in
 * either list refers to the same choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafetyProduct.Contracts.Dependencies;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class RadioSelection : ContentView
    {
        /// <summary>
        /// Resolved through DependencyService only by the array constructor; the parameterless
        /// constructor leaves it null, so keyboard dismissal is skipped for controls built that
        /// way.
        /// </summary>
        private readonly IKeyboardService _keyboardService;
        /// <summary>
        /// Callback for subclasses, given the new index after ItemSelected has been raised.
        /// </summary>
        protected Action<int> OnItemSelected;
        private StackLayout _mainStackLayout;
        private List<Button> _selectionButtonsList;
        private List<Label> _selectionLabelsList;

        /// <summary>
        /// -1 means nothing is chosen; the setter then leaves every button showing the off image.
        /// </summary>
        private int _selectedIndex = -1;

        public event EventHandler<RadioSelectedArgs> ItemSelected;

        //indexes are zero-based
        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;

                // Before PopulateUI has built buttons the value is only stored; PopulateUI creates
                // every button with the off image and does not read this field.
                if (_selectionButtonsList == null)
                    return;

                foreach (Button button in _selectionButtonsList)
                {
                    // Reset every image first so only the chosen button shows as on; assigning the
                    // same index again repeats the events below.
                    button.ImageSource = "radio_off.png";
                }

                if (_selectedIndex >= 0)
                {
                    _selectionButtonsList[_selectedIndex].ImageSource = "radio_on.png";

                    var eventArgs = new RadioSelectedArgs();
                    eventArgs.SelectedItem = value;

                    try
                    {
                        // Any exception thrown here, including when no handler is subscribed, is
                        // swallowed so the callback and keyboard dismissal below still run.
                        ItemSelected(_selectionButtonsList[_selectedIndex], eventArgs);
                    }
                    catch { }

                    OnItemSelected?.Invoke(value);

                    // Dismissal is queued on the main thread rather than run inline.
                    Device.BeginInvokeOnMainThread(
                    () =>
                    {
                        _keyboardService?.DismissKeyboard();
                    });
                }

            }
        }

        public RadioSelection()
        {
        }

        /// <summary>
        /// For example {"Yes", "No"} produces two rows tagged 0 and 1; a null or empty array leaves
        /// Content unset and the lists null.
        /// </summary>
        public RadioSelection(string[] textDisplays, StackOrientation orientation = StackOrientation.Vertical)
        {
            if (_keyboardService == null)
                _keyboardService = DependencyService.Get<IKeyboardService>();

            if (textDisplays == null || textDisplays.Length == 0)
                return;

            PopulateUI(new List<string>(textDisplays), orientation);
        }

        /// <summary>
        /// Each call replaces both lists and the main layout, so buttons from an earlier call stop
        /// taking part in selection.
        /// </summary>
        public void PopulateUI(List<string> textDisplays, StackOrientation orientation)
        {
            _selectionButtonsList = new List<Button>();
            _selectionLabelsList = new List<Label>();

            _mainStackLayout = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Orientation = orientation,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 5
            };

            for (int i = 0; i < textDisplays.Count; i++)
            {
                // Tag stores the row position, which RadioButtonClicked reads back to set
                // SelectedIndex.
                var selectButton = new TaggedButton
                {
                    ImageSource = "radio_off.png",
                    BackgroundColor = App.LookupColor("backgroundPopupColor"),                 
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Start,
                    HeightRequest = 40,
                    CornerRadius = 20,
                    WidthRequest = 40,
                    Tag = i
                };

                selectButton.Clicked += RadioButtonClicked;

                _selectionButtonsList.Add(selectButton);              

                var selectLabel = new Label()
                {
                    FontSize = 16,
                    Text = textDisplays[i],
                    TextColor = App.LookupColor("BlueTextColor"),
                    VerticalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    LineBreakMode = LineBreakMode.WordWrap,
                };
                var tapGesture = new TapGestureRecognizer();
                // A label tap takes the same path as a button click, using the button created in
                // this iteration.
                tapGesture.Tapped += (s, e) => RadioButtonClicked(selectButton);
                selectLabel.GestureRecognizers.Add(tapGesture);
                _selectionLabelsList.Add(selectLabel);

                var buttonLayout = new StackLayout()
                {
                    BackgroundColor = Color.Transparent,
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 5
                };

                buttonLayout.Children.Add(selectButton);
                buttonLayout.Children.Add(selectLabel);

                // Rows are appended in order, so row i holds the button tagged i unless the
                // location overload later inserts other views ahead of it.
                AddToLayout(buttonLayout);
            }

            Content = _mainStackLayout;
        }

        public void AddToLayout(Layout<View> layout)
        {
            _mainStackLayout.Children.Add(layout);
        }

        /// <summary>
        /// location is a child index in the main layout; inserting there moves rows on screen but
        /// does not change their Tags.
        /// </summary>
        public void AddToLayout(Layout<View> layout, int location)
        {
            _mainStackLayout.Children.Insert(location, layout);
        }

        /// <summary>
        /// Attaches an extra action to the button, as its Command, and to the first tap recognizer
        /// on its label, alongside the normal selection behavior. Each call adds one more label
        /// handler but replaces the Command. Any exception, such as an out-of-range number, is
        /// swallowed.
        /// </summary>
        public void AssignActionToButton(int buttonNumber, Action onButtonChanged)
        {
            try
            {
                _selectionButtonsList[buttonNumber].Command = new Command(onButtonChanged);
                _selectionLabelsList[buttonNumber].GestureRecognizers.OfType<TapGestureRecognizer>().First().Tapped +=
                    (object sender, EventArgs e) => { onButtonChanged(); };

            }
            catch { }

        }

        private void RadioButtonClicked(object sender, EventArgs e)
        {
            // The cast holds because only TaggedButton instances subscribe to this handler.
            var button = (TaggedButton)sender;
            RadioButtonClicked(button);
        }

        private void RadioButtonClicked(TaggedButton button)
        {
            SelectedIndex = (int)button.Tag;
        }
    }
}
