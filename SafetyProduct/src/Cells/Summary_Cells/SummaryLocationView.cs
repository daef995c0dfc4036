/*
 * Shows a location summary block with three question-and-answer pairs: a combined location line,
 * location details, and a GPS address. Answers come from a dictionary and are read by position in
 * the question's AnswerKeys: 0 area, 1 location text, 2 GPS address, 3 details, 4 facility
 * location ID. The facility ID is looked up in the shared ReportData location list, and only a
 * location flagged IsOther adds its name to the combined line. The block's width comes from the
 * device screen width minus the inherited layout padding and the edit button width.
 */
using System.Linq;
using Xamarin.Forms;
using SafetyProduct.Contracts.Dependencies;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;

namespace SafetyProduct.Cells.Summary_Cells
{
    public class SummaryLocationView : SummaryPortionView
    {
        /// <summary>
        /// Built from the area, then ", ", an optional facility name prefix, and the location text.
        /// </summary>
        private string _locationText;

        /// <summary>
        /// question.AnswerKeys needs at least five entries, because index 4 is read.
        /// </summary>
        public SummaryLocationView(QuestionObject question, System.Collections.Generic.Dictionary<string, string> answers)
        {
            _locationText = string.Empty;

            string areaText;
            // If the area key is missing, the text stays empty, so the combined line can start
            // with ", ".
            if (answers.TryGetValue(question.AnswerKeys[0], out areaText))
            {
                _locationText += areaText;
            }

            string locationText;

            string facilityType = string.Empty;
            string facilityLocationId;
            // Matches by comparing each location's ID, as a string, with the stored answer. No
            // match, or a match that is not flagged IsOther, leaves facilityType empty.
            if (answers.TryGetValue(question.AnswerKeys[4], out facilityLocationId))
            {
                Data.WebServices.Response_Objects.LocationResponse selectedLocation = Legacy.Data.Audit.ReportData.SharedInstance.LocationList.FirstOrDefault(location => location.ID.ToString() == facilityLocationId);
                if (selectedLocation != null && selectedLocation.IsOther)
                {
                    facilityType = selectedLocation.Name + " - ";
                }
            }

            // A missing or empty location text also drops the facility prefix, because the two are
            // added together. Example: area "Yard", a facility named "Other" flagged IsOther, and
            // text "Gate B" give "Yard, Other - Gate B".
            if (answers.TryGetValue(question.AnswerKeys[1], out locationText) && !string.IsNullOrEmpty(locationText))
            {
                _locationText += ", " + facilityType + locationText;
            }

            string gpsAddress;
            // A missing key leaves these values null, so the matching labels show no text.
            answers.TryGetValue(question.AnswerKeys[2], out gpsAddress);

            string locationDetails;
            answers.TryGetValue(question.AnswerKeys[3], out locationDetails);

            var areaQuestionLabel = new Label
            {
                FontFamily = Fonts.SummaryQuestionFont,
                FontSize = Fonts.SummaryQuestionFontSize,
                Text = LocalizationStrings.Location
            };

            areaQuestionLabel.TextColor = App.LookupColor("BlueTextColor");

            var areaResponseLabel = new Label
            {
                FontFamily = Fonts.SummaryResponseFont,
                FontSize = Fonts.SummaryResponseFontSize,
                Text = _locationText
            };

            areaResponseLabel.TextColor = App.LookupColor("BlueTextColor");

            var areaQuestionAnswerGroup = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 4,
                Children =
                {
                    areaQuestionLabel,
                    areaResponseLabel
                }
            };

            var gpsQuestionLabel = new Label
            {
                FontFamily = Fonts.SummaryQuestionFont,
                FontSize = Fonts.SummaryQuestionFontSize,
                Text = LocalizationStrings.GPSLocation
            };

            gpsQuestionLabel.TextColor = App.LookupColor("BlueTextColor");

            var gpsResponseLabel = new Label
            {
                FontFamily = Fonts.SummaryResponseFont,
                FontSize = Fonts.SummaryResponseFontSize,
                Text = gpsAddress
            };

            gpsResponseLabel.TextColor = App.LookupColor("BlueTextColor");

            var gpsQuestionAnswerGroup = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 4,
                Children =
                {
                    gpsQuestionLabel,
                    gpsResponseLabel
                }
            };

            var locationQuestionLabel = new Label
            {
                FontFamily = Fonts.SummaryQuestionFont,
                FontSize = Fonts.SummaryQuestionFontSize,
                Text = LocalizationStrings.LocationDetails,
            };

            locationQuestionLabel.TextColor = App.LookupColor("BlueTextColor");

            var locationResponseLabel = new Label
            {
                FontFamily = Fonts.SummaryResponseFont,
                FontSize = Fonts.SummaryResponseFontSize,
                Text = locationDetails
            };

            locationResponseLabel.TextColor = App.LookupColor("BlueTextColor");

            var locationDetailsQuestionAnswerGroup = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 4,
                Children =
                {
                    locationQuestionLabel,
                    locationResponseLabel
                }
            };

            // Example: screen width 400, padding 10 and 10, and edit button 50 give a width of
            // 330. The children appear as area, details, then GPS, which is not the key order.
            var answerLayout = new StackLayout
            {
                WidthRequest = DependencyService.Get<IDeviceInfoLegacy>().ScreenSize.Width - (ViewLayout.Padding.Left + ViewLayout.Padding.Right + EditButton.WidthRequest),
                Orientation = StackOrientation.Vertical,
                Spacing = 8,
                Children =
                {
                    areaQuestionAnswerGroup,
                    locationDetailsQuestionAnswerGroup,
                    gpsQuestionAnswerGroup,
                }
            };

            ViewLayout.Children.Insert(0, answerLayout);
        }

        /// <summary>
        /// Adds nothing beyond the base cleanup.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
        }
    }
}
