/*
 * These xUnit tests drive an inspection form's view models through an AppHarness, as a user would,
 * and check the localized alerts in its output and what reaches its state. Each test opens a form
 * with the helpers imported statically from InspectionTests. After every command that should be
 * refused, it waits for the matching alert before fixing the cause and trying again. Pop-up
 * choices go through PickAsync. Stored answers are read back from the instance's Data JSON, keyed
 * by QuestionId.
 */
using System.Linq;
using System.Threading.Tasks;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.Enums;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;
using SafetyProduct.ViewModels.Inspections.Score;
using Xunit;
using static SafetyProduct.Tests.InspectionTests;

namespace SafetyProduct.Tests
{
    // The rules an inspection form checks: what saving and submitting require, fail results, scores.
    public class InspectionRulesTests
    {
        /// <summary>
        /// Polls the harness output until the text appears. The whole output is the failure
        /// message, so a missed alert shows what was printed instead.
        /// </summary>
        static async Task AlertedAsync(AppHarness app, string text) =>
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains(text)), app.Output);

        [Fact]
        public async Task SavingNeedsFacilityAndLocationWhileSubmittingNeedsEveryAnswerAndTheSignature()
        {
            using var app = new AppHarness();
            var form = await OpenFormAsync(app, await OpenFormsAsync(app), "Daily Forklift Inspection");
            // Save checks in a fixed order: facility, then location, then the other-location text.
            // Each later alert appears only once the earlier field is filled.
            form.SaveCommand.Execute(null);
            await AlertedAsync(app, LocalizationStrings.FacilityRequiredWarning);
            form.SelectFacilityCommand.Execute(null);
            await PickAsync("Main Plant");
            form.SaveCommand.Execute(null);
            await AlertedAsync(app, LocalizationStrings.LocationRequiredWarning);
            form.SelectLocationCommand.Execute(null);
            // Choosing the Other location shows a free-text entry, and saving then requires that
            // entry.
            await PickAsync("Other");
            Assert.True(form.IsOtherLocationEntryVisible);
            form.SaveCommand.Execute(null);
            await AlertedAsync(app, LocalizationStrings.OtherLocationRequired);
            form.OtherLocation = "Yard";

            // Submit is disabled while required answers are missing. Answering group 1 with N/A
            // and only one of the two yes/no questions still leaves it off; answering the second
            // turns it on.
            Assert.False(form.SaveAndSubmitCommand.CanExecute(null));
            form.SelectAllNaAnswerCommand.Execute(1);
            Question(form, "Seat belt fastened").Question.BoolResponse = false;
            Assert.False(form.SaveAndSubmitCommand.CanExecute(null));
            Question(form, "Any fluid leaks under the truck?").Question.BoolResponse = false;
            Assert.True(form.SaveAndSubmitCommand.CanExecute(null));
            // With every answer given, submit still stops on the missing employee and signature,
            // and nothing reaches the server.
            form.SaveAndSubmitCommand.Execute(null);
            await AlertedAsync(app, LocalizationStrings.EmployeeAndSignatureSubmitAlert);
            Assert.Empty(app.State.Instances);

            // A plain save needs no signature. It stores one incomplete instance holding the typed
            // location text and a facility location id of 19.
            form.SaveCommand.Execute(null);
            await app.WaitForAsync<AuditListPageViewModel>();
            var saved = Assert.Single(app.State.Instances);
            Assert.False(saved.IsComplete);
            Assert.Equal(("Yard", 19), ((string)saved.Data["Location"], (int)saved.Data["FacilityLocationId"]));
        }

        [Fact]
        public async Task FailResultNeedsAnAssigneeAProblemAndForAResolvedFailItsResolutionWhileCancelRestoresTheAnswer()
        {
            using var app = new AppHarness();
            var list = await OpenFormsAsync(app);
            // The extinguisher form appears in the list only when all business units are shown.
            list.IsDisplayAllBU = true;
            var form = await OpenFormAsync(app, list, "Monthly Fire Extinguisher Check");
            var gauge = Question(form, "Pressure gauge in green zone");
            // A Fail answer opens the fail result page. Its save checks the assignee first, then
            // the problem, then a resolution once the fail is marked resolved.
            gauge.AuditQuestionAnswerCommand.Execute(AuditAnswer.Fail);
            var fail = await app.WaitForAsync<FailResultViewModel>();
            fail.SaveCommand.Execute(null);
            await AlertedAsync(app, LocalizationStrings.AssignedTo + " " + LocalizationStrings.IsRequired);
            fail.ChooseEmployeeCommand.Execute(null);
            await PickAsync("Frank Novak - E006");
            fail.SaveCommand.Execute(null);
            await AlertedAsync(app, LocalizationStrings.ProblemisRequired);
            fail.Problem = "Needle in the red";
            fail.ResolvedCompletionCommand.Execute(null);
            fail.SaveCommand.Execute(null);
            await AlertedAsync(app, LocalizationStrings.ResolutionIsReqForResolvedFailTask);
            fail.Resolution = "Recharged on site";
            fail.SaveCommand.Execute(null);
            // After a resolved save the form is back on top, and the answer becomes FailResolved
            // with IsResolved set and ResolvedByID 6.
            Assert.Same(form, await app.WaitForAsync<AuditViewModel>());
            Assert.Equal(AuditAnswer.FailResolved, gauge.Question.AuditAnswer);
            Assert.Equal((true, 6), (gauge.FailResult.IsResolved, gauge.FailResult.ResolvedByID));

            var seal = Question(form, "Tamper seal intact");
            seal.AuditQuestionAnswerCommand.Execute(AuditAnswer.Fail);
            fail = await app.WaitForAsync<FailResultViewModel>();
            // Cancel undoes the Fail tap: the seal returns to None, so the category status comes
            // only from the resolved gauge.
            fail.CancelCommand.Execute(null);
            Assert.Same(form, await app.WaitForAsync<AuditViewModel>());
            Assert.Equal(AuditAnswer.None, seal.Question.AuditAnswer);
            Assert.Equal(CategoryStatus.FailResolved, form.Categories.Single().Key.Status);

            // resolved, elsewhere, by a contractor typed by name: on edit no listed contractor takes its place
            (gauge.FailResult.ResolvedByID, gauge.FailResult.NewResolvedContractor) = (null, "Ace Scaffolding");
            // Reopens the stored fail result. A SelectedContractor with ID 0 means no listed
            // contractor is chosen, while the typed name is kept.
            await gauge.ShowFailedIfAvailableAsync();
            fail = await app.WaitForAsync<FailResultViewModel>();
            Assert.Equal((0L, "Ace Scaffolding"), (fail.SelectedContractor.ID, fail.ContractorName));
        }

        [Fact]
        public async Task BestScoreNeedsNoExplanationOthersNeedOneActionAtTheThresholdAndSubmitNeedsEveryScoreAndPhoto()
        {
            using var app = new AppHarness();
            var form = await OpenFormAsync(app, await OpenFormsAsync(app), "Site Safety Walk");
            await PickPlaceAsync(form, "Main Plant", "Warehouse");
            var crew = Question(form, "Crew members present").MultyEmployeeListVM;
            crew.AddNewTappedCommand.Execute(null);
            crew.EmployeeCollection[0].SelectEmployeeCommand.Execute(null);
            await PickAsync("Emma Wilson - E005");
            // Submit is refused while any score question is unanswered.
            form.SaveAndSubmitCommand.Execute(null);
            await AlertedAsync(app, LocalizationStrings.FillScoresForSubmit);

            // Opens a question's score page, picks the score by its label and goes next, returning
            // that page so callers can check where next leads.
            async Task<ScoreSetNumberPageViewModel> ScoreAsync(string question, string label)
            {
                Question(form, question).OneToFiveScoreItem.ScoreReviewCommand.Execute(null);
                var number = await app.WaitForAsync<ScoreSetNumberPageViewModel>();
                var item = number.ScoreItemsCollection.Single(i => i.ScoreLabel == label);
                item.ScoreSelectedCommand.Execute(item);
                number.GoToNextCommand.Execute(null);
                return number;
            }

            // The best score needs no explanation: next goes straight back to the form, and the
            // score shows green.
            await ScoreAsync("Walkways clear", "Excellent");
            Assert.Same(form, await app.WaitForAsync<AuditViewModel>());
            Assert.Equal(Xamarin.Forms.Color.Green, Question(form, "Walkways clear").OneToFiveScoreItem.ScoreColor);

            // A low score continues to the explanation page, whose next refuses an empty problem,
            // and then to the action page.
            await ScoreAsync("Materials stored safely", "Very poor");
            var explanation = await app.WaitForAsync<ScoreExplanationPageViewModel>();
            explanation.GoToNextCommand.Execute(null);
            await AlertedAsync(app, LocalizationStrings.FillAllFilds);
            explanation.Problem = "Leaking drum";
            explanation.GoToNextCommand.Execute(null);
            var action = await app.WaitForAsync<ActionRequiredPageViewModel>();
            // The action page checks the assignee first, then the how-it-can-be-resolved text.
            action.AssignedToEmployeeCommand.Execute(null);
            action.AssignCommand.Execute(null);
            await AlertedAsync(app, LocalizationStrings.AssignedTo + " " + LocalizationStrings.IsRequired);
            action.ChooseEmployeeCommand.Execute(null);
            await PickAsync("Emma Wilson - E005");
            action.AssignCommand.Execute(null);
            await AlertedAsync(app, LocalizationStrings.HowCanResolvedReq);
            action.HowCanBeResolved = "Move it to the spill cabinet";
            action.AssignCommand.Execute(null);
            Assert.Same(form, await app.WaitForAsync<AuditViewModel>());
            // The label read from the first question already counts the second score, so it
            // reflects the form's score items together rather than one question.
            Assert.Equal(string.Format(LocalizationStrings.ScoreInfoText, 6, 10, 60), Question(form, "Walkways clear").OneToFiveScoreItem.ScoreCountLabel);

            // With the scores done, submit stops at the photo question; the alert names the
            // question and its empty photo slot.
            form.SaveAndSubmitCommand.Execute(null);
            await AlertedAsync(app, LocalizationStrings.PhotoQuestionAlert + ": *Site photos (Main aisle)");
            var photo = Question(form, "Site photos").PhotoCollection[0];
            // The queued answer becomes the skip reason when delete-or-skip asks for one, and the
            // photo counts as skipped.
            app.Answer("Aisle blocked by a truck");
            photo.DeleteOrSkipCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => photo.IsSkipped));
            form.SaveAndSubmitCommand.Execute(null);
            await app.WaitForAsync<AuditListPageViewModel>();
            // Answers are keyed by QuestionId. The best score is stored as ScoreId 305 with no
            // problem, and the low one as 301 with assignee 5.
            var answers = Assert.Single(app.State.Instances).Data["Questions"].AsArray().ToDictionary(q => (int)q["QuestionId"], q => q);
            Assert.Equal("Aisle blocked by a truck", (string)answers[20]["ImageTasks"][0]["SkipReason"]);
            Assert.Equal((305, null), ((int)answers[13]["ScoreId"], (string)answers[13]["Problem"]));
            Assert.Equal((301, 5), ((int)answers[14]["ScoreId"], (int)answers[14]["AssignedToId"]));
        }
    }
}
