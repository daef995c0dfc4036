/*
 * Typography constants: font family names and sizes for text, buttons, entries, editors and
 * summary question and response text, with the default names aliasing the bold and regular
 * families. Because they are const, the values are copied into every referencing assembly at
 * compile time.
 */
namespace SafetyProduct.Resources
{
    public static class Fonts
    {
        public const string BoldFontName = "Inter-Bold";
        public const string RegularFontName = "Inter-Regular";
        public const string DefaultTextFont = RegularFontName;
        public const string DefaultButtonFont = "Inter-SemiBold";
        public const string DefaultEntryFont = RegularFontName;
        public const string DefaultEditorFont = RegularFontName;
        public const string SummaryQuestionFont = BoldFontName;
        public const string SummaryResponseFont = RegularFontName;
        public const double DefaultButtonFontSize = 16;
        public const double DefaultEntryFontSize = 16;
        public const double DefaultEditorFontSize = 16;
        public const double SummaryQuestionFontSize = 16;
        public const double SummaryResponseFontSize = 14;
    }
}
