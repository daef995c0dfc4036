/*
 * Shows an asset answer in a summary as a vertical stack of the question, the answer, the asset's
 * text form and its formatted location. The stack is inserted as the first child of the layout
 * inherited from SummaryPortionView. The base constructor runs before this body, so anything it
 * already placed in ViewLayout stays and follows the new stack.
 */
using SafetyProduct.Cells.Summary_Cells;
using SafetyProduct.Models.RemoteModels.General;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Cells.SummaryCells
{
    public class SummaryAssetView : SummaryPortionView
    {
        public SummaryAssetView(string questionText, string answerText, AssetModelRmt assetModelRmt)
        {
            var questionLabel = new Label()
            {
                FontFamily = Fonts.SummaryQuestionFont,
                FontSize = Fonts.SummaryQuestionFontSize,
                Text = questionText,
                TextColor = App.LookupColor("BlueTextColor"),
                VerticalOptions = LayoutOptions.Center
            };

            var responseLabel = new Label()
            {
                FontFamily = Fonts.SummaryResponseFont,
                FontSize = Fonts.SummaryResponseFontSize,
                Text = answerText,
                TextColor = App.LookupColor("BlueTextColor"),
                VerticalOptions = LayoutOptions.Center
            };

            // The text comes from the asset's own ToString, so a null assetModelRmt throws here
            // before anything is added. The 7-unit vertical margin sets it apart from the answer
            // above and the location below.
            var assetName = new Label()
            {
                FontFamily = Fonts.SummaryResponseFont,
                FontSize = Fonts.SummaryResponseFontSize,
                Text = assetModelRmt.ToString(),
                TextColor = App.LookupColor("BlueTextColor"),
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 7)
            };

            // Joins the localized label and the location with a colon and space, so label L and
            // location X read "L: X".
            var assetLocation = new Label()
            {
                FontFamily = Fonts.SummaryResponseFont,
                FontSize = Fonts.SummaryResponseFontSize,
                Text = $"{LocalizationStrings.FacilityLocation}: {assetModelRmt.FormattedLocation}",
                TextColor = App.LookupColor("BlueTextColor"),
                VerticalOptions = LayoutOptions.Center
            };

            var stack1 = new StackLayout()
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 4,
                HorizontalOptions = LayoutOptions.Start
            };
            stack1.Children.Add(questionLabel);
            stack1.Children.Add(responseLabel);
            stack1.Children.Add(assetName);
            stack1.Children.Add(assetLocation);

            // Index 0 places the stack ahead of every child already in ViewLayout.
            ViewLayout.Children.Insert(0, stack1);
        }
    }
}
