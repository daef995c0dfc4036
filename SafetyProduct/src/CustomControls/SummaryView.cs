/*
 * Builds a read-only summary screen of the report being filled in, one row per answered question,
 * from the shared ReportData instance. The constructor calls SummarySection, which walks the
 * ordinary questions in order, drops those in SkipQuestions, and inserts the per-vehicle block
 * from ProcessMotorVehicleQuestions right after the security-type question. Both paths turn each
 * question into a view through GetSummaryPortionView, a large switch on question type that reads
 * stored answer strings by their position in the question's AnswerKeys.
 * ProcessMotorVehicleQuestions sets CurrentStatementData.CurrentVehicleData on the shared instance
 * before rendering each vehicle, and at least one switch case reads that field. Edit buttons are
 * shown only outside review mode and call NavPage to jump back to a question.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Prism.Ioc;
using SafetyProduct.Cells.Summary_Cells;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Enums;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.Cells.SummaryCells;
using SafetyProduct.Legacy.CustomControls;
using SafetyProduct.Legacy.CustomControls.QuestionViews;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Models;
using SafetyProduct.Models.DomainModels.Observations;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using SafetyProduct.Utilities;
using SafetyProduct.Views.UserSettings;
using Xamarin.Forms;

namespace SafetyProduct.CustomControls
{
    /// <summary>
    /// A ContentView whose whole content is built once, in the constructor. Nothing in this class
    /// rebuilds it, so later changes to the shared report data do not show until a new instance is
    /// created.
    /// </summary>
    public class SummaryView : ContentView
    {
        /// <summary>
        /// Resolved from the application's Prism container. Only the vehicle edit handlers use it,
        /// to save the current report before jumping.
        /// </summary>
        ICurrentUserState _currentUserState;

        /// <summary>
        /// Read inside the edit-button handlers and in ProcessMotorVehicleQuestions. An object
        /// initializer sets it only after the constructor returns, so it is still null while the
        /// summary is being built. ExecuteOnAnswer therefore receives null during construction, and
        /// NavPage must be assigned before any edit button is tapped.
        /// </summary>
        public QuestionNavigationPage NavPage { get; set; }

        /// <summary>
        /// When true, the view is shown for review: edit buttons are hidden and no click handlers
        /// are attached.
        /// </summary>
        bool _inReview;
        /// <summary>
        /// forReview is stored before SummarySection runs, because SummarySection and the methods
        /// it calls read _inReview while creating each row.
        /// </summary>
        public SummaryView(bool forReview = false)
        {
            // In a new instance the field is always null here, so the service is resolved from the
            // container on every construction.
            if (_currentUserState == null)
                _currentUserState = ((App)Application.Current).Container.Resolve<ICurrentUserState>();
            _inReview = forReview;
            BackgroundColor = App.LookupColor("backgroundPageColor");
            // All rows are built here, synchronously, from the current state of
            // ReportData.SharedInstance.
            var summarySection = SummarySection();

            var xStackLayout = new StackLayout
            {
                BackgroundColor = App.LookupColor("backgroundQuestionHeaderColor"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Spacing = 5,
                Children = { summarySection },
            };

            Content = xStackLayout;
        }

        #region Summary

        /// <summary>
        /// Returns a vertical stack of summary rows. Observation reports get a date row first. Then
        /// come the ordinary questions (SpecialQuestionType.None) in AllQuestions order, with the
        /// motor-vehicle rows inserted directly after the security-type question. The catch around
        /// the row builder rethrows, so an exception while building any row reaches the
        /// constructor.
        /// </summary>
        View SummarySection()
        {
            var reportData = ReportData.SharedInstance;
            var answers = reportData.CurrentStatementData.Answers;

            var stackLayout = new StackLayout
            {
                Padding = new Thickness(10, 0, 10, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Spacing = 12,
            };

            // Only observation reports get the leading date row. Other report types start directly
            // with the question rows.
            if (ReportData.SharedInstance.CurrentReportType == ReportTypeEnumeration.Observation)
            {

                // Stays empty when no incident date was stored, which gives a date row with blank
                // text.
                var dateAndTimeResult = string.Empty;

                // The incident date is read from the statement answers under a fixed property key,
                // not through a question's AnswerKeys.
                if (answers.TryGetValue(StatementProperties.IncidentDate, out var incidentTimeResult1))
                {
                    // Fallback value: if every parse attempt below fails, the row shows the
                    // current local time.
                    var incidentTimeResult = DateTime.Now;
                    try
                    {
                        // Dots are turned into slashes so that a dot-separated day-first value can
                        // match the slash pattern below.
                        if (incidentTimeResult1.Contains("."))
                        {
                            incidentTimeResult1 = incidentTimeResult1.Replace(".", "/");
                        }
                        // The exact day-first pattern with the invariant culture is tried first,
                        // so a value laid out as dd/MM/yyyy HH:mm:ss is never read month-first.
                        // Any other text, including slash values with a different layout, goes to
                        // DateTime.Parse. That call uses the current culture and throws on
                        // unreadable input.
                        if (incidentTimeResult1.Contains("/") && DateTime.TryParseExact(incidentTimeResult1, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dayFirstDate))
                        {
                            incidentTimeResult = dayFirstDate;
                        }
                        else
                        {
                            incidentTimeResult = DateTime.Parse(incidentTimeResult1);
                        }
                    }
                    catch (Exception)
                    {
                        // Second attempt after the first block threw, using the same exact
                        // day-first pattern. If this also throws, the exception is swallowed and
                        // the DateTime.Now fallback stays.
                        try
                        {
                            incidentTimeResult = DateTime.ParseExact(incidentTimeResult1, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                        }
                        catch
                        {
                            // ignored
                        }
                    }

                    // Takes the first pattern of the 'f' (long date, short time) set for the
                    // default thread culture and appends a trailing space.
                    dateAndTimeResult += incidentTimeResult.GetDateTimeFormats('f', CultureInfo.DefaultThreadCurrentCulture)[0] + " ";
                }
                // The date row is added even when no date was stored. Its edit button is hidden
                // whether or not the view is in review mode.
                var dateTimeSummaryPortionView = new SummarySimpleTextView(dateAndTimeResult);
                dateTimeSummaryPortionView.EditButton.IsVisible = false;
                stackLayout.Children.Add(dateTimeSummaryPortionView);
            }
            // Ordinary questions are rendered in a single pass. Motor-vehicle questions are kept
            // apart because they repeat once per vehicle.
            var questions = reportData.AllQuestions.Where(q => q.SpecialQuestionType == SpecialQuestionType.None)
                .ToList();

            var motorVehicleQuestions = reportData.AllQuestions.Where(q => q.SpecialQuestionType == SpecialQuestionType.MotorVehicleCycledQuestion)
                .ToList();

            // The security-type question is the anchor after which the vehicle block is placed.
            var securityTypeQuestion = QuestionID.Security_SecurityType;
            var totalQuestions = questions.Count;
            // Indexing by i keeps the order of AllQuestions. The count is taken once, before the
            // loop.
            for (var i = 0; i < totalQuestions; i++)
            {
                var question = questions[i];

                // Questions in SkipQuestions get no row of their own.
                if (reportData.SkipQuestions.Contains(question.QId))
                {
                    // A skipped security-type question still produces the vehicle block, so
                    // vehicle rows appear whether or not that question itself is shown.
                    if (question.QId == securityTypeQuestion)
                    {
                        var securityVehiclesPortions = ProcessMotorVehicleQuestions(motorVehicleQuestions,
                        ReportData.SharedInstance.CurrentStatementData.VehicleDataList);
                        stackLayout.Children.AddRange(securityVehiclesPortions);
                    }
                    continue;
                }

                var summaryPortionView = new SummaryPortionView();
                try
                {
                    // The SummaryPortionView created just above is replaced by this result. The
                    // catch below rethrows, so an exception from the row builder propagates out of
                    // SummarySection.
                    summaryPortionView = GetSummaryPortionView(question, answers);
                }
                catch (Exception)
                {
                    throw;
                }

                // Button visibility and the handler depend on the same flag, so a hidden button
                // never has a handler.
                summaryPortionView.EditButton.IsVisible = !_inReview;
                if (!_inReview)
                {
                    // question is declared inside the loop body, so each handler captures its own
                    // question. NavPage is read when the button is clicked, not when the handler
                    // is attached.
                    summaryPortionView.EditButton.Clicked += (s, e) =>
                        {
                            NavPage.JumpToQuestion(question.QId, true);

                        };
                }

                stackLayout.Children.Add(summaryPortionView);

                // For a security-type question that is not skipped, its own row is added first and
                // the vehicle rows follow it.
                if (question.QId == securityTypeQuestion && !reportData.SkipQuestions.Contains(question.QId))
                {
                    var motorVehicleQuestionsPortions =
                        ProcessMotorVehicleQuestions(motorVehicleQuestions,
                            ReportData.SharedInstance.CurrentStatementData.VehicleDataList);

                    stackLayout.Children.AddRange(motorVehicleQuestionsPortions);
                }
            }

            return stackLayout;
        }

        /// <summary>
        /// Builds one group of rows per vehicle, in OrderNumber order; each group holds one row per
        /// motor-vehicle question not skipped for that vehicle. For example, two vehicles and three
        /// cycled questions with none skipped give six rows, starting with the vehicle that has the
        /// lower OrderNumber. When any vehicle exists, CurrentVehicleData is left pointing at the
        /// last vehicle in that order on return. An empty vehicle list gives an empty result.
        /// </summary>
        List<SummaryPortionView> ProcessMotorVehicleQuestions(List<QuestionObject> motorVehicleQuestions,
            List<MotorVehicleStatementDataModel> vehicleDataList)
        {
            var summaryPortionViews = new List<SummaryPortionView>();

            // OrderBy followed by ToList creates a new sorted list, so the caller's list keeps its
            // order. OrderBy is stable, so vehicles with equal OrderNumber stay in their original
            // relative order.
            vehicleDataList = vehicleDataList.OrderBy(mv => mv.OrderNumber).ToList();

            foreach (var vehicle in vehicleDataList)
            {
                // Must be set before the inner loop, because the TrailerPhotos case in
                // GetSummaryPortionView reads CurrentVehicleData rather than the vehicle passed
                // in.
                ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData = vehicle;
                foreach (var questionObject in motorVehicleQuestions)
                {
                    // Called for every question of every vehicle, before the skip check, with
                    // NavPage as it stands at that moment.
                    questionObject.ExecuteOnAnswer(NavPage);
                    // SkipQuestions is checked for each vehicle and question pair, after
                    // ExecuteOnAnswer has run for that pair.
                    if (ReportData.SharedInstance.SkipQuestions.Contains(questionObject.QId))
                        continue;

                    // The vehicle's own answers dictionary is passed, not the statement answers.
                    // The last-vehicle flag is a reference comparison with the final element of
                    // the sorted list, and it drives the MotorVehicleCycleQuestion row.
                    var summaryPortionView = GetSummaryPortionView(questionObject, vehicle.Answers, vehicle,
                        vehicleDataList.Last() == vehicle);
                    summaryPortionView.EditButton.IsVisible = !_inReview;
                    if (!_inReview)
                    {
                        summaryPortionView.EditButton.Clicked += (s, e) => {
                            // When a report state exists, the current statement data is saved,
                            // with the report type cast to int, before navigating to the question.
                            if (_currentUserState.CurrentReportState != null) {
                                _currentUserState.SaveCurrentReport(ReportData.SharedInstance.CurrentStatementData,
                                    (int) ReportData.SharedInstance.CurrentReportType);
                            }
                            NavPage.JumpToQuestion(questionObject.QId, true);
                        };
                    }

                    summaryPortionViews.Add(summaryPortionView);
                }
            }

            return summaryPortionViews;
        }

        /// <summary>
        /// Maps one question and an answers dictionary to a summary row. Most cases read answers by
        /// position in question.AnswerKeys, so each question type's key order is a contract with
        /// the code that stored the answers. Some cases return early; the rest assign
        /// summaryPortionView and break. A case that breaks without assigning returns the blank
        /// SummaryPortionView created first. motorData is read only by the photo-picker cases, and
        /// isLastMotorVehicle only by MotorVehicleCycleQuestion.
        /// </summary>
        SummaryPortionView GetSummaryPortionView(QuestionObject question, Dictionary<string, string> answers,
            MotorVehicleStatementDataModel motorData = null, bool isLastMotorVehicle = false)
        {
            var summaryPortionView = new SummaryPortionView();
            switch (question.QType)
            {
                case QuestionType.MotorVehicleCycleQuestion:

                    // Every vehicle except the last shows Yes, and the last shows No; with three
                    // vehicles the rows read Yes, Yes, No. Outside ProcessMotorVehicleQuestions
                    // the flag defaults to false, which gives Yes.
                    var wereCyclists = isLastMotorVehicle ? LocalizationStrings.No : LocalizationStrings.Yes;

                    summaryPortionView = new SummaryTextView(question.QuestionText, wereCyclists);

                    break;
                case QuestionType.SingleAnswer:

                    // The final AnswerKey holds the stored answer, and the earlier keys are the
                    // option codes. The stored value is matched against those codes and replaced
                    // with the option text at the same index: with keys [a, b, c, result] and
                    // stored "b", the row shows AvailableAnswers[1]. An unmatched value is shown
                    // as stored, and a missing one as ???.
                    if (answers.TryGetValue(question.AnswerKeys[question.AnswerKeys.Length - 1], out var singleAnswer))
                    {
                        for (var i = 0; i < question.AnswerKeys.Length - 1; i++)
                        {
                            if (question.AnswerKeys[i] == singleAnswer)
                            {
                                singleAnswer = question.AvailableAnswers[i];
                                break;
                            }
                        }
                    }
                    else
                        singleAnswer = "???";

                    // For the traffic-condition question, the value must parse as a
                    // TrafficConditionsEnumeration name or number, and its integer value indexes
                    // AvailableAnswers; a value of 2 shows AvailableAnswers[2]. Enum.Parse throws
                    // on any other text, including ???, and that exception propagates out of the
                    // summary.
                    if (question.QId == QuestionID.WhatTheTrafficCondition)
                    {
                        var trafficConditionEnum =
                            (TrafficConditionsEnumeration) Enum.Parse(typeof(TrafficConditionsEnumeration),
                                singleAnswer);
                        var trafficConditionEnumVal = (int) trafficConditionEnum;
                        singleAnswer = question.AvailableAnswers[trafficConditionEnumVal];
                    }

                    summaryPortionView = new SummaryTextView(question.QuestionText, singleAnswer);

                    break;
                // AnswerKeys[3] holds the damage answer, whose code is matched against every key
                // except the last. The contractor and third-party fields are addressed from the
                // end of the array, as in the other contractor cases.
                case QuestionType.DamagedPersonSingleSelectContractorDropdown:
                {
                    if (answers.TryGetValue(question.AnswerKeys[3], out var propertyDamageResult))
                    {
                        for (var i = 0; i < question.AnswerKeys.Length - 1; i++)
                        {
                            if (question.AnswerKeys[i] == propertyDamageResult)
                            {
                                propertyDamageResult = question.AvailableAnswers[i];
                                break;
                            }
                        }
                    }
                    else
                        propertyDamageResult = "???";

                    // Offsets from the end of AnswerKeys: 6 back is the contractor list ID, 5 the
                    // third-party person name, 4 the phone number, 3 the typed contractor name and
                    // 1 the phone region; 2 back is not read. With 10 keys these are indexes 4, 5,
                    // 6, 7 and 9.
                    var contractorSectionIndex = question.AnswerKeys.Length - 6;
                    var thirdPartyNameSectionIndex = question.AnswerKeys.Length - 5;
                    var thirdPartyPhoneNumberSectionIndex = question.AnswerKeys.Length - 4;
                    var thirdPartyContractorSectionIndex = question.AnswerKeys.Length - 3;
                    var phoneNumberRegionSectionIndex = question.AnswerKeys.Length - 1;

                    var firstTrailerSectionTitle = string.Empty;

                    var secondTrailerSectionTitle = string.Empty;
                    var secondTrailerSectionDetails = string.Empty;

                    var thirdSectionTitle = string.Empty;
                    var thirdSectionDetails = string.Empty;

                    var fourthSectionDetails = string.Empty;

                    ContractorResponse ctr = null;
                    // A missing key leaves ctrResult null, and the IsNullOrEmpty check treats that
                    // like an empty answer.
                    answers.TryGetValue(question.AnswerKeys[contractorSectionIndex], out var ctrResult);
                    if (!string.IsNullOrEmpty(ctrResult))
                    {
                        // Non-numeric text leaves contractorId at 0 after TryParse, so the list is
                        // searched for ID 0. When a match is found, the contractor heading and
                        // name are filled and the ContractorResponse is passed on to the view.
                        int.TryParse(ctrResult, out var contractorId);
                        ctr = ReportData.SharedInstance.ContractorList.FirstOrDefault(t => t.ID == contractorId);
                        if (ctr != null)
                        {
                            firstTrailerSectionTitle = LocalizationStrings.Contractor;
                            secondTrailerSectionDetails = ctr.Name;
                        }
                    }

                    // Checked after the list contractor, so a typed contractor name replaces the
                    // list name in the same slot. ctr, if found, is still handed to the view.
                    answers.TryGetValue(question.AnswerKeys[thirdPartyContractorSectionIndex],
                       out var ctrNew);
                    if (!string.IsNullOrEmpty(ctrNew))
                    {
                        firstTrailerSectionTitle = LocalizationStrings.Contractor;
                        secondTrailerSectionDetails = ctrNew;
                    }
                    // The person name fills the second heading and its value slot.
                    answers.TryGetValue(question.AnswerKeys[thirdPartyNameSectionIndex], out var thirdPartyName);
                    if (!string.IsNullOrEmpty(thirdPartyName))
                    {
                        secondTrailerSectionTitle = LocalizationStrings.PersonInvolved;
                        fourthSectionDetails = thirdPartyName;
                    }

                    var phoneNumberResult = string.Empty;
                    var phoneNumberRegionResult = string.Empty;

                    // A missing region leaves phoneNumberRegionResult null, and it is passed to
                    // the formatter unchanged. The phone slot stays empty unless a number was
                    // stored.
                    answers.TryGetValue(question.AnswerKeys[thirdPartyPhoneNumberSectionIndex], out phoneNumberResult);
                    answers.TryGetValue(question.AnswerKeys[phoneNumberRegionSectionIndex], out phoneNumberRegionResult);

                    if (!string.IsNullOrEmpty(phoneNumberResult))
                    {
                        thirdSectionTitle = LocalizationStrings.Phone;
                        thirdSectionDetails =
                            CountryUtils.GetFormattedParsedPhoneNumberWithCode(phoneNumberResult,
                                phoneNumberRegionResult);
                    }

                    // The six strings after the value form three heading/value pairs: contractor,
                    // person involved and phone. The variable names do not match these roles:
                    // secondTrailerSectionDetails holds the contractor value and
                    // fourthSectionDetails the person value. The two trailing empty strings fill
                    // the slots that InjuredPerson uses for its extra answer and description.
                    summaryPortionView = new SummaryContractorsTextView(question.QuestionText,
                        string.Join(", ", propertyDamageResult),
                        firstTrailerSectionTitle, secondTrailerSectionDetails, secondTrailerSectionTitle, fourthSectionDetails, thirdSectionTitle, thirdSectionDetails, string.Empty, string.Empty, ctr);
                    break;
                }

                // Both multi-select types share this rendering. Every key whose stored value is
                // exactly the string True adds the option text at the same index, and the texts
                // are joined with comma and space. For keys [x, y, z] with x and z True, the row
                // reads AvailableAnswers[0], AvailableAnswers[2]. Any other value, including
                // lower-case true, counts as unselected.
                case QuestionType.AllThatApply:
                case QuestionType.AllThatApplyWithNone:
                {
                    // For the injury-or-illness question, True on both of the first two keys
                    // collapses to a single Both. One or no selection falls through to the generic
                    // join.
                    if (question.QId == QuestionID.Injury_InjuryOrIllness)
                    {
                        var isInjurySelected = string.Empty;
                        var isIllnessSelected = string.Empty;
                        answers.TryGetValue(question.AnswerKeys[0], out isInjurySelected);
                        answers.TryGetValue(question.AnswerKeys[1], out isIllnessSelected);

                        if (isInjurySelected == "True" && isIllnessSelected == "True")
                        {
                            summaryPortionView = new SummaryMultilineTextView(question.QuestionText,
                                LocalizationStrings.Both);
                            break;
                        }
                    }

                    // AvailableAnswers needs at least as many entries as AnswerKeys, since
                    // selected indexes are read from it directly.
                    var allTheAnswers = new List<string>();
                    for (var i = 0; i < question.AnswerKeys.Length; i++)
                    {
                        var ans = question.AnswerKeys[i];
                        if (answers.TryGetValue(ans, out var result) && result == "True")
                            allTheAnswers.Add(question.AvailableAnswers[i]);
                    }

                    summaryPortionView = new SummaryMultilineTextView(question.QuestionText,
                        string.Join(", ", allTheAnswers));

                    break;
                }

                // AnswerKeys[0] set to True means a contractor was involved. The contractor ID is
                // at key 1, a typed contractor name at key 2, the driver name at key 3, the phone
                // at key 4 and the region code at key 6. Any other stored value shows
                // AvailableAnswers[0]; with no stored value, the case breaks and the blank row is
                // returned.
                case QuestionType.SpecificContractorInvolvedQuestion:
                {
                    if (answers.TryGetValue(question.AnswerKeys[0], out var result))
                    {
                        if (result == "True")
                        {
                            var val = new ContractorResponse();

                            // long.Parse throws on a non-numeric ID. If no contractor has that ID,
                            // val becomes null; the null-conditional reads below handle this and
                            // show the typed contractor name instead.
                            if (answers.TryGetValue(question.AnswerKeys[1], out var part2Result) && !string.IsNullOrWhiteSpace(part2Result))
                            {
                                var contractorId = long.Parse(part2Result);
                                val = ReportData.SharedInstance.ContractorList
                                    .FirstOrDefault(t => t.ID == contractorId);
                            }

                            // These three values are read through
                            // ReportData.SharedInstance.GetStatementDataAnswer, not from the
                            // answers argument.
                            var driverName = ReportData.SharedInstance.GetStatementDataAnswer(question.AnswerKeys[3],
                                SpecialQuestionType.None);
                            var driverContactNumber = ReportData.SharedInstance.GetStatementDataAnswer(
                                question.AnswerKeys[4], SpecialQuestionType.None);
                            var counterCode = ReportData.SharedInstance.GetStatementDataAnswer(
                                question.AnswerKeys[6], SpecialQuestionType.None);
                            var customContractorString = answers.GetValueSafe(question.AnswerKeys[2]);
                            var contractorToDisplay = string.Empty;
                            if (string.IsNullOrEmpty(val?.Name))
                            {
                                contractorToDisplay = customContractorString;
                            }
                            else
                            {
                                contractorToDisplay = val?.Name;
                            }

                            return new SummaryContractorsTextView(question.QuestionText, question.AvailableAnswers[1],
                                LocalizationStrings.ContractorName, contractorToDisplay,
                                LocalizationStrings.PersonInvolved, driverName, LocalizationStrings.ContactPhone,
                                CountryUtils.GetFormattedParsedPhoneNumberWithCode(
                                    driverContactNumber, counterCode), string.Empty, string.Empty, val);
                        }
                        else
                        {
                            return new SummaryTextView(question.QuestionText, question.AvailableAnswers[0]);
                        }
                    }

                    break;
                }
                // Tags come from the statement answers under the observation-tags property, not
                // from the answers argument, and are stored as a JSON array of integer tag IDs.
                // Text that fails to deserialize gives an empty list. IDs without a matching tag
                // are dropped, and a null TagsModelsList drops every ID. The remaining names are
                // joined with comma and space.
                case QuestionType.ObservationTagsQuestion:
                {
                    var watTagList = new List<string>();
                    if (ReportData.SharedInstance.CurrentStatementData.Answers.TryGetValue(StatementProperties.CompanyTag.ObservationTags, out var tagsResult))
                    {
                        List<int> tagsModels = null;
                        try
                        {
                            tagsModels = JsonConvert.DeserializeObject<List<int>>(tagsResult);
                        }
                        catch 
                        {
                            tagsModels = new List<int>();
                        }
                        foreach (var item in tagsModels)
                        {
                            var tagModel = TagsSingletone.GetInstance().TagsModelsList?.FirstOrDefault(tag => tag?.ID == item);
                            if (tagModel != null)
                            {
                                watTagList.Add(tagModel.Name);
                            }
                        }
                    }
                    summaryPortionView = new SummaryMultilineTextView(question.QuestionText,
                        string.Join(", ", watTagList));
                    break;
                }
                // Every key except the last is a checkbox, as in AllThatApply. The last key holds
                // free text, which is appended at the end when it is not blank.
                case QuestionType.AllThatApplyWithText:
                {
                    var allTheAnswers = new List<string>();

                    for (var i = 0; i < question.AnswerKeys.Length - 1; i++)
                    {
                        var ans = question.AnswerKeys[i];
                        if (answers.TryGetValue(ans, out var result) && result == "True")
                            allTheAnswers.Add(question.AvailableAnswers[i]);
                    }

                    if (answers.TryGetValue(question.AnswerKeys[question.AnswerKeys.Length - 1],
                            out var withOtherText) && !string.IsNullOrWhiteSpace(withOtherText))
                        allTheAnswers.Add(withOtherText);

                    summaryPortionView =
                        new SummaryMultilineTextView(question.QuestionText,
                            string.Join(", ", allTheAnswers));

                    break;
                }

                // Checkboxes are read from every key except the last. The end-relative keys that
                // also hold the contractor, person and phone answers below add a checkbox entry
                // only if their stored text is exactly True.
                case QuestionType.MultiSelectContractorDropdown:
                {

                    var allTheAnswers = new List<string>();

                    for (var i = 0; i < question.AnswerKeys.Length - 1; i++)
                    {
                        var ans = question.AnswerKeys[i];
                        if (answers.TryGetValue(ans, out var result) && result == "True")
                            allTheAnswers.Add(question.AvailableAnswers[i]);
                    }


                    // Same end-relative layout as the damaged-person case: 6 back is the
                    // contractor ID, 5 the person name, 4 the phone, 3 the typed contractor and 1
                    // the phone region. The joined checkbox texts fill the value slot that the
                    // damaged-person case uses for its damage answer.
                    var contractorSectionIndex = question.AnswerKeys.Length - 6;
                    var thirdPartyNameSectionIndex = question.AnswerKeys.Length - 5;
                    var thirdPartyPhoneNumberSectionIndex = question.AnswerKeys.Length - 4;
                    var thirdPartyContractorSectionIndex = question.AnswerKeys.Length - 3;
                    var phoneNumberRegionSectionIndex = question.AnswerKeys.Length - 1;

                    var firstTrailerSectionTitle = string.Empty;

                    var secondTrailerSectionTitle = string.Empty;
                    var secondTrailerSectionDetails = string.Empty;

                    var thirdSectionTitle = string.Empty;
                    var thirdSectionDetails = string.Empty;

                    var fourthSectionDetails = string.Empty;

                    ContractorResponse ctr = null;
                    answers.TryGetValue(question.AnswerKeys[contractorSectionIndex], out var ctrResult);
                    if (!string.IsNullOrEmpty(ctrResult))
                    {
                        int.TryParse(ctrResult, out var contractorId);
                        ctr = ReportData.SharedInstance.ContractorList.FirstOrDefault(t => t.ID == contractorId);
                        if (ctr != null)
                        {
                            firstTrailerSectionTitle = LocalizationStrings.Contractor;
                            secondTrailerSectionDetails = ctr.Name;
                        }
                    }

                    // The typed contractor name replaces the list name, as in the other contractor
                    // cases.
                    answers.TryGetValue(question.AnswerKeys[thirdPartyContractorSectionIndex],
                        out var ctrNew);
                    if (!string.IsNullOrEmpty(ctrNew))
                    {
                        firstTrailerSectionTitle = LocalizationStrings.Contractor;
                        secondTrailerSectionDetails = ctrNew;
                    }
                    answers.TryGetValue(question.AnswerKeys[thirdPartyNameSectionIndex], out var thirdPartyName);
                    if (!string.IsNullOrEmpty(thirdPartyName))
                    {
                        secondTrailerSectionTitle = LocalizationStrings.PersonInvolved;
                        fourthSectionDetails = thirdPartyName;
                    }

                    var phoneNumberResult = string.Empty;
                    var phoneNumberRegionResult = string.Empty;

                    answers.TryGetValue(question.AnswerKeys[thirdPartyPhoneNumberSectionIndex], out phoneNumberResult);
                    answers.TryGetValue(question.AnswerKeys[phoneNumberRegionSectionIndex], out phoneNumberRegionResult);

                    if (!string.IsNullOrEmpty(phoneNumberResult))
                    {
                        thirdSectionTitle = LocalizationStrings.Phone;
                        thirdSectionDetails =
                            CountryUtils.GetFormattedParsedPhoneNumberWithCode(phoneNumberResult,
                                phoneNumberRegionResult);
                    }

                    summaryPortionView = new SummaryContractorsTextView(question.QuestionText,
                        string.Join(", ", allTheAnswers),
                        firstTrailerSectionTitle, secondTrailerSectionDetails, secondTrailerSectionTitle, fourthSectionDetails, thirdSectionTitle, thirdSectionDetails, string.Empty, string.Empty, ctr);

                    break;

                }

                // The stored value is parsed by name or number into YesNoDecisionEnumeration. Text
                // that cannot be parsed throws out of the summary. A numeric string that matches
                // no named member reaches the default branch and shows ???, as does a missing
                // value.
                case QuestionType.YesNo:

                    if (answers.TryGetValue(question.AnswerKeys[0], out var yesNoResult))
                        switch ((YesNoDecisionEnumeration) Enum.Parse(typeof(YesNoDecisionEnumeration), yesNoResult))
                        {
                            case YesNoDecisionEnumeration.No:
                                yesNoResult = LocalizationStrings.No;
                                break;

                            case YesNoDecisionEnumeration.Yes:
                                yesNoResult = LocalizationStrings.Yes;
                                break;

                            case YesNoDecisionEnumeration.IDontKnow:
                                yesNoResult = LocalizationStrings.DontKnow;
                                break;

                            default:
                                yesNoResult = "???";
                                break;
                        }
                    else
                        yesNoResult = "???";

                    summaryPortionView = new SummaryTextView(question.QuestionText, yesNoResult);
                    break;

                // Uses the same parsing chain as the observation date row. Here the value comes
                // from AnswerKeys[0], and the row title is the fixed date-and-time label rather
                // than the question text.
                case QuestionType.Date:

                    var dateAndTimeResult = string.Empty;

                    if (answers.TryGetValue(question.AnswerKeys[0], out var incidentTimeResult1))
                    {
                        var incidentTimeResult = DateTime.Now;
                        try
                        {
                            if (incidentTimeResult1.Contains("."))
                            {
                                incidentTimeResult1 = incidentTimeResult1.Replace(".", "/");
                            }

                            if (incidentTimeResult1.Contains("/") && DateTime.TryParseExact(incidentTimeResult1, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dayFirstDate))
                            {
                                incidentTimeResult = dayFirstDate;
                            }
                            else
                            {
                                incidentTimeResult = DateTime.Parse(incidentTimeResult1);
                            }
                        }
                        catch 
                        {
                            try
                            {
                                incidentTimeResult = DateTime.ParseExact(incidentTimeResult1, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                                // ignored
                            }
                        }
                        dateAndTimeResult += incidentTimeResult.GetDateTimeFormats('f', CultureInfo.DefaultThreadCurrentCulture)[0] + " ";
                    }
                    summaryPortionView = new SummaryMultilineTextView(LocalizationStrings.DateAndTime, dateAndTimeResult);
                    break;

                // Location and photo rows take the question and answers, or a shared photo list,
                // and do their own rendering.
                case QuestionType.Location:
                    summaryPortionView = new SummaryLocationView(question, answers);
                    break;

                case QuestionType.Photos:
                    summaryPortionView = new SummaryPhotoCell();
                    break;
                // The corrective-action photos come from the shared CAPAPhotoURLs list, not from
                // this question's answers.
                case QuestionType.PreventativePhotoQuestion:
                    summaryPortionView = new SummaryPhotoCell(LocalizationStrings.CorrectiveActionsPhotos, ReportData.SharedInstance.CAPAPhotoURLs);
                    break;

                // Key 1 says whether the person is internal, with a missing value treated as
                // False; key 2 holds a description. True puts AvailableAnswers[0] in the ninth
                // argument slot; any other value puts AvailableAnswers[1] in the value slot, so
                // exactly one of the two strings is non-empty. The contractor and person fields
                // use the same end-relative layout as the other contractor cases.
                case QuestionType.InjuredPerson:
                {
                    if (!answers.TryGetValue(question.AnswerKeys[1], out var isInternalResult))
                        isInternalResult = "False";
                    if (!answers.TryGetValue(question.AnswerKeys[2], out var descriptionResult))
                        descriptionResult = string.Empty;

                    var trueValueResult = string.Empty;
                    var falseValueResult = string.Empty;

                    if (isInternalResult == "True")
                        trueValueResult = question.AvailableAnswers[0];
                    else falseValueResult = question.AvailableAnswers[1];

                    var contractorSectionIndex = question.AnswerKeys.Length - 6;
                    var thirdPartyNameSectionIndex = question.AnswerKeys.Length - 5;
                    var thirdPartyPhoneNumberSectionIndex = question.AnswerKeys.Length - 4;
                    var thirdPartyContractorSectionIndex = question.AnswerKeys.Length - 3;
                    var phoneNumberRegionSectionIndex = question.AnswerKeys.Length - 1;

                    var firstTrailerSectionTitle = string.Empty;

                    var secondTrailerSectionTitle = string.Empty;
                    var secondTrailerSectionDetails = string.Empty;

                    var thirdSectionTitle = string.Empty;
                    var thirdSectionDetails = string.Empty;

                    var fourthSectionDetails = string.Empty;

                    ContractorResponse ctr = null;
                    answers.TryGetValue(question.AnswerKeys[contractorSectionIndex], out var ctrResult);
                    if (!string.IsNullOrEmpty(ctrResult))
                    {
                        int.TryParse(ctrResult, out var contractorId);
                        ctr = ReportData.SharedInstance.ContractorList.FirstOrDefault(t => t.ID == contractorId);
                        if (ctr != null)
                        {
                            firstTrailerSectionTitle = LocalizationStrings.Contractor;
                            secondTrailerSectionDetails = ctr.Name;
                        }
                    }

                    answers.TryGetValue(question.AnswerKeys[thirdPartyContractorSectionIndex],
                       out var ctrNew);
                    if (!string.IsNullOrEmpty(ctrNew))
                    {
                        firstTrailerSectionTitle = LocalizationStrings.Contractor;
                        secondTrailerSectionDetails = ctrNew;
                    }
                    answers.TryGetValue(question.AnswerKeys[thirdPartyNameSectionIndex], out var thirdPartyName);
                    if (!string.IsNullOrEmpty(thirdPartyName))
                    {
                        secondTrailerSectionTitle = LocalizationStrings.PersonInvolved;
                        fourthSectionDetails = thirdPartyName;
                    }

                    var phoneNumberResult = string.Empty;
                    var phoneNumberRegionResult = string.Empty;

                    answers.TryGetValue(question.AnswerKeys[thirdPartyPhoneNumberSectionIndex], out phoneNumberResult);
                    answers.TryGetValue(question.AnswerKeys[phoneNumberRegionSectionIndex], out phoneNumberRegionResult);

                    if (!string.IsNullOrEmpty(phoneNumberResult))
                    {
                        thirdSectionTitle = LocalizationStrings.Phone;
                        thirdSectionDetails =
                            CountryUtils.GetFormattedParsedPhoneNumberWithCode(phoneNumberResult,
                                phoneNumberRegionResult);
                    }

                    summaryPortionView = new SummaryContractorsTextView(question.QuestionText, falseValueResult,
                        firstTrailerSectionTitle, secondTrailerSectionDetails, secondTrailerSectionTitle, fourthSectionDetails, thirdSectionTitle, thirdSectionDetails, trueValueResult, descriptionResult, ctr);


                    break;

                }
                // Keys 0 and 1 are read as a pair, each defaulting to -1 when missing. True/False
                // gives AvailableAnswers[0] and False/False gives AvailableAnswers[2], both in the
                // value slot. False/True gives AvailableAnswers[1] in the ninth slot. True/True,
                // or any missing key, leaves both empty. Unlike InjuredPerson, trueValueResult
                // goes to the value slot here.
                case QuestionType.InjuredDamagePerson:
                {
                    if (!answers.TryGetValue(question.AnswerKeys[0], out var isInternalResult))
                        isInternalResult = "-1";
                    if (!answers.TryGetValue(question.AnswerKeys[1], out var propertyDamageResult))
                        propertyDamageResult = "-1";
                    if (!answers.TryGetValue(question.AnswerKeys[2], out var descriptionResult))
                        descriptionResult = string.Empty;

                    var trueValueResult = string.Empty;
                    var falseValueResult = string.Empty;

                    if (isInternalResult == "True" && propertyDamageResult == "False")
                        trueValueResult = question.AvailableAnswers[0];
                    else if (isInternalResult == "False" && propertyDamageResult == "True")
                        falseValueResult = question.AvailableAnswers[1];
                    else if (isInternalResult == "False" && propertyDamageResult == "False")
                        trueValueResult = question.AvailableAnswers[2];


                    var contractorSectionIndex = question.AnswerKeys.Length - 6;
                    var thirdPartyNameSectionIndex = question.AnswerKeys.Length - 5;
                    var thirdPartyPhoneNumberSectionIndex = question.AnswerKeys.Length - 4;
                    var thirdPartyContractorSectionIndex = question.AnswerKeys.Length - 3;
                    var phoneNumberRegionSectionIndex = question.AnswerKeys.Length - 1;

                    var firstTrailerSectionTitle = string.Empty;

                    var secondTrailerSectionTitle = string.Empty;
                    var secondTrailerSectionDetails = string.Empty;

                    var thirdSectionTitle = string.Empty;
                    var thirdSectionDetails = string.Empty;

                    var fourthSectionDetails = string.Empty;

                    ContractorResponse ctr = null;
                    answers.TryGetValue(question.AnswerKeys[contractorSectionIndex], out var ctrResult);
                    if (!string.IsNullOrEmpty(ctrResult))
                    {
                        int.TryParse(ctrResult, out var contractorId);
                        ctr = ReportData.SharedInstance.ContractorList.FirstOrDefault(t => t.ID == contractorId);
                        if (ctr != null)
                        {
                            firstTrailerSectionTitle = LocalizationStrings.Contractor;
                            secondTrailerSectionDetails = ctr.Name;
                        }
                    }

                    answers.TryGetValue(question.AnswerKeys[thirdPartyContractorSectionIndex],
                        out var ctrNew);
                    if (!string.IsNullOrEmpty(ctrNew))
                    {
                        firstTrailerSectionTitle = LocalizationStrings.Contractor;
                        secondTrailerSectionDetails = ctrNew;
                    }
                    answers.TryGetValue(question.AnswerKeys[thirdPartyNameSectionIndex], out var thirdPartyName);
                    if (!string.IsNullOrEmpty(thirdPartyName))
                    {
                        secondTrailerSectionTitle = LocalizationStrings.PersonInvolved;
                        fourthSectionDetails = thirdPartyName;
                    }

                    var phoneNumberResult = string.Empty;
                    var phoneNumberRegionResult = string.Empty;

                    answers.TryGetValue(question.AnswerKeys[thirdPartyPhoneNumberSectionIndex], out phoneNumberResult);
                    answers.TryGetValue(question.AnswerKeys[phoneNumberRegionSectionIndex], out phoneNumberRegionResult);

                    if (!string.IsNullOrEmpty(phoneNumberResult))
                    {
                        thirdSectionTitle = LocalizationStrings.Phone;
                        thirdSectionDetails =
                            CountryUtils.GetFormattedParsedPhoneNumberWithCode(phoneNumberResult,
                                phoneNumberRegionResult);
                    }

                    summaryPortionView = new SummaryContractorsTextView(question.QuestionText, trueValueResult,
                        firstTrailerSectionTitle, secondTrailerSectionDetails, secondTrailerSectionTitle, fourthSectionDetails, thirdSectionTitle, thirdSectionDetails, falseValueResult, descriptionResult, ctr);
                    break;
                }
                // Keys 0 and 1 are the two free-text answers, and AvailableAnswers[0] and [1]
                // supply their labels. Missing answers are passed as null.
                case QuestionType.Description:
                    answers.TryGetValue(question.AnswerKeys[0], out var descriptionText);
                    answers.TryGetValue(question.AnswerKeys[1], out var describedIncedentText);


                    summaryPortionView = new SummaryDescriptionView(question.AvailableAnswers[0], descriptionText,
                        question.AvailableAnswers[1],
                        describedIncedentText);

                    break;

                // The three body-area cases ignore the answers. They read the static FrontIndexes
                // and BackIndexes of the matching selection views, so they show whatever those
                // fields currently hold.
                case QuestionType.InjurySelection:

                    summaryPortionView = new SummaryMultilineTextView($"{LocalizationStrings.InjuredArea}: {LocalizationStrings.Head}",
                        BodyPickerHelper.CreateInjuriesString(InjurySelectionView.FrontIndexes,
                            InjurySelectionView.BackIndexes));

                    break;
                case QuestionType.InjuryTorsoLocationQuestion:
                    summaryPortionView = new SummaryMultilineTextView(
                        $"{LocalizationStrings.InjuredArea}: {LocalizationStrings.Torso}", BodyPickerHelper
                            .CreateInjuriesString(InjurySelectionTorsoView.FrontIndexes,
                                InjurySelectionTorsoView.BackIndexes));
                    break;
                case QuestionType.InjuryLowerBodyLocationQuestion:
                    summaryPortionView = new SummaryMultilineTextView
                    (
                        $"{LocalizationStrings.InjuredArea}: {LocalizationStrings.LowerBody}"
                        ,
                        BodyPickerHelper
                            .CreateInjuriesString(InjurySelectionLowerBodyView.FrontIndexes,
                                InjurySelectionLowerBodyView.BackIndexes));
                    break;

                // A missing answer is shown as empty text.
                case QuestionType.OpenAnswer:
                    if (!answers.TryGetValue(question.AnswerKeys[0], out var openAnswerText))
                        openAnswerText = string.Empty;

                    summaryPortionView = new SummaryMultilineTextView(question.QuestionText, openAnswerText);

                    break;

                case QuestionType.ImprovementIdeas:

                    var howToImproveResult = string.Empty;

                    answers.TryGetValue(question.AnswerKeys[0], out howToImproveResult);

                    summaryPortionView = new SummaryImprovementView(question.QuestionText, howToImproveResult);

                    break;

                case QuestionType.TypeSelection:

                    var typeDescription = string.Empty;

                    summaryPortionView = new SummaryTypeView(question.QuestionText, typeDescription);

                    break;

                // Keys 0 to 3 hold the action, the responsible person, the phone and the region.
                // The phone is formatted only when it is not blank. The three labelled lines are
                // joined with Environment.NewLine; a missing part leaves just its label.
                case QuestionType.PromisedAction:

                    answers.TryGetValue(question.AnswerKeys[0], out var whatToDoResult);
                    answers.TryGetValue(question.AnswerKeys[1], out var whoIsResponsibleResult);
                    answers.TryGetValue(question.AnswerKeys[2], out var phoneNumberResult3);
                    answers.TryGetValue(question.AnswerKeys[3], out var phoneNumberRegionResult3);

                    var phoneNumberResult4 = string.Empty;

                    if (!string.IsNullOrWhiteSpace(phoneNumberResult3))
                    {
                        phoneNumberResult4 =
                            CountryUtils.GetFormattedParsedPhoneNumberWithCode(phoneNumberResult3,
                                phoneNumberRegionResult3);
                    }

                    var summaryPromisedAction =
                        LocalizationStrings.Actions + ": " + whatToDoResult + Environment.NewLine
                        + LocalizationStrings.Name + ": " + whoIsResponsibleResult + Environment.NewLine
                        + LocalizationStrings.Phone + ": " + phoneNumberResult4;

                    summaryPortionView = new SummaryMultilineTextView(question.QuestionText, summaryPromisedAction);

                    break;

                // Three labelled lines from keys 0 to 2 (fixed by, cost and completed), shown
                // without formatting.
                case QuestionType.PropertyFixedOnSite:
                    answers.TryGetValue(question.AnswerKeys[0], out var fixedByResult);
                    answers.TryGetValue(question.AnswerKeys[1], out var costResult);
                    answers.TryGetValue(question.AnswerKeys[2], out var completedResult);

                    var propertyFixedOnSite = LocalizationStrings.FixedBy + ": " + fixedByResult + Environment.NewLine
                                              + LocalizationStrings.Cost + ": " + costResult + Environment.NewLine
                                              + LocalizationStrings.Completed + ": " + completedResult;

                    summaryPortionView = new SummaryMultilineTextView(question.QuestionText, propertyFixedOnSite);

                    break;
                // Key 0 is compared case-insensitively with the CompanyAsset enum name. For a
                // company asset, key 2 is looked up as an asset ID, with -1 used when GetValueSafe
                // returns null. int.Parse runs inside the lambda, so it executes, and can throw on
                // non-numeric text, only when AssetsList has items. Any other stored value is
                // shown as text, and a missing one shows an Unknown row.
                case QuestionType.PropertyDamagedAssets:

                    if (answers.TryGetValue(question.AnswerKeys[0], out var propertyDamagedAsset))
                        if (propertyDamagedAsset.ToLower() == WhatWasDamaged.CompanyAsset.ToString().ToLower())
                        {

                            var selectedAsset = ReportData.SharedInstance.AssetsList.FirstOrDefault(a => a.ID == int.Parse(answers.GetValueSafe(question.AnswerKeys[2]) ?? "-1"));
                            if (selectedAsset == null)
                                return new SummaryTextView(question.QuestionText, LocalizationStrings.NotFound);
                            return new SummaryAssetView(question.QuestionText,
                                    LocalizationStrings.CompanyAsset,
                                    selectedAsset);

                        }
                        else
                        {
                            return new SummaryTextView(question.QuestionText, propertyDamagedAsset);
                        }
                    else
                        summaryPortionView = new SummaryTextView(LocalizationStrings.Unknown, LocalizationStrings.NotFound);

                    break;

                // The keys are read in reverse order: key 1 is who deducted and key 0 is the
                // amount, and the text shows deducted-by first.
                case QuestionType.MoneyDeductedFromBill:

                    answers.TryGetValue(question.AnswerKeys[1], out var deductedBy);
                    answers.TryGetValue(question.AnswerKeys[0], out var amount);

                    var moneyDeductedFromBill = LocalizationStrings.DeductedBy + ": " + deductedBy +
                                                Environment.NewLine +
                                                LocalizationStrings.Amount + ": " + amount;

                    summaryPortionView = new SummaryMultilineTextView(question.QuestionText, moneyDeductedFromBill);

                    break;
                // These views take the whole question and read their own data. The dimensions view
                // also receives the number of materials in the current statement.
                case QuestionType.AmountEntryQuestion:
                    summaryPortionView = new AmountSummaryPortionView(question);
                    break;
                case QuestionType.AmountWithDimensionsOptionQuestion:
                    summaryPortionView = new AmountWithDimensionOptionQuestionView(question, ReportData.SharedInstance.CurrentStatementData.MaterialsDataList.Count);
                    break;
                case QuestionType.MultipleEntryQuestion:
                    summaryPortionView = new MultipleLabelSummaryView(question);
                    break;
                // Enum.TryParse accepts a name or a number. A missing or unparsable value breaks
                // out with the blank row.
                case QuestionType.SIFTypesQuestion:
                {
                    answers.TryGetValue(question.AnswerKeys[0], out var sifValue);

                    if (Enum.TryParse(sifValue, out SIFTypes sifType))
                    {
                        return new SummaryTextView(question.QuestionText, sifType.ToSifTypeNameLoclized());
                    }

                    break;

                }

                case QuestionType.StructuralAssetsQuestion:
                {
	                answers.TryGetValue(question.AnswerKeys[0], out var structureValue);

	                // Key 0 is used directly as an asset ID, with the same int.Parse inside the
	                // lambda. A null AssetsList or no match shows the None label.
	                var selectedAsset = ReportData.SharedInstance.AssetsList?.FirstOrDefault(a => a.ID == int.Parse(answers.GetValueSafe(question.AnswerKeys[0]) ?? "-1"));
	                return new SummaryTextView(question.QuestionText, selectedAsset?.ToString() ?? LocalizationStrings.None);
                }
                // Reads the trailer photos of CurrentVehicleData on the shared statement.
                // ProcessMotorVehicleQuestions sets that field to the vehicle being rendered;
                // outside that loop it holds whichever vehicle was set last.
                case QuestionType.TrailerPhotos:

                    if (ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.TrailerPhotoURLs.Any())
                    {
                        summaryPortionView = new SummaryPhotoCell(question.QuestionText,
                            ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData.TrailerPhotoURLs);
                    }
                    else
                    {
                        summaryPortionView = new SummaryTextView(question.QuestionText, LocalizationStrings.NoPhotoAvailable);
                    }

                    break;

                // Key 0 holds the decision. Only Yes collects extra lines, one per additional
                // question; No and DontKnow collect nothing. Unparsable text and unrecognised enum
                // values show No. With no stored decision, yesNoResultString stays null and the ??
                // below shows No.
                case QuestionType.YesNoWithAdditionalTextQuestions:

                    var finalResultString = new List<string>();

                    if (answers.TryGetValue(question.AnswerKeys[0], out var yesNoResultString))
                    {
                        if (Enum.TryParse(yesNoResultString, out YesNoDecisionEnumeration yesNoVal))
                        {
                            switch (yesNoVal)
                            {
                                case YesNoDecisionEnumeration.No:
                                    yesNoResultString = LocalizationStrings.No;
                                    break;

                                case YesNoDecisionEnumeration.Yes:
                                    yesNoResultString = LocalizationStrings.Yes;
                                    // firstQIndex is incremented before use, so the first
                                    // additional question reads AnswerKeys[1], the second
                                    // AnswerKeys[2], and so on.
                                    var firstQIndex = 0;
                                    foreach (var additionalQuestion in question.AdditionalQuestions)
                                    {
                                        firstQIndex++;
                                        // Two questions show one additional entry as a formatted
                                        // phone number instead of raw text. For the vehicle-towed
                                        // question, the second entry combines the number at key 4
                                        // with the code at key 2. For the police-report question,
                                        // the fourth entry combines key 5 with the code at key 4.
                                        if (question.QId == QuestionID.WasVehicleTowed && firstQIndex == 2)
                                        {
                                            var vehicalCode = ReportData.SharedInstance.GetStatementDataAnswer(question.AnswerKeys[2],
                                                question.SpecialQuestionType);
                                            var companyNumber = ReportData.SharedInstance.GetStatementDataAnswer(question.AnswerKeys[4],
                                                question.SpecialQuestionType);

                                            finalResultString.Add(CountryUtils.GetFormattedParsedPhoneNumberWithCode(companyNumber, vehicalCode));
                                        }
                                        else if (question.QId == QuestionID.IsTherePoliceReportQuestion && firstQIndex == 4)
                                        {
                                            var counterCode = ReportData.SharedInstance.GetStatementDataAnswer(question.AnswerKeys[4],
                                                question.SpecialQuestionType);
                                            var companyNumber = ReportData.SharedInstance.GetStatementDataAnswer(question.AnswerKeys[5],
                                                question.SpecialQuestionType);

                                            finalResultString.Add(CountryUtils.GetFormattedParsedPhoneNumberWithCode(companyNumber, counterCode));
                                        }
                                        else
                                        {
                                            finalResultString.Add(ReportData.SharedInstance.GetStatementDataAnswer(question.AnswerKeys[firstQIndex],
                                                question.SpecialQuestionType));
                                        }
                                    }

                                    break;

                                case YesNoDecisionEnumeration.IDontKnow:
                                    yesNoResultString = LocalizationStrings.DontKnow;
                                    break;

                                default:
                                    yesNoResultString = LocalizationStrings.No;
                                    break;
                            }
                        }
                        else
                            yesNoResultString = LocalizationStrings.No;
                    }

                    // The additional-question prompts are passed along with the collected answers.
                    // When the decision is not Yes, that list is empty.
                    summaryPortionView = new SummaryWithAdditionalsTextView(question.QuestionText,
                        yesNoResultString ?? LocalizationStrings.No, finalResultString, question.AdditionalQuestions);
                    break;

                // Key 0 holds a boolean flag. When it is not a parsable bool, isQRCode stays false
                // and the plate path below still runs. True looks up an asset by the ID at key 2.
                // False shows the asset type, plate and region code from keys 3 to 5, joined with
                // spaces.
                case QuestionType.VehiclePickerQuestion:
                    answers.TryGetValue(question.AnswerKeys[0], out var isQRCodeResult);
                    if (!bool.TryParse(isQRCodeResult, out var isQRCode))
                    {
                        summaryPortionView = new SummaryTextView(LocalizationStrings.Unknown, LocalizationStrings.NotFound);
                    }

                    if (isQRCode)
                    {
                        var selectedVehicle = ReportData.SharedInstance.AssetsList.FirstOrDefault(a => a.ID == int.Parse(answers.GetValueSafe(question.AnswerKeys[2]) ?? "-1"));
                        return new SummaryTextView(question.QuestionText, selectedVehicle?.ToString() ?? LocalizationStrings.NotFound);
                    }

                    var assetType = answers.GetValueSafe(question.AnswerKeys[3]);
                    var licencePlate = answers.GetValueSafe(question.AnswerKeys[4]);
                    var regionCode = answers.GetValueSafe(question.AnswerKeys[5]);

                    return new SummaryTextView(question.QuestionText, assetType + " " + licencePlate + " " + regionCode);
                // A key 0 value equal to the Yes name (via ToName) shows Yes; anything else,
                // including no answer, shows No. The action text from key 1 follows on a new line.
                case QuestionType.YesNoCorrectiveActionsQuestion:
                    answers.TryGetValue(question.AnswerKeys[0], out var wasCorrectiveActionTaken);
                    answers.TryGetValue(question.AnswerKeys[1], out var actionTakenText);
                    string finalResult = LocalizationStrings.No;
                    if (wasCorrectiveActionTaken == YesNoDecisionEnumeration.Yes.ToName())
                        finalResult = LocalizationStrings.Yes;
                    return new SummaryTextView(question.QuestionText, finalResult + "\n" + actionTakenText);
                // Three flags are checked in priority order: key 2 (driver), then key 1
                // (employee), then key 3 (contractor). The first one whose value is exactly True
                // decides the row; when none is True, the case breaks and the blank row is
                // returned. Driver details come from keys 4, 5 and 10 via GetStatementDataAnswer
                // with the cycled-question type.
                case QuestionType.SelfAnotherEmployeeThirdPartyContractorPersonPickerQuestion:

                    answers.TryGetValue(question.AnswerKeys[2], out var isDriverDriving);
                    if (isDriverDriving == "True")
                    {
                        var driverName = ReportData.SharedInstance.GetStatementDataAnswer(question.AnswerKeys[4],
                            SpecialQuestionType.MotorVehicleCycledQuestion);
                        var driverContactNumber = ReportData.SharedInstance.GetStatementDataAnswer(
                            question.AnswerKeys[5], SpecialQuestionType.MotorVehicleCycledQuestion);
                        var counterCode = ReportData.SharedInstance.GetStatementDataAnswer(
                            question.AnswerKeys[10], SpecialQuestionType.MotorVehicleCycledQuestion);


                        var driverContactNumberFinal = driverContactNumber;
                        // The number is formatted only when it is not blank; otherwise the raw
                        // value, possibly null, is shown.
                        if (!string.IsNullOrWhiteSpace(driverContactNumber))
                        {
                            driverContactNumberFinal =
                                CountryUtils.GetFormattedParsedPhoneNumberWithCode(driverContactNumber, counterCode);
                        }

                        return new SummaryContractorsTextView(question.QuestionText,
                            question.AvailableAnswers[2], string.Empty, string.Empty,
                            LocalizationStrings.DriverName, driverName,
                            LocalizationStrings.Phone, driverContactNumberFinal, string.Empty, string.Empty, new ContractorResponse());
                    }

                    answers.TryGetValue(question.AnswerKeys[1], out var isPersonDriving);
                    if (isPersonDriving == "True")
                    {
                        var employee = new EmployeeResponse();

                        // The employee ID at key 7 goes through long.Parse, which throws on
                        // non-numeric text. If no employee matches, the null-conditional passes a
                        // null name.
                        if (answers.TryGetValue(question.AnswerKeys[7], out var val))
                        {
                            var employeeId = long.Parse(val);
                            employee = ReportData.SharedInstance.EmployeeList
                                .FirstOrDefault(t => t.ID == employeeId);
                        }

                       

                        return new SummaryContractorsTextView(question.QuestionText, string.Empty,
                            question.AvailableAnswers[0], employee?.FullName, string.Empty, string.Empty, string.Empty,
                            string.Empty, string.Empty, string.Empty, new ContractorResponse());
                    }

                    answers.TryGetValue(question.AnswerKeys[3], out var isContractor);
                    if (isContractor == "True")
                    {
                        var val = new ContractorResponse();

                        // The contractor ID is at key 6 and a typed contractor name at key 8. As
                        // in the specific-contractor case, the typed name is shown only when the
                        // list contractor is missing or has an empty name.
                        if (answers.TryGetValue(question.AnswerKeys[6], out var part2Result) && !string.IsNullOrWhiteSpace(part2Result))
                        {
                            var contractorId = long.Parse(part2Result);
                            val = ReportData.SharedInstance.ContractorList
                                .FirstOrDefault(t => t.ID == contractorId);
                        }

                        var driverName = ReportData.SharedInstance.GetStatementDataAnswer(question.AnswerKeys[4],
                            SpecialQuestionType.MotorVehicleCycledQuestion);
                        var driverContactNumber = ReportData.SharedInstance.GetStatementDataAnswer(
                            question.AnswerKeys[5], SpecialQuestionType.MotorVehicleCycledQuestion);
                        var counterCode = ReportData.SharedInstance.GetStatementDataAnswer(
                            question.AnswerKeys[10], SpecialQuestionType.MotorVehicleCycledQuestion);


                        var driverContactNumberFinal = driverContactNumber;
                        if (!string.IsNullOrWhiteSpace(driverContactNumber))
                        {
                            driverContactNumberFinal =
                                CountryUtils.GetFormattedParsedPhoneNumberWithCode(driverContactNumber, counterCode);
                        }

                        var customContractorString = answers.GetValueSafe(question.AnswerKeys[8]);
                        var contractorToDisplay = string.Empty;
                        if (string.IsNullOrEmpty(val?.Name))
                        {
                            contractorToDisplay = customContractorString;
                        }
                        else
                        {
                            contractorToDisplay = val?.Name;
                        }

                        return new SummaryContractorsTextView(question.QuestionText,
                            question.AvailableAnswers[1], LocalizationStrings.Contractor, contractorToDisplay,
                            LocalizationStrings.DriverName, driverName,
                            LocalizationStrings.ContactPhone, driverContactNumberFinal, string.Empty, string.Empty, val);
                    }
                    break;
                // Applies to both photo-picker types. Typed text at key 1 takes precedence;
                // otherwise the photo is looked up in motorData.PhotoURLs by key 0. When motorData
                // is null, no lookup happens and photoData keeps its new instance, so the photo
                // branch is taken.
                case QuestionType.SinglePhotoPickerWithOptionalDescription:
                case QuestionType.NoDamageSinglePhotoPickerWithOptionalDescription:

                    var manual = answers.GetValueSafe(question.AnswerKeys[1]);
                    var photoData = new PhotoData();
                    motorData?.PhotoURLs.TryGetValue(question.AnswerKeys[0], out photoData);

                    if (!string.IsNullOrWhiteSpace(manual))
                    {
                        return new SummaryMultilineTextView(question.QuestionText, manual);
                    }
                    else if (string.IsNullOrWhiteSpace(manual) && photoData == null)
                    {
                        return new SummaryMultilineTextView(question.QuestionText, LocalizationStrings.NoAttachedPhoto);
                    }
                    else if (photoData != null)
                    {
                        return new SummaryPhotoCell(question.QuestionText, new List<PhotoData>()
                        {
                            photoData
                        });
                    }
                    break;
                // Only the exact text Yes at key 0 looks up a trailer asset by the ID at key 2.
                // Any other value, including none, shows No.
                case QuestionType.TrailerPickerQuestion:
                    answers.TryGetValue(question.AnswerKeys[0], out var isRealTrailerResult);
                    if (isRealTrailerResult == "Yes")
                    {
                        var selectedVehicle = ReportData.SharedInstance.AssetsList.FirstOrDefault(a => a.ID == int.Parse(answers.GetValueSafe(question.AnswerKeys[2]) ?? "-1"));
                        return new SummaryTextView(question.QuestionText, selectedVehicle?.ToString() ?? LocalizationStrings.NotFound);
                    }

                    return new SummaryTextView(question.QuestionText, LocalizationStrings.No);
                // AsYesNoDecision converts the stored text, and only Yes shows anything other than
                // No. For the two citation questions, Yes shows the matching shared citation photo
                // list instead of text.
                case QuestionType.YesNoWithPhotoQuestion:
                    string value = answers.GetValueSafe(question.AnswerKeys[0]);
                    var isWasVehicleTowedResult = value != null && value.AsYesNoDecision() == YesNoDecisionEnumeration.Yes;
                    if (isWasVehicleTowedResult)
                    {
                        if (question.QId == QuestionID.DidEmployeeReciveACitation)
                        {
                            return new SummaryPhotoCell(question.QuestionText,
                                ReportData.SharedInstance.EmployeeCitationURLs);
                        }
                        else if (question.QId == QuestionID.DidThirdPartyReciveACitation)
                        {
                            return new SummaryPhotoCell(question.QuestionText,
                                ReportData.SharedInstance.ThirdPartyCitationURLs);
                        }

                        return new SummaryTextView(question.QuestionText, LocalizationStrings.Yes);
                    }

                    return new SummaryTextView(question.QuestionText, LocalizationStrings.No);
                // Key 5 holds the decision, compared with the enum names Yes and No. Any other
                // stored text shows DontKnow, and a missing key breaks out with the blank row.
                case QuestionType.YesNoListViewEmployeeWitnessQuestion:
                    if (answers.TryGetValue(question.AnswerKeys[5], out var witnessResult))
                    {
                        if (witnessResult == YesNoDecisionEnumeration.Yes.ToString())
                        {
                            var witness = ReportData.SharedInstance.GetStatementDataAnswer(question.AnswerKeys[6],
                                question.SpecialQuestionType);
                            // Witnesses are stored as JSON at key 6. With no stored value, the
                            // case breaks and the blank row is returned.
                            if (witness == null) break;
                            List<StatementWitnessesProperties> witnesses = null;
                            try
                            {
                                // Witnesses are ordered by IsWitness, then IsEmployee, then
                                // employee name and person name. Invalid JSON gives an empty list,
                                // which leaves only the Yes line.
                                witnesses = new List<StatementWitnessesProperties>(
                                    JsonConvert.DeserializeObject<IEnumerable<StatementWitnessesProperties>>(witness)
                                        .OrderBy(x => x.IsWitness)
                                        .ThenBy(x => x.IsEmployee)
                                        .ThenBy(x => x.EmployeeName)
                                        .ThenBy(x => x.PersonName)
                                        .ToList());
                            }
                            catch
                            {
                                witnesses = new List<StatementWitnessesProperties>();
                            }

                           var summaryMassages = new System.Text.StringBuilder();
                            summaryMassages.Append(LocalizationStrings.Yes).AppendLine();
                            foreach (var visitor in witnesses)
                            {
                                // Any IsEmployee value other than ThirdParty is labelled Employee.
                                // Each witness adds one line with role, person name, type and
                                // contact.
                                var visitorType =  visitor.IsEmployee == "ThirdParty" ? LocalizationStrings.ThirdParty : LocalizationStrings.Employee;
                                summaryMassages.Append($"{visitor.IsWitnessForDisplay}: {visitor.PersonName} ({visitorType}) {visitor.ContactInfoWithCode}\n");
                            }

                            return new SummaryMultilineTextView(question.QuestionText, summaryMassages.ToString());
                        }

                        if (witnessResult == YesNoDecisionEnumeration.No.ToString())
                            return new SummaryTextView(question.QuestionText, LocalizationStrings.No);

                        return new SummaryTextView(question.QuestionText, LocalizationStrings.DontKnow);
                    }

                    break;

				// The first key must exist in answers and hold a JSON array of option IDs; the
				// indexer throws when it is absent. Only two question IDs fill the list, each from
				// its own stored option set and other-text key. For any other ID the row is empty.
				case QuestionType.InfinityAmountCheckBox:
                    var chosenAnswers = new List<string>();
                    var key = question.AnswerKeys.FirstOrDefault();
                    var ids = JsonConvert.DeserializeObject<List<int>>(answers[key]);
                    switch (question.QId)
                    {
                        case QuestionID.InvolvedWorkingSituations:
                            AddOptions<InvolveOptionsDb>(StatementProperties.InvolvedWorkingSituationOther, ids,
                                chosenAnswers, answers);
                            break;
                        case QuestionID.ContributionOptions:
                            AddOptions<ContributionOptionsDb>(StatementProperties.ContributionOfOther, ids,
                                chosenAnswers, answers);
                            break;
                    }

                    // Options keep the order of the stored IDs, followed by the other text.
                    summaryPortionView = new SummaryMultilineTextView(question.QuestionText, string.Join(", ", chosenAnswers));
                    break;

                // Question types without a case show the generic Unknown and NotFound row.
                default:
                    summaryPortionView = new SummaryTextView(LocalizationStrings.Unknown, LocalizationStrings.NotFound);
                    break;
            }

            // Reached by every case that breaks. A case that never assigns returns the empty
            // SummaryPortionView created at the top.
            return summaryPortionView;
        }
        #endregion

        /// <summary>
        /// Appends the localized titles of the chosen option IDs to chosenAnswers in place, then
        /// the free text stored under otherKey. For example, ids [3, 5], where option 5 has IsOther
        /// set and the other text is filled, give [title of 3, other text]. IDs missing from the
        /// option list are skipped.
        /// </summary>
        static void AddOptions<T>(string otherKey, List<int> ids, List<string> chosenAnswers,
            Dictionary<string, string> answers) where T : OptionsDbModel, new()
        {
            // Options come from the last stored row of type T, whose Data is a JSON list. With no
            // stored rows, LastOrDefault returns null and reading Data throws.
            var list = JsonConvert.DeserializeObject<List<InfinityCheckboxModel>>(DataAccess.Instance.GetItems<T>()
                .LastOrDefault()
                .Data);
            var settings = ((App)Application.Current).Container.Resolve<ISettingsManager>();
            foreach (var id in ids)
            {
                var item = list.FirstOrDefault(x => x.Id == id);
                if (item != null)
                {
                    // The title in the user's language is preferred. Otherwise the first title is
                    // used, or null when the item has no titles.
                    var title = item.Titles.FirstOrDefault(x => x.Id == settings.UsersLanguageCode)?.Name ??
                                item.Titles.FirstOrDefault()?.Name;
                    // Items flagged as other (IsOther non-null) are left out, because their text
                    // is added from otherKey below.
                    if (item.IsOther == null)
                    {
                        chosenAnswers.Add(title);
                    }
                }
            }

            // The other text is added only when it is present and not blank. It is added even when
            // no other-type option ID was chosen.
            if (answers.ContainsKey(otherKey) && !string.IsNullOrWhiteSpace(answers[otherKey]))
            {
                chosenAnswers.Add(answers[otherKey]);
            }
        }
    }
}
