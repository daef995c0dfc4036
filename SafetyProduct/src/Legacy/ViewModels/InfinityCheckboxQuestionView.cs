/*
 * Builds a question page of checkboxes whose options come from the company data service, for
 * either the involved-working-situations question or the contribution-options question. The
 * constructor resolves the services and starts InitAsync, which loads the options and hands them
 * to CreateUi. CreateUi restores previously saved checked Ids from ReportData and adds one row per
 * usable option. When an option is flagged IsOther, it also adds a final Other row with a
 * free-text Entry. Every tap or text change updates the shared models in _checkboxList, then
 * SaveData writes the checked Ids as JSON and Validate enables or disables the Next button.
 */
using SafetyProduct.CustomControls;
using SafetyProduct.CustomControls.Question_Views;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Input;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Prism.Ioc;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Contracts.Services;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.ViewModels
{
    public class InfinityCheckboxQuestionView : QuestionView
    {
        /// <summary>
        /// Kept so that QId can select which service call, which statement fields and which Other
        /// answer key apply.
        /// </summary>
        private readonly QuestionObject _question;
        private readonly ICompanyDataProviderService _companyDataProviderService;
        private readonly ISettingsManager _settings;
        private ICommand _checkboxClickedCommand;
        private Entry _otherEntry;

        /// <summary>
        /// One model per displayed checkbox, in display order. The Other model, when present, is
        /// added after all regular options. SaveData and Validate read only this list, never the
        /// controls.
        /// </summary>
        private List<InvolvedWorkingSituationOptionCheckboxModel> _checkboxList;
        /// <summary>
        /// Id of the option flagged IsOther, set in CreateUi before AddIsOtherCheckbox runs. It
        /// stays 0 when the service returns no such option.
        /// </summary>
        private int _isOtherCheckboxId;

        public InfinityCheckboxQuestionView(QuestionObject question) : base(question)
        {
            _question = question;
            _checkboxList = new List<InvolvedWorkingSituationOptionCheckboxModel>();
            _companyDataProviderService = (App.Current as App).Container.Resolve<ICompanyDataProviderService>();
            _settings = (App.Current as App).Container.Resolve<ISettingsManager>();
            _checkboxClickedCommand =
                new Command<InvolvedWorkingSituationOptionCheckboxModel>(ExecuteCheckboxClickedCommand);
            // The returned task is not awaited, so the page has no Content until the options
            // arrive and CreateUi sets it.
            InitAsync();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Validate reaches the Next button through NavPage with a null check, so calling it
            // here sets the button state once the page is shown.
            Validate();
        }

        /// <summary>
        /// Nothing is left to collect here, because SaveData already writes the answer on every
        /// checkbox toggle and every Other text change.
        /// </summary>
        public override Task GetUserAnswer()
        {
            return Task.CompletedTask;
        }

        public override void CleanUp()
        {
        }

        /// <summary>
        /// Picks the service call by question Id. Any other question Id returns without building a
        /// UI. On a failed response a localized alert is shown and Content is left unset.
        /// </summary>
        async Task InitAsync()
        {
            IResponseData<List<InfinityCheckboxModel>> result;
            if (_question.QId == QuestionID.InvolvedWorkingSituations)
            {
                result = await _companyDataProviderService
                    .GetInvolvedWorkingSituationOptionsAsync();
            }
            else if (_question.QId == QuestionID.ContributionOptions)
            {
                result = await _companyDataProviderService
                    .GetContributionOptionsAsync();
            }
            else
            {
                return;
            }

            if (result.IsSuccess)
            {
                CreateUi(result);
            }
            else
            {
                await UserDialogs.Instance.AlertAsync(LocalizationStrings.GetOptionsError,
                    LocalizationStrings.Warning, LocalizationStrings.OK);
            }
        }

        /// <summary>
        /// The saved answer under the question's first answer key is expected to be a JSON array of
        /// option Ids, such as [3,7]. When nothing is saved, the list stays empty and every box
        /// starts unchecked.
        /// </summary>
        void CreateUi(IResponseData<List<InfinityCheckboxModel>> involvedWorkingSituationOptions)
        {
            var mainStack = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(15),
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            string savedAnswer =
                ReportData.SharedInstance.GetStatementDataAnswer(DisplayedQuestion.AnswerKeys[0]);
            List<int> savedList = new List<int>();
            if (savedAnswer != null)
            {
                savedList = JsonConvert.DeserializeObject<List<int>>(savedAnswer);
            }

            // Regular options are added first, so the Other row and its Entry sit at the bottom
            // and the Other model ends up last in _checkboxList.
            AddCheckboxItems(involvedWorkingSituationOptions, savedList, mainStack);

            // Only the first option flagged IsOther is used, and it is shown with the localized
            // Other label rather than its own titles.
            var isOther = involvedWorkingSituationOptions.Data.FirstOrDefault(x => x.IsOther == true);
            if (isOther?.IsOther == true)
            {
                bool isChecked = savedList.Any(x => x == isOther.Id);
                _isOtherCheckboxId = isOther.Id;
                AddIsOtherCheckbox(mainStack, isChecked, isOther.Id);
            }

            Validate();

            Content = mainStack;
            // Saving right away rewrites the restored selection in _checkboxList order and keeps
            // only Ids that were displayed. For example, a saved [7,3] becomes [3,7] when option 3
            // is listed first, and a saved Id with no row is dropped.
            SaveData();
        }

        /// <summary>
        /// Skips inactive options and any option flagged IsOther. The label is the title whose Id
        /// matches the user's language code, falling back to the first title. An option with no
        /// titles gets neither a row nor a model.
        /// </summary>
        void AddCheckboxItems(IResponseData<List<InfinityCheckboxModel>> involvedWorkingSituationOptions,
            List<int> savedList, StackLayout mainStack)
        {
            foreach (var model in involvedWorkingSituationOptions.Data)
            {
                if (model.IsActive)
                {
                    if (model.IsOther != true)
                    {
                        var name = model.Titles.FirstOrDefault(x => x.Id == _settings.UsersLanguageCode)?.Name;
                        if (name == null)
                        {
                            name = model.Titles.FirstOrDefault()?.Name;
                        }

                        if (name != null)
                        {
                            bool isChecked = savedList.Any(x => x == model.Id);
                            var involvedWorkingSituationOptionCheckboxModel =
                                new InvolvedWorkingSituationOptionCheckboxModel
                                {
                                    Id = model.Id, Name = name, IsChecked = isChecked
                                };
                            var stack = new StackLayout
                            {
                                Orientation = StackOrientation.Horizontal
                            };

                            var label = new Label
                            {
                                Text = involvedWorkingSituationOptionCheckboxModel.Name,
                                FontSize = 16,
                                TextColor = App.LookupColor("BlueTextColor"),
                                InputTransparent = true,
                                VerticalOptions = LayoutOptions.Center,
                            };
                            // The checkbox is input-transparent, so taps land on this container.
                            // Its recognizer runs _checkboxClickedCommand with the row's model,
                            // and the binding below redraws the box after the command flips
                            // IsChecked.
                            ContentView contentViewContainer = new ContentView();
                            contentViewContainer.GestureRecognizers.Add(new TapGestureRecognizer
                            {
                                Command = _checkboxClickedCommand,
                                CommandParameter = involvedWorkingSituationOptionCheckboxModel
                            });
                            var checkbox = new AuditCheckBox
                            {
                                BindingContext = involvedWorkingSituationOptionCheckboxModel,
                                InputTransparent = true,
                                VerticalOptions = LayoutOptions.Start,                                
                            };
                            contentViewContainer.Content = checkbox;
                            checkbox.SetBinding(AuditCheckBox.IsCheckedProperty, new Binding("IsChecked"));

                            stack.Children.Add(contentViewContainer);
                            stack.Children.Add(label);
                            mainStack.Children.Add(stack);

                            _checkboxList.Add(involvedWorkingSituationOptionCheckboxModel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the Other row: a checkbox with its own toggle command, plus an Entry for free
        /// text that is visible only while the box is checked. The stored text is read from the
        /// Other key that matches the question.
        /// </summary>
        void AddIsOtherCheckbox(StackLayout mainStack, bool isChecked, int isOtherId)
        {
            var involvedWorkingSituationOptionCheckboxModel = new InvolvedWorkingSituationOptionCheckboxModel
            {
                Id = isOtherId,
                Name = LocalizationStrings.Other,
                IsChecked = isChecked
            };
            _checkboxList.Add(involvedWorkingSituationOptionCheckboxModel);

            var stack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            var label = new Label
            {
                Text = LocalizationStrings.Other,
                FontSize = 16,
                TextColor = App.LookupColor("BlueTextColor"),
                InputTransparent = true,
                VerticalOptions = LayoutOptions.Center,
            };
            var checkbox = new AuditCheckBox
            {
                InputTransparent = true,
                IsChecked = isChecked,
                BindingContext = involvedWorkingSituationOptionCheckboxModel,
            };
            checkbox.SetBinding(AuditCheckBox.IsCheckedProperty, new Binding("IsChecked"));
            var contentViewContainer = new ContentView
            {
                Content = checkbox,
            };
            contentViewContainer.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command<InvolvedWorkingSituationOptionCheckboxModel>(ExecuteIsOtherCommand),
                CommandParameter = involvedWorkingSituationOptionCheckboxModel
            });
            stack.Children.Add(contentViewContainer);
            stack.Children.Add(label);

            _otherEntry = new Entry
            {
                BackgroundColor = App.LookupColor("backgroundEditorColor"),
                TextColor = App.LookupColor("BlueTextColor"),
                Placeholder = LocalizationStrings.PleaseSpecify,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 45,
                IsVisible = isChecked,
                FontSize = 14,
            };

            _otherEntry.TextChanged += OtherEntryOnTextChanged;

            string text;
            if(_question.QId == QuestionID.InvolvedWorkingSituations)
            {
                text = ReportData
                    .SharedInstance.GetStatementDataAnswer(StatementProperties
                       .InvolvedWorkingSituationOther);
            }
            else if (_question.QId == QuestionID.ContributionOptions)
            {
                text = ReportData
                    .SharedInstance.GetStatementDataAnswer(StatementProperties
                        .ContributionOfOther);
            }
            else
            {
                text = string.Empty;
            }

            // This runs after the TextChanged handler is attached, so setting the Entry text here
            // can also pass through OtherEntryOnTextChanged.
            AddOtherText(text, involvedWorkingSituationOptionCheckboxModel);

            mainStack.Children.Add(stack);
            mainStack.Children.Add(_otherEntry);
        }

        void AddOtherText(string text, InvolvedWorkingSituationOptionCheckboxModel model)
        {
            _otherEntry.Text = text;
            model.IsOtherText = text;
        }

        /// <summary>
        /// Looks up the Other model by _isOtherCheckboxId and stores the new text on it, then saves
        /// and revalidates. Clearing the text therefore disables Next at once while Other is
        /// checked.
        /// </summary>
        void OtherEntryOnTextChanged(object sender, TextChangedEventArgs e)
        {
            var model = _checkboxList.FirstOrDefault(x => x.Id == _isOtherCheckboxId);
            if (model == null)
            {
                return;
            }

            model.IsOtherText = e.NewTextValue;
            SaveData();
            Validate();
        }

        void ExecuteCheckboxClickedCommand(InvolvedWorkingSituationOptionCheckboxModel model)
        {
            model.IsChecked = !model.IsChecked;
            SaveData();
            Validate();
        }

        /// <summary>
        /// Shows or hides the Entry according to the new state. The Other model is the last one
        /// added to _checkboxList, so LastOrDefault returns the same model that the tap passed in.
        /// </summary>
        void ExecuteIsOtherCommand(InvolvedWorkingSituationOptionCheckboxModel model)
        {
            model.IsChecked = !model.IsChecked;
            _otherEntry.IsVisible = model.IsChecked;

            var isOtherCheckboxModel = _checkboxList.LastOrDefault();
            if (isOtherCheckboxModel != null)
            {
                isOtherCheckboxModel.IsChecked = model.IsChecked;
            }

            SaveData();
            Validate();
        }

        /// <summary>
        /// Next is enabled when at least one box is checked, and, if Other is checked, its Entry
        /// must also hold text. Example: option 3 and Other checked with an empty Entry gives true
        /// &amp;&amp; false, so Next stays disabled.
        /// </summary>
        void Validate()
        {
            var validate = _checkboxList.Any(x => x.IsChecked);

            var isOtherModel = _checkboxList.FirstOrDefault(x => x.Id == _isOtherCheckboxId);
            if (isOtherModel?.IsChecked == true)
            {
                validate = validate && !string.IsNullOrEmpty(_otherEntry.Text);
            }

            NavPage?.SetNextButtonEnabled(validate);
        }

        /// <summary>
        /// Writes the checked Ids, in display order, as a JSON array under the first answer key. It
        /// then copies the same list into the matching field of CurrentStatementData for the
        /// question.
        /// </summary>
        void SaveData()
        {
            var list = _checkboxList.Where(x => x.IsChecked).Select(x => x.Id).ToList();
            ReportData.SharedInstance.SetQuestionAnswer(DisplayedQuestion.AnswerKeys[0],
                JsonConvert.SerializeObject(list));
            if (_question.QId == QuestionID.InvolvedWorkingSituations)
            {
                SaveInvolveOptions(list);
            }
            else if (_question.QId == QuestionID.ContributionOptions)
            {
                SaveContributionOptions(list);
            }
        }

        /// <summary>
        /// The Other text is saved only while the Entry is visible, that is, while Other is
        /// checked. Otherwise null is stored, which clears any earlier text. When no Other row was
        /// built, _otherEntry is null and only the Id list is stored.
        /// </summary>
        void SaveInvolveOptions(List<int> listToSave)
        {
            ReportData.SharedInstance.CurrentStatementData.InvolvedWorkingSituationOption =
                listToSave;

            if (_otherEntry == null)
            {
                return;
            }

            ReportData.SharedInstance.CurrentStatementData.InvolvedWorkingSituationOther =
                _otherEntry.IsVisible ? _otherEntry.Text : null;

            ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.InvolvedWorkingSituationOther,
                ReportData.SharedInstance.CurrentStatementData.InvolvedWorkingSituationOther);
        }

        /// <summary>
        /// Follows the same steps as SaveInvolveOptions, using the contribution fields and the
        /// ContributionOfOther answer key.
        /// </summary>
        void SaveContributionOptions(List<int> list)
        {
            ReportData.SharedInstance.CurrentStatementData.ContributionOptions = list;

            if (_otherEntry == null)
            {
                return;
            }

            ReportData.SharedInstance.CurrentStatementData.ContributionOfOther =
                _otherEntry.IsVisible ? _otherEntry.Text : null;

            ReportData.SharedInstance.SetQuestionAnswer(StatementProperties.ContributionOfOther,
                ReportData.SharedInstance.CurrentStatementData.ContributionOfOther);
        }
    }
}
