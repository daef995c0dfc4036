/*
 * Shows a question as a radio list and stores the picked option in ReportData. ObservationType
 * drops its last option when the Security/Social Concern setting is off, and
 * WhatTheTrafficCondition is centred and stored as a TrafficConditionsEnumeration name under
 * AnswerKeys[0] instead of as an answer key. RetrieveStoredAnswers restores the selection with
 * _isLoading true, and ItemSelected skips clearing Property_PropertyOwner's damage answers while
 * that flag is set. Any pick enables Next.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Contracts.Data;
using Prism.Ioc;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls.Question_Views
{
    public class SingleSelectionQuestionView : QuestionView
    {
        /// <summary>
        /// Resolved in the constructor from the App's Prism container.
        /// </summary>
        readonly Contracts.Data.ISettingsManager _settings;

        RadioSelection _answerSelection;

        /// <summary>
        /// True only while RetrieveStoredAnswers is running.
        /// </summary>
        bool _isLoading = false;


        public SingleSelectionQuestionView(QuestionObject question) : base(question)
        {
            if (_settings == null)
            {
                _settings = (Application.Current as App).Container.Resolve<ISettingsManager>();
            }

            // remove 'Security/Social Concern' from list of answers if its disabled in the feature toggles
            if (!_settings.IsSecuritySocialConcernEnabled 
                  && DisplayedQuestion.QId == QuestionID.ObservationType 
                  && question.AvailableAnswers.Length == 5)
            {
                // With exactly five answers the last is removed, leaving four;
                // DisplayedQuestion.AvailableAnswers itself is replaced, so later reads see the
                // shorter array.
                List<string> availableAnswers = new List<string>(DisplayedQuestion.AvailableAnswers);

                int lastIndex = DisplayedQuestion.AvailableAnswers.Length - 1;
                if (lastIndex >= 0)
                {
                    availableAnswers.RemoveAt(lastIndex);
                }

                DisplayedQuestion.AvailableAnswers = availableAnswers.ToArray();
            }

            // Built after the trimming, so the radio list uses the trimmed answers.
            _answerSelection = new RadioSelection(DisplayedQuestion.AvailableAnswers);
            _answerSelection.Padding = new Thickness(20, 0);
            _answerSelection.ItemSelected += ItemSelected;

            contentLayout.Margin = new Thickness(0, 15, 0, 0);
            contentLayout.Children.Add(_answerSelection);

            if (DisplayedQuestion.QId == QuestionID.WhatTheTrafficCondition)
            {
                CenterQuestions();
            }
        }

        void CenterQuestions()
        {
            contentLayout.HorizontalOptions = LayoutOptions.Center;
            _answerSelection.HorizontalOptions = LayoutOptions.Center;
        }

        /// <summary>
        /// Nothing is stored when no option is selected; other questions store AnswerKeys[index]
        /// under the last key and then run ExecuteOnAnswer.
        /// </summary>
        public async override Task GetUserAnswer()
        {
            if (_answerSelection.SelectedIndex != -1)
            {
                if (DisplayedQuestion.QId != QuestionID.WhatTheTrafficCondition)
                {
                    int index = _answerSelection.SelectedIndex;

                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[DisplayedQuestion.AnswerKeys.Length - 1],
                                                                DisplayedQuestion.AnswerKeys[index]);

                DisplayedQuestion.ExecuteOnAnswer(NavPage);
                }
            else
                {
                    string selectedAnswer = DisplayedQuestion.AvailableAnswers[_answerSelection.SelectedIndex];

                    // The option index is cast directly to the enum, so option order must match
                    // enum values; index 0 stores the name of the member valued 0, and
                    // ExecuteOnAnswer is not run here.
                    var trafficEnum = (Enums.TrafficConditionsEnumeration)_answerSelection.SelectedIndex;

                    ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0], trafficEnum.ToString());
                }
            }
        }

        public override void RetrieveStoredAnswers()
        {
            base.RetrieveStoredAnswers();

            _isLoading = true;

            if (DisplayedQuestion.QId != QuestionID.WhatTheTrafficCondition)
            {
                base.RetrieveStoredAnswers();

                string answer;
                // Searches every key except the last for the stored value and selects the first
                // match; with keys [a, b, c, result] and stored b, index 1 is chosen. Next is
                // enabled only if an option ends up selected.
                if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(DisplayedQuestion.AnswerKeys[DisplayedQuestion.AnswerKeys.Length - 1], out answer))
                {
                    for (int i = 0; i < DisplayedQuestion.AnswerKeys.Length - 1; i++)
                    {
                        if (DisplayedQuestion.AnswerKeys[i] == answer)
                        {
                            _answerSelection.SelectedIndex = i;
                            break;
                        }
                    }

                    NavPage.SetNextButtonEnabled(_answerSelection.SelectedIndex != -1);
                }
                else
                {
                    NavPage.SetNextButtonEnabled(false);
                }
            }
            else 
            {
                // The stored enum name is parsed back and its numeric value becomes the index; an
                // unparsable value leaves the selection and Next unchanged.
                var value = ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[0]);
                if (Enum.TryParse<Enums.TrafficConditionsEnumeration>(value, out var condition))
                {
                    _answerSelection.SelectedIndex = (int)condition;
                }  
            }


            _isLoading = false;
        }

        /// <summary>
        /// Detaches the selection handler attached in the constructor.
        /// </summary>
        public override void CleanUp()
        {
            _answerSelection.ItemSelected -= ItemSelected;
        }

        /// <summary>
        /// For Property_PropertyOwner outside loading, blanks the twelve damage-category answers on
        /// every owner change; every selection then enables Next.
        /// </summary>
        void ItemSelected(object sender, System.EventArgs args)
        {
            if (DisplayedQuestion.QId == QuestionID.Property_PropertyOwner 
                    && !_isLoading)
            {
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.DamagedVehicle, "");
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.DamagedMobileHeavyEquipment, "");
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.DamagedToolsParts, "");
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.DamagedProcessEquipment, "");
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.DamagedUtility, "");
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.DamagedRawMaterialsFinishedProduct, "");
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.DamagedOther, "");
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.DamagedBuldingStructure, "");
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.DamagedFloorsWalls, "");
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.DamagedAppliances, "");
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.DamagedCutleryDishesGlass, "");
                ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.DamagedFurniture, "");
            }
            NavPage.SetNextButtonEnabled(true);
        }
    }
}
