/*
 * Draws a front or back torso image that the user taps to toggle injury areas, with a tinted
 * overlay for each selected area on the side in view. Tap regions come from a JSON array of
 * InjuryLocation loaded once through IFileHandler. Each tap becomes a segment from the origin that
 * is tested against the regions of the current side, and the first hit wins. Selections are kept
 * in ReportData.SharedInstance.SelectedInjuryAreas, shared with the owning question view, and each
 * toggle reports a fresh summary through OnAreaSelected. DisplayedAreas tracks the overlays on
 * screen, and every set of BackSelection clears and rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Custom_Rendered;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Utilities;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.CustomControls.QuestionViews
{
    public class InjurySelectionTorsoView : GestureView
    {
        /// <summary>
        /// Indexes into _locations that the front tap scan tests. AttemptShowArea also compares an
        /// area's enum value minus one against them, so an area of value 5 shows on the front
        /// because 4 is listed. Both lists also go to CreateInjuriesString to build the summary.
        /// </summary>
        public static List<int> FrontIndexes = new List<int>() { 4, 17, 23, 5, 24, 25, 26, 57, 27, 28, 17, 18, 19, 20, 58, 21, 22 };
        /// <summary>
        /// Back-side counterpart of FrontIndexes, used the same way for tap scanning, display
        /// filtering and the summary.
        /// </summary>
        public static List<int> BackIndexes = new List<int>() { 31, 32, 43, 44, 45, 59, 47, 48, 42, 49, 50, 51, 60, 53, 52, 46 };

        string _frontImage;
        string _backImage;
        Layout<View> _bodyLayout;
        /// <summary>
        /// Tap regions parsed from the loaded JSON; the tap scans index into it directly with the
        /// values 0 to 64.
        /// </summary>
        InjuryLocation[] _locations;
        Image _bodyBG;

        /// <summary>
        /// Overlays now on screen, each pairing an area with the Image added to _bodyLayout.
        /// </summary>
        public List<InjuryImage> DisplayedAreas;

        bool _backSelection;
        public bool BackSelection
        {
            get { return _backSelection; }
            // Every set, even to the same value, clears all overlays, switches the background to
            // the matching side and redraws the stored selection, which AttemptShowArea filters to
            // the new side.
            set
            {
                _backSelection = value;
                ClearAllShowing();

                foreach (InjuryArea area in ReportData.SharedInstance.SelectedInjuryAreas)
                {
                    AttemptShowArea(area);
                }
            }
        }
        /// <summary>
        /// Width and height of the body artwork; at 700 by 700 the computed height equals the
        /// screen width, giving a square image.
        /// </summary>
        Point _imageAspect = new Point(700, 700);
        /// <summary>
        /// Receives the summary string after each toggle; it may be null, which DidSelectArea
        /// checks before calling it.
        /// </summary>
        public Action<string> OnAreaSelected;

        public InjurySelectionTorsoView()
        {
            if (App.AppTheme == "dark")
            {
                _frontImage = "UpperBodyWhite.png";
                _backImage = "UpperBodyWhite.png";
            }
            else
            {
                _frontImage = "bodyfronttorso.png";
                _backImage = "bodybacktorso.png";
            }

            this.Padding = new Thickness(0, 0, 0, 0);
            DisplayedAreas = new List<InjuryImage>();
            _bodyLayout = new AbsoluteLayout()
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            // Sizing from the device screen width gives the background and every overlay the same
            // fixed size, so stacked overlays line up with the body.
            var width = DependencyService.Get<IDeviceInfoLegacy>().ScreenSize.Width;

            var height = width * (_imageAspect.Y / _imageAspect.X);
            _bodyBG = new Image()
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = _frontImage,
                Aspect = Aspect.AspectFit,
                WidthRequest = width,
                HeightRequest = height
            };

            // The background is the first child of the absolute layout, so overlays added later
            // draw on top of it.
            _bodyLayout.Children.Add(_bodyBG);

            TapDetected += OnTapRecognized;

            Children.Add(_bodyLayout);

            // Regions load in the constructor, before the view is on screen to receive taps.
            var locationData = DependencyService.Get<IFileHandler>().LoadInjuryLocationsText();
            _locations = JsonConvert.DeserializeObject<InjuryLocation[]>(locationData);
        }

        /// <summary>
        /// Toggles an area. A selected area is removed from the shared selection and its overlay is
        /// dropped; otherwise it is added and drawn if it belongs to the side in view. The callback
        /// then gets a summary built from both index lists.
        /// </summary>
        public void DidSelectArea(InjuryArea area)
        {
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
        
            if(OnAreaSelected != null)
            {
                OnAreaSelected(Helpers.BodyPickerHelper.CreateInjuriesString(FrontIndexes, BackIndexes));
            }
        }

        public void AttemptShowArea(InjuryArea area)
        {
            // Skips areas not on the side in view, using the enum value minus one; for example,
            // value 32 shows on the back because 31 is in BackIndexes.
            if (BackSelection && !BackIndexes.Contains((int)area - 1))
            {
                return;
            }

            if (!BackSelection && !FrontIndexes.Contains((int)area - 1))
            {
                return;
            }

            // An area already on screen gets no second overlay, which keeps DisplayedAreas to one
            // entry per area.
            var foundDisplayedArea = (from d in DisplayedAreas
                                      where d.Area == area
                                      select d).FirstOrDefault();

            if (foundDisplayedArea == null)
            {
                ImageSource source;
                switch (area)
                {
                    case InjuryArea.Chest:
                        source = "body05.png";
                        break;
                    case InjuryArea.Stomach:
                        source = "body06.png";
                        break;
                    case InjuryArea.Front_Right_Wrist:
                        source = "body58.png";
                        break;
                    case InjuryArea.Front_Left_Shoulder:
                        source = "body18.png";
                        break;
                    case InjuryArea.Front_Left_Upper_Arm:
                        source = "body19.png";
                        break;
                    case InjuryArea.Front_Left_Elbow:
                        source = "body20.png";
                        break;
                    case InjuryArea.Front_Left_Forearm:
                        source = "body21.png";
                        break;
                    case InjuryArea.Front_Left_Wrist:
                        source = "body59.png";
                        break;
                    case InjuryArea.Front_Left_Palm:
                        source = "body22.png";
                        break;
                    case InjuryArea.Front_Left_Fingers:
                        source = "body23.png";
                        break;
                    case InjuryArea.Front_Right_Shoulder:
                        source = "body24";
                        break;
                    case InjuryArea.Front_Right_Upper_Arm:
                        source = "body25";
                        break;
                    case InjuryArea.Front_Right_Elbow:
                        source = "body26.png";
                        break;
                    case InjuryArea.Front_Right_Forearm:
                        source = "body27.png";
                        break;
                    case InjuryArea.Front_Right_Palm:
                        source = "body28.png";
                        break;
                    case InjuryArea.Front_Right_Fingers:
                        source = "body29.png";
                        break;
                    case InjuryArea.Center_Back:
                        source = "bodyback32.png";
                        break;
                    case InjuryArea.Lower_Back:
                        source = "bodyback33.png";
                        break;
                    case InjuryArea.Back_Right_Shoulder:
                        source = "bodyback43.png";
                        break;
                    case InjuryArea.Back_Right_Upper_Arm:
                        source = "bodyback44.png";
                        break;
                    case InjuryArea.Back_Right_Elbow:
                        source = "bodyback45.png";
                        break;
                    case InjuryArea.Back_Right_Forearm:
                        source = "bodyback46.png";
                        break;
                    case InjuryArea.Back_Right_Wrist:
                        source = "bodyback60.png";
                        break;
                    case InjuryArea.Back_Left_Wrist:
                        source = "bodyback61.png";
                        break;
                    case InjuryArea.Back_Right_Hand:
                        source = "bodyback47.png";
                        break;
                    case InjuryArea.Back_Right_Fingers:
                        source = "bodyback48.png";
                        break;
                    case InjuryArea.Back_Left_Shoulder:
                        source = "bodyback49.png";
                        break;
                    case InjuryArea.Back_Left_Upper_Arm:
                        source = "bodyback50.png";
                        break;
                    case InjuryArea.Back_Left_Elbow:
                        source = "bodyback51.png";
                        break;
                    case InjuryArea.Back_Left_Forearm:
                        source = "bodyback52.png";
                        break;
                    case InjuryArea.Back_Left_Hand:
                        source = "bodyback53.png";
                        break;
                    case InjuryArea.Back_Left_Fingers:
                        source = "bodyback54.png";
                        break;
                    // Areas without an asset of their own use the front background image as the
                    // overlay.
                    default:
                        source = _frontImage;
                        break;
                }

                // The overlay takes the background's requested size and fit, so its artwork sits
                // over the body image.
                var areaImage = new Image()
                {
                    Source = source,                    
                    WidthRequest = _bodyBG.WidthRequest,
                    HeightRequest = _bodyBG.HeightRequest,
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.Center
                };

                _bodyLayout.Children.Add(areaImage);

                InjuryImage newDisplayedArea = new InjuryImage();
                newDisplayedArea.Area = area;
                newDisplayedArea.AreaImage = areaImage;
                // Opacity 0.8 lets the body image show faintly through the highlighted area.
                newDisplayedArea.AreaImage.Opacity = 0.8;
                DisplayedAreas.Add(newDisplayedArea);
            }
        }

        void OnTapRecognized(object sender, EventArgs e)
        {
            var location = ((TapGestureEventArgs)e).TapLocation;

            // The tap point becomes the end of a segment from the view's origin, and
            // SegmentEndInArea tests that segment against each region's points.
            LineSegment lineToTapArea = new LineSegment(new Point(0, 0), location);

            if (BackSelection)
            {
                CheckBackSideTap(lineToTapArea);
            }
            else
            {
                CheckFrontSideTap(lineToTapArea);
            }
        }

        void CheckFrontSideTap(LineSegment tapLineSegment)
        {
            // Any exception during the scan ends it, and the tap then has no effect.
            try
            {
                int i = 0;

                // Scans indexes 0 to 64 in ascending order, testing only front regions. The first
                // region that holds the tap is toggled and the loop stops, so one tap changes at
                // most one area.
                while (i < 65)
                {
                    if (FrontIndexes.Contains(i))
                    {
                        InjuryLocation currentLocation = _locations[i];

                        if (tapLineSegment.SegmentEndInArea(currentLocation.Points))
                        {
                            DidSelectArea(currentLocation.Area);
                            break;
                        }
                    }

                    i += 1;
                }
            }
            catch
            {
            }
        }

        void CheckBackSideTap(LineSegment tapLineSegment)
        {
            try
            {
                int i = 0;

                // Same scan as the front side, limited to BackIndexes.
                while (i < 65)
                {
                    if (BackIndexes.Contains(i))
                    {
                        InjuryLocation currentLocation = _locations[i];

                        if (tapLineSegment.SegmentEndInArea(currentLocation.Points))
                        {
                            DidSelectArea(currentLocation.Area);
                            break;
                        }
                    }

                    i +=1;
                }
            }
            catch
            {
            }
        }

        void ClearAllShowing()
        {
            // Walks backward so removing an entry does not shift the entries still to visit; each
            // overlay leaves the layout as well as the list.
            int i = DisplayedAreas.Count - 1;

            while (i >= 0)
            {
                InjuryImage displayedArea = DisplayedAreas[i];
                _bodyLayout.Children.Remove(displayedArea.AreaImage);
                DisplayedAreas.Remove(displayedArea);
                i -= 1;
            }

            DisplayedAreas.Clear();

            // The background swap happens here, so the BackSelection setter changes the side image
            // through this call.
            if (_backSelection)
            {
                _bodyBG.Source = _backImage;
            }
            else
            {
                _bodyBG.Source = _frontImage;
            }
        }

        /// <summary>
        /// Removes the overlay for one area from both the layout and the list; AttemptShowArea adds
        /// at most one entry per area, so at most one match is present.
        /// </summary>
        void RemoveDisplayedArea(InjuryArea area)
        {
            int i = 0;

            while (i < DisplayedAreas.Count)
            {
                InjuryImage displayedArea = DisplayedAreas[i];
                if (displayedArea.Area == area)
                {
                    _bodyLayout.Children.Remove(displayedArea.AreaImage);
                    DisplayedAreas.Remove(displayedArea);
                }

                i += 1;
            }
        }
    }
}
