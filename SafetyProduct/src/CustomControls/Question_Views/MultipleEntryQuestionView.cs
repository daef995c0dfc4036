/*
 * Shows one labelled text entry for each available answer and enables Next only when every entry
 * holds non-whitespace text. Entries keep the same order as DisplayedQuestion.AnswerKeys, so entry
 * i is saved to and restored from key i through ReportData.SharedInstance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls.Question_Views
{
    public class MultipleEntryQuestionView : QuestionView
    {
        /// <summary>
        /// Same order as AvailableAnswers, so an entry's index matches its answer key.
        /// </summary>
        public List<CustomBorderEntry> Entries { get; set; } = new List<CustomBorderEntry>();

        public MultipleEntryQuestionView(Legacy.Data.Audit.QuestionObject questionObject)
            : base(questionObject)
        {
            StackLayout layout = this.contentLayout;
            layout.Padding = new Thickness(20.0);
            foreach (string availableAnswer in questionObject.AvailableAnswers)
            {
                CustomBorderEntry entry = new CustomBorderEntry()
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HasBorder = true,
                    HeightRequest = 45.0
                };
                entry.TextColor = App.LookupColor("BlueTextColor");
                entry.BackgroundColor = App.LookupColor("backgroundEditorColor");
                CustomBorderEntry customBorderEntry = entry;
                ((InputView) customBorderEntry).TextChanged -= new EventHandler<TextChangedEventArgs>(this.Validate);
                ((InputView) customBorderEntry).TextChanged += new EventHandler<TextChangedEventArgs>(this.Validate);
                this.Entries.Add(customBorderEntry);
                layout.Children.Add((View) new StandardLabel()
                {
                    Text = availableAnswer
                });
                layout.Children.Add((View) customBorderEntry);
            }
        }

        public override async Task GetUserAnswer()
        {
            // Writes each entry's text under the key at the same index, so AnswerKeys must have at
            // least as many keys as there are entries.
            for (int index = 0; index < this.Entries.Count; ++index)
                Legacy.Data.Audit.ReportData.SharedInstance.SetQuestionAnswer(this.DisplayedQuestion.AnswerKeys[index], this.Entries[index].Text, false, Legacy.Data.Audit.SpecialQuestionType.None);
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();
            
            // Refills each entry from the stored statement answer for its key.
            for (int index = 0; index < this.Entries.Count; ++index)
                 this.Entries[index].Text = Legacy.Data.Audit.ReportData.SharedInstance.GetStatementDataAnswer(this.DisplayedQuestion.AnswerKeys[index], Legacy.Data.Audit.SpecialQuestionType.None);

            // Called directly so the Next state is set even when restoring changed no text.
            this.Validate((object) this, EventArgs.Empty);
        }

        public override void CleanUp()
        {
        }

        public void Validate(object o, EventArgs e)
        {
            // For example, entries "A" and " " contain a whitespace-only entry, so Next is
            // disabled. With no entries, Any is false and Next is enabled.
            this.NavPage.SetNextButtonEnabled(!((IEnumerable<CustomBorderEntry>) this.Entries).Any<CustomBorderEntry>((Func<CustomBorderEntry, bool>) (entr => string.IsNullOrWhiteSpace(entr.Text))));
        }
    }
}
