/*
 * Shows a front or back body outline, lets the user tap regions on it, and draws a
 * semi-transparent overlay for each selected region. Region outlines come from a JSON list loaded
 * in the constructor. A tap is matched against the outlines whose indexes belong to the current
 * side, and the first hit toggles that region in ReportData.SharedInstance.SelectedInjuryAreas.
 * That shared list decides what is drawn: flipping BackSelection removes every overlay and redraws
 * the selected regions that belong to the new side, and each toggle reports a summary string
 * through OnAreaSelected.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Custom_Rendered;
using SafetyProduct.Enums;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.CustomControls;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Utilities;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    public class InjurySelectionView : GestureView
    {
        private string _frontImage;
        private string _backImage;
        private Layout<View> _bodyLayout;
        private InjuryLocation[] _locations;
        private Image _bodyBG;
        /// <summary>
        /// Reference proportions for the body image; the constructor scales the height from the
        /// screen width by 700/585, so a 390-wide screen gives a height of about 466.7.
        /// </summary>
        private Point _imageAspect = new Point(585, 700);

        /// <summary>
        /// Setting this, even to the same value, clears every overlay, swaps the background and
        /// redraws the selected areas; AttemptShowArea skips those not on the new side.
        /// </summary>
        public bool BackSelection
        {
            get => _backSelection;
            set
            {
                _backSelection = value;
                ClearAllShowing();

                foreach (var selectedArea in ReportData.SharedInstance.SelectedInjuryAreas) AttemptShowArea(selectedArea);
            }
        }

        private bool _backSelection;

        /// <summary>
        /// Positions in _locations that are hit-tested and drawn on the front; an area shows only
        /// if its enum value minus one is in this list or in BackIndexes. Static, so shared by
        /// every instance.
        /// </summary>
        public static List<int> FrontIndexes = new List<int>{0,1,2,3,54,55,56};

        public static List<int> BackIndexes = new List<int> {29,30,63 };

        /// <summary>
        /// One entry for each overlay currently in _bodyLayout.
        /// </summary>
        public List<InjuryImage> DisplayedAreas;

        /// <summary>
        /// Called after every toggle with the string built from both index lists.
        /// </summary>
        public System.Action<string> OnAreaSelected;

        public InjurySelectionView()
        {
            if (App.AppTheme == "dark")
            {
                _frontImage = "FrontFaceWhite.png";
                _backImage = "BackofHeadWhite.png";
            }
            else
            {
                _frontImage = "bodyfrontface.png";
                _backImage = "bodybackface.png";
            }

            Padding = new Thickness(0, 0, 0, 0);

            DisplayedAreas = new List<InjuryImage>();
            // An AbsoluteLayout stacks the background and every overlay in the same place;
            // overlays copy the background's size so they line up.
            _bodyLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var totalDisplayWidth = DependencyService.Get<IDeviceInfoLegacy>().ScreenSize.Width;
            var totalDisplayHeight = totalDisplayWidth * (_imageAspect.Y / _imageAspect.X);

            _bodyBG = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = totalDisplayWidth,
                HeightRequest = totalDisplayHeight,
                Source = _frontImage,
                Aspect = Aspect.AspectFit
            };

            _bodyLayout.Children.Add(_bodyBG);

            TapDetected += OnTapRecognized;
            Children.Add(_bodyLayout);

            // Locations are read once per instance, and the tap scans index this array directly,
            // so it needs an entry at every index listed in FrontIndexes and BackIndexes.
            var jsonFileString = DependencyService.Get<IFileHandler>().LoadInjuryLocationsText();
            _locations = JsonConvert.DeserializeObject<InjuryLocation[]>(jsonFileString);
        }

        public void DidSelectArea(InjuryArea area)
        {
            // A selected area is removed and its overlay taken down; otherwise it is added and
            // drawn if it belongs to the current side.
            if (ReportData.SharedInstance.SelectedInjuryAreas.Contains(area))
            {
                ReportData.SharedInstance.SelectedInjuryAreas.Remove(area);
                RemoveDisplayedArea(area);
            }
            else
            {
                ReportData.SharedInstance.SelectedInjuryAreas.Add(area);
                AttemptShowArea(area);
            }

            OnAreaSelected?.Invoke(BodyPickerHelper.CreateInjuriesString(FrontIndexes, BackIndexes));
        }

        public void AttemptShowArea(InjuryArea area)
        {
            // Enum values are one more than their _locations index: an area with value 30 maps to
            // index 29, which is in BackIndexes, so it is drawn only while BackSelection is true.
            if ((BackSelection && !BackIndexes.Contains((int)area - 1)) || (!BackSelection && !FrontIndexes.Contains((int)area - 1)))
                return;

            // Areas already shown are skipped, so at most one overlay exists per area.
            if (DisplayedAreas.FirstOrDefault(d => d.Area == area) == null)
            {
                ImageSource source;
                switch (area)
                {
                    case InjuryArea.Forehead:
                        source = "body01.png";
                        break;
                    case InjuryArea.Eyes:
                        source = "body02.png";
                        break;
                    case InjuryArea.Mouth:
                        source = "body03.png";
                        break;
                    case InjuryArea.Neck:
                        source = "body04.png";
                        break;
                    case InjuryArea.Nose:
                        source = "body55.png";
                        break;
                    case InjuryArea.Left_Ear:
                        source = "body57.png";
                        break;
                    case InjuryArea.Right_Ear:
                        source = "body56.png";
                        break;
                    case InjuryArea.Back_Head:
                        source = "bodyback30";
                        break;
                    case InjuryArea.Back_Top_Head:
                        source = "bodyback64";
                        break;
                    case InjuryArea.Back_Neck:
                        source = "bodyback31";
                        break;
                    default:
                        // Areas without their own overlay reuse the front outline image.
                        source = _frontImage;
                        break;
                };

                var show = new Image {Source = source};
                show.WidthRequest = _bodyBG.WidthRequest;
                show.HeightRequest = _bodyBG.HeightRequest;
                show.Aspect = Aspect.AspectFit;
                show.HorizontalOptions = LayoutOptions.Center;
                _bodyLayout.Children.Add(show);


                var injuryImage = new InjuryImage();
                injuryImage.Area = area;
                injuryImage.AreaImage = show;
                injuryImage.AreaImage.Opacity = 0.8;
                DisplayedAreas.Add(injuryImage);
            }
        }

        void OnTapRecognized(object sender, System.EventArgs e)
        {
            // The event args are cast directly, so this handler expects TapGestureEventArgs from
            // GestureView.
            Point tapLoc = ((TapGestureEventArgs)e).TapLocation;
            // The segment runs from the view's origin to the tap point, and SegmentEndInArea tests
            // it against each location's points.
            LineSegment lineSegment = new LineSegment(new Point(0, 0), tapLoc);

            if (BackSelection)
            {
                CheckBackSideTap(lineSegment);
            }
            else
            {
                CheckFrontSideTap(lineSegment);
            }
        }

        void CheckFrontSideTap(LineSegment tapLineSegment)
        {
            // Scans indexes 0 to 64 in order and stops at the first hit, so where outlines overlap
            // the lower index wins and each tap toggles at most one area.
            for (int i = 0; i < 65; i++)
            {
                if (FrontIndexes.Contains(i))
                {
                    var currLocation = _locations[i];
                    if (tapLineSegment.SegmentEndInArea(currLocation.Points))
                    {
                        DidSelectArea(currLocation.Area);
                        return;
                    }
                }
            }
        }

        void CheckBackSideTap(LineSegment tapLineSegment)
        {
            for (int i = 0; i < 65; i++)
            {
                if (BackIndexes.Contains(i))
                {
                    var currLocation = _locations[i];
                    if (tapLineSegment.SegmentEndInArea(currLocation.Points))
                    {
                        DidSelectArea(currLocation.Area);
                        return;
                    }
                }
            }
        }

        void ClearAllShowing()
        {
            // Overlays are removed from the layout before the list is cleared, since the list is
            // the only record of which children are overlays.
            foreach (var displayed in DisplayedAreas)
            {
                _bodyLayout.Children.Remove(displayed.AreaImage);
            }
            DisplayedAreas.Clear();
            if (_backSelection)
            {
                _bodyBG.Source = _backImage;
            }
            else
            {
                _bodyBG.Source = _frontImage;
            }
        }

        void RemoveDisplayedArea(InjuryArea area)
        {
            // AttemptShowArea never adds the same area twice, so at most one entry matches here.
            for (int i = 0; i < DisplayedAreas.Count; i++)
            {
                var currItem = DisplayedAreas[i];
                if (currItem.Area == area)
                {
                    _bodyLayout.Children.Remove(currItem.AreaImage);
                    DisplayedAreas.Remove(currItem);
                }
            }
        }
    }
}
