using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Custom_Rendered;
using SafetyProduct.Enums;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.CustomControls
{
    /// <summary>
    /// Lower-body injury picker. It shows a front or back outline and toggles an area's selection
    /// when the user taps it. Each selected area that belongs to the current side is drawn as a
    /// semi-transparent overlay image.
    /// </summary>
    public class InjurySelectionLowerBodyView : GestureView
    {
        //Source Images
        string _frontImage;
        string _backImage;

        //View Display Variables
        Layout<View> _bodyLayout;
        InjuryLocation[] _locations;
        Image _bodyBG;

        private bool _backSelection;

        public List<InjuryImage> DisplayedAreas;
        public Action<string> OnAreaSelected;

        /// <summary>
        /// Indexes into _locations for front-side areas. The entry at index i belongs to the
        /// InjuryArea whose value is i + 1, which is why AttemptShowArea tests (int)area - 1
        /// against this list.
        /// </summary>
        public static List<int> FrontIndexes = new List<int> { 6, 61, 12, 13, 14, 64, 15, 16, 62, 7, 8, 9, 65, 10, 11 };
        /// <summary>
        /// Indexes into _locations for back-side areas, using the same offset of one from the enum
        /// values as FrontIndexes.
        /// </summary>
        public static List<int> BackIndexes = new List<int> { 41, 37, 40, 36, 39, 35, 38, 34, 33 };

        //Default native image sizing (Original .png dimensions)
        Point _imageAspect = new Point(700, 700);


        public bool BackSelection
        {
            get
            {
                return _backSelection;
            }
            // The field must be assigned before ClearAllShowing runs, because that method picks
            // the background image from _backSelection.
            set
            {
                _backSelection = value;
                // Every overlay is dropped and rebuilt from the shared selection. AttemptShowArea
                // skips areas belonging to the other side, so only the new side's saved areas
                // reappear.
                ClearAllShowing();

                //Populate the location graphics for areas we already have saved relative to the viewpoint
                foreach (InjuryArea area in ReportData.SharedInstance.SelectedInjuryAreas)
                {
                    this.AttemptShowArea(area);
                }
            }
        }

        public InjurySelectionLowerBodyView()
        {
            //Select the Appropriate background image based on Theme
            if (App.AppTheme == "dark")
            {
                _frontImage = "LowerBodyWhite.png";
                _backImage = "LowerBodyWhite.png";
            }
            else
            {
                _frontImage = "bodyfrontlowerbody.png";
                _backImage = "bodybacklowerbody.png";
            }


            Padding = new Thickness(0, 0, 0, 0);

            DisplayedAreas = new List<InjuryImage>();

            _bodyLayout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            //Load in, and calculate the appropriate size for our displayed body outline
            IDeviceInfoLegacy deviceInfo = DependencyService.Get<IDeviceInfoLegacy>();

            double desiredWidth = deviceInfo.ScreenSize.Width;
            // The source image is 700 by 700, so the ratio is 1 and the height equals the width.
            // For example, a screen width of 375 gives a height of 375.
            double desiredHeight = desiredWidth * (_imageAspect.Y / _imageAspect.X);       //Y is height, X is width

            _bodyBG = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = _frontImage,
                Aspect = Aspect.AspectFit,
                WidthRequest = desiredWidth,
                HeightRequest = desiredHeight,
            };

            _bodyLayout.Children.Add(_bodyBG);

            //Enable gesturing for tapping body locations
            TapDetected += OnTapRecognized;

            Children.Add(_bodyLayout);

            //Import Injury Locations from embedded file
            IFileHandler fileHandler = DependencyService.Get<IFileHandler>();

            string jsonContents = fileHandler.LoadInjuryLocationsText();
            // Only indexes listed in FrontIndexes and BackIndexes are read, so the array needs at
            // least 66 entries to reach index 65.
            _locations = Newtonsoft.Json.JsonConvert.DeserializeObject<InjuryLocation[]>(jsonContents);
        }

        /// <summary>
        /// Toggles an area in the shared selection. An area that is added may stay hidden if it
        /// belongs to the other side. The event fires on both add and remove.
        /// </summary>
        public void DidSelectArea(InjuryArea area)
        {

            if (ReportData.SharedInstance.SelectedInjuryAreas.Contains(area))
            {
                ReportData.SharedInstance.SelectedInjuryAreas.Remove(area);
                this.RemoveDisplayedArea(area);
            }
            else
            {
                ReportData.SharedInstance.SelectedInjuryAreas.Add(area);
                this.AttemptShowArea(area);
            }

            //Fire Event to other templates selecting an item
            OnAreaSelected?.Invoke(BodyPickerHelper.CreateInjuriesString(FrontIndexes, BackIndexes));
        }

        /// <summary>
        /// Shows an overlay only for areas on the current side. Repeated calls for the same area
        /// add nothing.
        /// </summary>
        public void AttemptShowArea(InjuryArea area)
        {
            //Confirm we are in the correct display mode that we should be showing this area
            if (BackSelection)
            {
                //Back mode, do we have this one anywhere? Front indexes are 1 lower than the enum starts.. enums start @ 1 for this to work
                if (!BackIndexes.Contains((int)area - 1))
                {
                    return;
                }
            }
            else
            {
                //Front Selection Mode
                if (!FrontIndexes.Contains((int)area - 1))
                {
                    return;
                }

            }

            //Do we already have this one now?
            if (DisplayedAreas.FirstOrDefault(d => d.Area == area) == null)
            {
                //We don't already have one, lets show it
                //Calculate the Image to display
                ImageSource imageSource;
                switch (area)
                {
                    case InjuryArea.Groin:
                        imageSource = "body07.png";
                        break;
                    case InjuryArea.Right_Hip:
                        imageSource = "body62.png";
                        break;
                    case InjuryArea.Front_Right_Thigh:
                        imageSource = "body13.png";
                        break;
                    case InjuryArea.Front_Left_Thigh:
                        imageSource = "body08.png";
                        break;
                    case InjuryArea.Front_Left_Knee:
                        imageSource = "body09.png";
                        break;
                    case InjuryArea.Front_Left_Lower_Leg:
                        imageSource = "body10.png";
                        break;
                    case InjuryArea.Front_Left_Foot:
                        imageSource = "body11.png";
                        break;
                    case InjuryArea.Left_Toes:
                        imageSource = "body12.png";
                        break;
                    case InjuryArea.Left_Hip:
                        imageSource = "body63.png";
                        break;

                    case InjuryArea.Right_Ankle:
                        imageSource = "bodyback38.png";
                        break;

                    case InjuryArea.Left_Ankle:
                        imageSource = "bodyback42.png";
                        break;

                    case InjuryArea.Front_Right_Knee:
                        imageSource = "body14.png";
                        break;

                    case InjuryArea.Front_Right_Lower_Leg:
                        imageSource = "body15.png";
                        break;

                    case InjuryArea.Front_Right_Foot:
                        imageSource = "body16.png";
                        break;

                    case InjuryArea.Right_Toes:
                        imageSource = "body17.png";
                        break;

                    case InjuryArea.Buttocks:
                        imageSource = "bodyback34";
                        break;

                    case InjuryArea.Back_Right_Thigh:
                        imageSource = "bodyback35";
                        break;

                    case InjuryArea.Back_Right_Knee:
                        imageSource = "bodyback36.png";
                        break;

                    case InjuryArea.Back_Right_Lower_Leg:
                        imageSource = "bodyback37";
                        break;
                    case InjuryArea.Back_Left_Thigh:
                        imageSource = "bodyback39";
                        break;

                    case InjuryArea.Back_Left_Knee:
                        imageSource = "bodyback40";
                        break;

                    case InjuryArea.Back_Left_Lower_Leg:
                        imageSource = "bodyback41";
                        break;

                    case InjuryArea.Front_Left_Ankle:
                        imageSource = "body66.png";
                        break;

                    case InjuryArea.Front_Right_Ankle:
                        imageSource = "body65.png";
                        break;
                    default:
                        // Any area without its own image falls back to the plain front outline.
                        imageSource = _frontImage;
                        break;
                }

                // The overlay uses the same size, aspect and alignment as the background, so it
                // lines up with the outline.
                Image newImageView = new Image
                {
                    Source = imageSource,
                    WidthRequest = _bodyBG.WidthRequest,
                    HeightRequest = _bodyBG.HeightRequest,
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.Center,
                };

                _bodyLayout.Children.Add(newImageView);

                InjuryImage newInjuryImage = new InjuryImage
                {
                    Area = area,
                    AreaImage = newImageView
                };
                // Below full opacity, so the outline underneath stays partly visible.
                newInjuryImage.AreaImage.Opacity = 0.8;
                DisplayedAreas.Add(newInjuryImage);
            }


        }

        private void OnTapRecognized(object sender, EventArgs e)
        {
            //Calculate the current tap point
            Point tapPoint = ((TapGestureEventArgs)e).TapLocation;

            //We have to determine the location of the injury based off of the Point in the image, and the aspect ratio of the image
            LineSegment tapLineSegment = new LineSegment(new Point(0, 0), tapPoint);

            //Front or Back?
            if (BackSelection)
            {
                CheckBackSideTap(tapLineSegment);
            }
            else
            {
                CheckFrontSideTap(tapLineSegment);
            }
        }

        private void CheckFrontSideTap(LineSegment tapLineSegment)
        {
            //Get the area that is tapped into
            for (int i = 0; i <= 66; i++)
            {
                if (FrontIndexes.Contains(i))
                {
                    InjuryLocation location = _locations[i];
                    //Did the line segment touch into (or about to be into), our area
                    if (tapLineSegment.SegmentEndInArea(location.Points))
                    {
                        //We found our area
                        DidSelectArea(location.Area);
                        break;
                    }
                }
            }
        }

        private void CheckBackSideTap(LineSegment tapLineSegment)
        {
            //Get the area that is tapped into
            for (int i = 0; i <= 66; i++)
            {
                //Confirm that this is a back index
                if (BackIndexes.Contains(i))
                {
                    InjuryLocation location = _locations[i];
                    //Did the line segment touch into (or about to be into), our area
                    if (tapLineSegment.SegmentEndInArea(location.Points))
                    {
                        //We found our area
                        DidSelectArea(location.Area);
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// Removes only the overlay images. The background stays in the layout, and its source is
        /// switched to match the current side.
        /// </summary>
        void ClearAllShowing()
        {
            //Clear Children from the layout for Displayed Areas
            foreach (InjuryImage injuryImage in DisplayedAreas)
            {
                _bodyLayout.Children.Remove(injuryImage.AreaImage);
            }
            DisplayedAreas.Clear();

            //Change the image to the 'Back' image to signify that area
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
        /// Each area has at most one overlay, so at most one entry matches here.
        /// </summary>
        private void RemoveDisplayedArea(InjuryArea area)
        {
            for (int i = 0; i < DisplayedAreas.Count; i++)
            {
                InjuryImage currentImage = DisplayedAreas[i];
                if (currentImage.Area == area)
                {
                    //Remove the image from the main thread layout system.. otherwise we could have a thread not rendered safe crash
                    _bodyLayout.Children.Remove(currentImage.AreaImage);
                    DisplayedAreas.Remove(currentImage);
                }
            }
        }
    }
}
