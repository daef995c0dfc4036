/*
 * Holds one line of question summary text, its style, and an optional image URI.
 */
using SafetyProduct.Constants;
using Xamarin.Essentials;

namespace SafetyProduct.Legacy.ViewModels
{
    public class QuestionsSummaryDataModel
    {
        public TextStyleEnum TextStyle { get; set; }
        public string TextData { get; set; }
        public string ImageUri { get; set; }
    }
}
