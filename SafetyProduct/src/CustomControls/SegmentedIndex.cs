/*
 * Shows a row of equal-width buttons as a segmented picker in which one segment at a time is drawn
 * in the selected colors. Calls must come in order: SetSegmentsCount creates the buttons and text
 * slots, then SetSegmentText or SetSegmentTexts fills the text and rebuilds the row through
 * CreateLayout. CreateLayout re-adds every button and recolors all of them through
 * SetButtonsStatus. Setting SelectedIndex, from code or from a segment click, also rebuilds and
 * recolors the row before raising ItemSelected.
 */
using System;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using Xamarin.Forms;


namespace SafetyProduct.CustomControls
{
    public partial class SegmentedIndex : ContentView
    {
        private StackLayout _viewLayout;
        private Button[] _segments;
        private string[] _segmentTexts;
        /// <summary>
        /// Total width of the row; each segment is given an equal share of it.
        /// </summary>
        private float _viewHeight;
        private float _viewWidth;
        /// <summary>
        /// -1, set by the constructor, means no segment is highlighted.
        /// </summary>
        private int selectedIndex;
        private Color selectedTextColor, selectedBackgroundColor, selectedBorderColor, normalTextColor, normalBackgroundColor, normalBorderColor;


        public event EventHandler ItemSelected;

        //indexes are zero-based
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }

            set
            {
                selectedIndex = value;
                CreateLayout();
                // Raised on every assignment, even when the value is unchanged; the args are null,
                // so handlers read SelectedIndex.
                ItemSelected?.Invoke(this, null);
            }

        }

        public SegmentedIndex(float width, float height)
        {
            selectedTextColor = Color.White;
            selectedBackgroundColor = Colors.DarkBlue;
            selectedBorderColor = App.LookupColor("YesNoSegmentBorderColor");
            normalBackgroundColor = App.LookupColor("backgroundEditorColor");
            normalTextColor = App.LookupColor("BlueTextColor");
            normalBorderColor = App.LookupColor("YesNoSegmentBorderColor");
            selectedIndex = -1;
            _viewWidth = width;
            _viewHeight = height;

            StackLayout baseLayout = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = -2,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
            };

            _viewLayout = baseLayout;

            Content = _viewLayout;

        }

        /// <summary>
        /// Texts from an earlier array are carried over in order, while every slot gets a newly
        /// created button. For example, width 300 with 3 segments gives each button a width of 100.
        /// The buttons are not shown until CreateLayout runs.
        /// </summary>
        public void SetSegmentsCount(int segmentCount)
        {
            Button[] temp = _segments;
            string[] tempText = _segmentTexts;

            _segments = new Button[segmentCount];
            _segmentTexts = new string[segmentCount];

            if (temp != null)
                for (int i = 0; i < temp.Length; i++)
                {
                    _segments[i] = temp[i];

                    try
                    {
                        _segmentTexts[i] = tempText[i];
                    }
                    catch
                    {
                        _segmentTexts[i] = "";
                    }

                }

            for (int i = 0; i < _segments.Length; i++)
            {
                _segments[i] = new Button()
                {
                    HeightRequest = _viewHeight,
                    WidthRequest = _viewWidth / segmentCount,
                    CornerRadius = 1,
                    BorderWidth = 1,
                    BorderColor = normalBorderColor,
                    FontSize = Helper.IsIOS || Helper.IsWindows ? 12 : 11
                };

                // Copy the loop variable so that each handler captures its own index rather than
                // the shared final value of i.
                int index = i;
                _segments[i].Clicked += (sender, e) => { SelectedIndex = index; };
            }
        }

        public void SetSegmentText(int segment, string text)
        {
            // Indexes outside the current segment range are ignored.
            if (segment >= _segmentTexts.Length || segment < 0)
                return;
            _segmentTexts[segment] = text;
            CreateLayout();
        }

        /// <summary>
        /// The array is used as given; CreateLayout reads one entry per segment, so it needs at
        /// least as many entries as there are segments.
        /// </summary>
        public void SetSegmentTexts(string[] texts)
        {
            _segmentTexts = texts;
            CreateLayout();
        }

        private void CreateLayout()
        {
            // Clearing and re-adding keeps the order of the children equal to the segment index.
            _viewLayout.Children.Clear();

            for (int i = 0; i < _segments.Length; i++)
            {
                _segments[i].Text = _segmentTexts[i];
                _viewLayout.Children.Add(_segments[i]);

            }

            SetButtonsStatus();

        }

        private void SetButtonsStatus()
        {
            for (int i = 0; i < _segments.Length; i++)
            {

                // Compared with the property, which is -1 before any choice, so every segment then
                // gets the normal colors.
                if (i == SelectedIndex)
                {
                    _segments[i].TextColor = selectedTextColor;
                    _segments[i].BackgroundColor = selectedBackgroundColor;
                    _segments[i].BorderColor = selectedBorderColor;
                }
                else
                {
                    _segments[i].TextColor = normalTextColor;
                    _segments[i].BackgroundColor = normalBackgroundColor;
                    _segments[i].BorderColor = normalBorderColor;
                }
            }
        }
    }
}
