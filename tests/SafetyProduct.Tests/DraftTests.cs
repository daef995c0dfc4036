/*
 * Drives drafts and submitted reports through the running app's pages with the Wizard helper,
 * checking results in the backend state. The first test saves an incident draft with two photos
 * and has an observation draft refused until a location is picked. It then lists, refreshes and
 * deletes drafts, and resumes the incident and submits it. The second test submits an observation,
 * filters My Reports by type and date range, and opens a report's summary.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Pages;
using SafetyProduct.Server;
using SafetyProduct.ViewModels.Draft;
using SafetyProduct.ViewModels.PopupViewModels;
using Xamarin.Forms;
using Xunit;
using L = SafetyProduct.Resources.LocalizationStrings;

namespace SafetyProduct.Tests
{
    // Drafts and my submitted reports, driven from the app's start as a user drives them.
    public class DraftTests
    {
        /// <summary>
        /// Reads a JSON node as text, giving null for a missing node.
        /// </summary>
        static string S(JsonNode node) => node?.ToString();

        [Fact]
        public async Task DraftsOfTwoKindsAreSavedOneDeletedAndOneResumedWithItsPhotosAndAudioAndSubmitted()
        {
            // With submitted reports turned off, My Reports opens the drafts list on its own. The
            // second test keeps them on and gets a tabbed page instead.
            using var app = new AppHarness(seed: s => { Wizard.SeedStructure(s); s.Company.IsMySubmittedReportsEnabled = false; });
            try
            {
                Wizard.Devices(photos: 2);
                var wizard = await Wizard.OpenAsync(app, h => h.OpenIncidentReportCommand);
                (wizard.Types, wizard.Corrective, wizard.Photos) = (new[] { "No", "No", "No", "No", "Yes" }, "No", 0);
                while (wizard.Shown != QuestionID.Photos) Assert.True(await wizard.AnswerAsync());
                await wizard.PhotoAsync(L.TakePhoto, "Pallet on the floor", 1);
                // One photo comes from the camera and one from the picker, each with its own
                // description, so their order can be checked after submitting.
                await wizard.PhotoAsync(L.Pick_Photo, "Diesel on the gravel", 2);
                await wizard.NextAsync();
                await wizard.SaveAsDraftAsync();
                Assert.True(await AppHarness.WaitAsync(() => app.Shown is Views.SelectReportPage), app.Output);
                Assert.Null(Droid.MainActivity.BackPressedAction); // the closed report's back action went with it
                var incident = app.State.Drafts.Single().Data;
                // Type 2 marks the incident draft, which holds both image ids.
                Assert.Equal(("2", 2), (S(incident["Type"]), incident["ImageIds"].AsArray().Count));

                // a make-us-better report saved before a place is picked: refused, then saved with it
                var home = app.ViewModel<ViewModels.SelectReportPageViewModel>();
                home.OpenMakeUsBetterCommand.Execute(null);
                Assert.True(await AppHarness.WaitAsync(() => app.Shown is QuestionNavigationPage), app.Output);
                wizard = Wizard.Of(app);
                await wizard.SaveAsDraftAsync();
                // The expected alert text is built from the same localized strings the app uses,
                // and no second draft is stored.
                Assert.Contains($"alert: {L.MissingFields} | {string.Format(L.PleaseSpecifyALocation, L.Observation)}", app.Output);
                Assert.Single(app.State.Drafts);
                Wizard.Tap(wizard.Button(L.SelectLocation));
                await wizard.PickAsync(wizard.Place);
                await wizard.SaveAsDraftAsync();
                Assert.True(await AppHarness.WaitAsync(() => app.Shown is Views.SelectReportPage), app.Output);

                home.OpenMyReportsCommand.Execute(null);
                var drafts = await app.WaitForAsync<DraftsPageViewModel>();
                // Both drafts are listed, showing the type name and the created date in the short
                // date-time format.
                Assert.True(await AppHarness.WaitAsync(() => drafts.Drafts?.Count == 2), app.Output);
                Assert.Contains(Wizard.All<Label>(app.Shown), l => l.Text == L.Incident);
                Assert.Contains(Wizard.All<Label>(app.Shown), l => l.Text == drafts.Drafts[0].CreatedDate.ToString(L.DateTimeFormatShort));
                app.State.Drafts.Add(new Draft { Id = app.State.NewId(), UserName = "admin@acme.test", Created = DateTime.UtcNow, Modified = DateTime.UtcNow, Data = new JsonObject { ["Type"] = 1 } });
                drafts.RefreshCommand.Execute(null); // a draft saved on another phone
                // Waiting on IsRefreshing as well makes sure the refresh has finished before the
                // list is used.
                Assert.True(await AppHarness.WaitAsync(() => drafts.Drafts.Count == 3 && !drafts.IsRefreshing), app.Output);
                // Type 3 is the make-us-better draft saved above. Deleting it removes it from both
                // the list and the backend.
                var observation = drafts.Drafts.Single(d => d.ReportTypeId == "3");
                observation.DeleteDraftCommand.Execute(observation);
                Assert.True(await AppHarness.WaitAsync(() => drafts.Drafts.Count == 2 && app.State.Drafts.Count == 2), app.Output);

                var resumed = drafts.Drafts.Single(d => d.ReportTypeId == "2");
                resumed.SelectDraftCommand.Execute(resumed);
                Assert.True(await AppHarness.WaitAsync(() => app.Shown is QuestionNavigationPage), app.Output);
                Assert.Equal("A drum tipped over and splashed my arm", wizard.Answers[StatementProperties.IncidentActivityDescription]);
                // Resuming restores the answers and reloads the audio into the shared report as
                // Base64.
                Assert.False(string.IsNullOrEmpty(ReportData.SharedInstance.AudioRecordingBase64));
                while (wizard.Shown != QuestionID.Photos) await wizard.NextAsync();
                // Both saved photos come back as photo cells on the photos question.
                Assert.Equal(2, Wizard.All<Cells.PhotoCell>(wizard.Question).Count());
                await wizard.NextAsync();
                await wizard.AnswerAllAsync();
                await wizard.SubmitAsync();

                var report = app.State.Reports.Single().Data;
                string File(JsonNode id) => app.State.Files.Single(f => f.Id == (int)id).Description;
                // The submitted image ids keep the capture order, which is checked through the
                // stored files' descriptions.
                Assert.Equal(new[] { "Pallet on the floor", "Diesel on the gravel" }, report["ImageIds"].AsArray().Select(File));
                Assert.Equal(("audio", "Moved the drums onto a spill pallet"), (app.State.Files.Single(f => f.Id == (int)report["AudioId"]).Kind, S(report["PreventativeActionDescription"])));
                Assert.Equal("1", S(app.State.Drafts.Single().Data["Type"])); // the submitted draft is gone
            }
            finally { Wizard.Forget(); }
        }

        [Fact]
        public async Task MySubmittedReportsAreListedFilteredByTypeAndDatesAndShowTheirSummary()
        {
            // Seeds an observation tag for business unit 1 and two earlier reports by the admin:
            // an incident from 10 days ago and a type 1 report from 100 days ago.
            using var app = new AppHarness(seed: s =>
            {
                Wizard.SeedStructure(s);
                s.ObservationTags.Add(new Tag { Id = 8, Name = "Forklift traffic", BusinessUnits = { 1 } });
                void Submitted(int type, int daysAgo, string description) => s.Reports.Add(new Report
                {
                    Id = s.NewId(), StatementId = s.NewId(), Type = type, UserName = "admin@acme.test", Submitted = DateTime.UtcNow.AddDays(-daysAgo),
                    Data = new JsonObject { ["FacilityId"] = 1, ["FacilitiesLocationId"] = 12, ["IncidentActivityDescription"] = description }
                });
                Submitted(2, 10, "Forklift clipped a rack");
                Submitted(1, 100, "Loose grating near the pump");
            });
            try
            {
                // Submits a fresh make-us-better report, so three reports exist, though only two
                // fall in the default date range.
                var wizard = await Wizard.OpenAsync(app, h => h.OpenMakeUsBetterCommand);
                (wizard.Photos, wizard.Corrective) = (0, "No");
                await wizard.AnswerAllAsync();
                await wizard.SubmitAsync();

                app.ViewModel<ViewModels.SelectReportPageViewModel>().OpenMyReportsCommand.Execute(null);
                Assert.True(await AppHarness.WaitAsync(() => app.Shown?.Parent is Views.Draft.DraftTabPage), app.Output);
                var tabs = (TabbedPage)app.Shown.Parent;
                // My Reports opens a tabbed page, and setting CurrentPage selects the submitted
                // reports tab.
                tabs.CurrentPage = tabs.Children.OfType<Views.Draft.MySubmittedReportsPage>().Single();
                var reports = app.ViewModel<MySubmittedReportsPageViewModel>();
                Assert.True(await AppHarness.WaitAsync(() => reports.Total == 2), app.Output);
                // The newest comes first: today's observation, then the incident from 10 days ago.
                Assert.Equal(new[] { "Observation", "Incident" }, reports.MySubmittedReportsCollection.Select(r => r.ReportType));
                foreach (var description in new[] { "Add a mirror at the blind corner", "Forklift clipped a rack" })
                    Assert.Contains(Wizard.All<Label>(app.Shown), l => l.FormattedText?.Spans.Any(s => s.Text == description) == true);

                reports.SelectedReportTypeItem = reports.TypesCollection.Single(t => t.IncidentTypeCode == 3);
                reports.SearchCommand.Execute(null);
                // Type code 3 keeps only the observation.
                Assert.True(await AppHarness.WaitAsync(() => reports.Total == 1), app.Output);
                // a mistake: the end date before the start date; the search doesn't run
                reports.SelectedReportTypeItem = reports.TypesCollection.Single(t => t.IncidentTypeCode == 2);
                reports.EndDate = reports.StartDate.AddDays(-1);
                reports.SearchCommand.Execute(null);
                await Task.Delay(500);
                Assert.Equal("Observation", reports.MySubmittedReportsCollection.Single().ReportType);

                reports.ClearCommand.Execute(null);
                // Clear drops the type filter and brings the list back to two.
                Assert.True(await AppHarness.WaitAsync(() => reports.Total == 2), app.Output);
                reports.StartDate = DateTime.Now.AddDays(-120);
                reports.SearchCommand.Execute(null);
                // Starting 120 days back takes in the 100-day-old report, giving three in all.
                Assert.True(await AppHarness.WaitAsync(() => reports.Total == 3), app.Output);

                var mine = reports.MySubmittedReportsCollection.First(r => r.ReportType == "Observation");
                mine.SelectMyReportCommand.Execute(mine);
                Assert.True(await AppHarness.WaitAsync(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Views.PopupPages.SummaryReviewPopupPage), app.Output);
                var summary = (SummaryReviewPopupPageViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
                // The summary popup shows the report's id, the name of location 12 and type 3.
                Assert.Equal((mine.Id, "Loading Dock", 3), (summary.IncidentId, summary.SummaryModel.LocationDetails, summary.SummaryModel.IncidentTypeId));
                Assert.Contains(Wizard.All<Label>(PopupNavigation.Instance.PopupStack.Last()), l => l.Text == "Add a mirror at the blind corner");
            }
            finally
            {
                while (PopupNavigation.Instance.PopupStack.Any()) await PopupNavigation.Instance.PopAsync();
                Wizard.Forget();
            }
        }
    }
}
