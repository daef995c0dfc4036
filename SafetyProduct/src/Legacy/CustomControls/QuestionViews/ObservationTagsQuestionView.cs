/*
 * Shows one checkbox per observation tag belonging to the business unit of the current statement's
 * facility. The checked tag IDs are stored as a JSON integer array under the ObservationTags
 * answer. RetrieveStoredAnswers builds the UI, either by restoring a stored selection or by
 * calling CreateUI, and both paths first reset the area through CreateButtonsArea. _answerButtons
 * is filled in the same order as GetActualtagsModelsListBySelectedFacility returns tags, so
 * GetUserAnswer maps checkbox i to tag i by position. If the tag list isn't loaded, a notice is
 * shown and Next is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.CustomControls;
using SafetyProduct.CustomControls.Question_Views;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Resources;
using SafetyProduct.Models.DomainModels.Observations;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.CustomControls.QuestionViews
{
    public class ObservationTagsQuestionView : QuestionView
	{
		StackLayout _buttonsLayout;
        QuestionObject _question;
        /// <summary>
        /// Holds the boxes reported as checked through CheckboxChanged; its Count drives the Next
        /// button and gates GetUserAnswer.
        /// </summary>
        List<Checkbox> _checkedBoxes = new List<Checkbox>();
        /// <summary>
        /// Index-aligned with the filtered tag list, a fact GetUserAnswer relies on to turn
        /// positions into tag IDs.
        /// </summary>
        List<Checkbox> _answerButtons;

        public ObservationTagsQuestionView(QuestionObject question):base(question)
        {
            this._question = question;
        }

        public override System.Threading.Tasks.Task GetUserAnswer()
        {
            // Nothing is stored and ExecuteOnAnswer isn't called unless at least one box has been
            // checked.
            if (_checkedBoxes.Count > 0)
            {
                var answers = new List<int>();

                var actualtagsModelsListBySelectedFacility = GetActualtagsModelsListBySelectedFacility();

                for (int i = 0; i < _answerButtons.Count; i++)
                {
                    if (_answerButtons[i].IsSelected)
                    {
                        // The ID goes through ToString and a parse; a failed parse leaves 0, which
                        // is still added.
                        int.TryParse(actualtagsModelsListBySelectedFacility[i].ID.ToString(), out int currentAnsver);
                        answers.Add(currentAnsver);
                    }
                }

                // For example, if the boxes at positions 0 and 2 are checked and their tags have
                // IDs 7 and 12, the stored answer is "[7,12]".
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.CompanyTag.ObservationTags, JsonConvert.SerializeObject(answers), false, SpecialQuestionType.None);
                this.DisplayedQuestion.ExecuteOnAnswer(this.NavPage);
            }
            return System.Threading.Tasks.Task.CompletedTask;
        }

        void CreateUI()
        {
            this.CreateButtonsArea();

            if (TagsSingletone.GetInstance().TagsModelsList != null)
            {
                // The displayed names come from the facility-filtered tag list, while AnswerKeys
                // below are taken from the full, unfiltered list.
                _question.AvailableAnswers = GetActualtagsModelsListBySelectedFacility()?.Select(tag => tag.Name).ToArray();
                
                _question.AnswerKeys = TagsSingletone.GetInstance().TagsModelsList?.Select(tag => tag?.ID.ToString()).ToArray();

                _answerButtons.Clear();
                _buttonsLayout.Children.Clear();
                this.contentLayout.Children.Remove(_buttonsLayout);

                foreach (var answer in _question.AvailableAnswers)
                {
                    Checkbox checkbox = new Checkbox(answer);
                    checkbox.CheckboxChanged += CheckboxSelected;

                    _answerButtons.Add(checkbox);
                    _buttonsLayout.Children.Add(checkbox);
                }

                this.contentLayout.Children.Add(_buttonsLayout);

                // CreateButtonsArea has just emptied _checkedBoxes, so Next starts disabled until
                // a box is checked.
                this.NavPage?.SetNextButtonEnabled(_checkedBoxes?.Count > 0);
            }
            else
            {
                StandardLabel noTagsActiveLabel = new StandardLabel()
                {
                    Text = LocalizationStrings.NoActiveObservation,
                    FontSize = 18,
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                };

                this.contentLayout.Children.Add(noTagsActiveLabel);
                // With no tag list loaded there is nothing to pick, so the user may continue.
                NavPage.SetNextButtonEnabled(true);
            }

            this.contentLayout.Margin = new Thickness(0, 15, 0, 0);
        }

        void CheckboxSelected(object sender, EventArgs e)
        {
            var checkbox = (Checkbox)sender;
            HandleCheckboxCheckedChanged(checkbox);
        }

        void HandleCheckboxCheckedChanged(Checkbox checkbox)
        {
            if (checkbox.IsSelected)
            {
                // Duplicates are not checked for here; the list holds whatever select and deselect
                // events arrive.
                _checkedBoxes.Add(checkbox);
            }
            else
            {
                _checkedBoxes.Remove(checkbox);
            }
            NavPage.SetNextButtonEnabled(_checkedBoxes.Count > 0);
        }

        /// <summary>
        /// Resets the checked list, creates a new button list and layout, and empties
        /// contentLayout, so rebuilding never leaves the previous checkboxes on screen.
        /// </summary>
        void CreateButtonsArea()
        {
            _checkedBoxes?.Clear();

            _answerButtons = new List<Checkbox>();

            _buttonsLayout = new StackLayout()
            {
                Spacing = 4,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Padding = new Thickness(20, 0, 20, 0)
            };

            contentLayout.Children.Clear();
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();
            // Despite its name, this becomes true as soon as any single stored ID matches a shown
            // tag.
            var isSelectedAll = false;

            if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(StatementProperties.CompanyTag.ObservationTags, out var currentAnsver))
            {
                if (currentAnsver != null && TagsSingletone.GetInstance().TagsModelsList != null)
                {
                    this.CreateButtonsArea();

                    var selectedAnswers = JsonConvert.DeserializeObject<List<int>>(currentAnsver);

                    foreach (var item in GetActualtagsModelsListBySelectedFacility())
                    {
                        Checkbox checkbox = new Checkbox(item.Name);
                        checkbox.CheckboxChanged += CheckboxSelected;

                        // Because FirstOrDefault on ints returns 0 when nothing matches, a tag
                        // whose ID is 0 is never treated as selected.
                        if (selectedAnswers.FirstOrDefault(tag => tag == item.ID) != default)
                        {
                            checkbox.IsSelected = true;
                            isSelectedAll = true;
                        }
                        else
                        {
                            checkbox.IsSelected = false;
                        }

                        _answerButtons.Add(checkbox);
                        this._buttonsLayout.Children.Add(checkbox);
                    }


                    this.contentLayout.Margin = new Thickness(0, 15, 0, 0);

                    this.contentLayout.Children.Add(this._buttonsLayout);

                    // Next is enabled only if at least one restored box was selected.
                    NavPage.SetNextButtonEnabled(isSelectedAll);
                }
                else
                {
                    // A null stored value or a missing tag list falls back to building a fresh,
                    // unselected UI.
                    CreateUI();
                }
            }
            else
            {
                CreateUI();
            }
        }

        public override void CleanUp()
        {
            // Detaches the handlers from every checkbox created during the last build.
            if (_answerButtons != null)
            {
                foreach (var checkbox in _answerButtons)
                {
                    checkbox.CheckboxChanged -= CheckboxSelected;
                }
            }
        }

        private List<TagsModel> GetActualtagsModelsListBySelectedFacility()
        {
            // Finds the user facility matching the statement. When none matches, bUId stays 0 and
            // only tags listing business unit 0 are shown.
            var selectedStatement = ReportData.SharedInstance.UserFacilities.FirstOrDefault(f => f.FacilityId == ReportData.SharedInstance.CurrentStatementData.FacilityId);
            var bUId = 0;
            if (selectedStatement != null)
            {
                bUId = selectedStatement.BusinessUnitId;
            }

            // Returns null when no tag list is loaded. The "== true" comparison drops null tags
            // and tags with no BusinessUnits list.
            return TagsSingletone.GetInstance().TagsModelsList?.Where(tag => tag?.BusinessUnits?.Contains(bUId) == true).ToList();
        }

    }
}
