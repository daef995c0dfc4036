/*
 * These xUnit tests cover inspection forms end to end, each on a fresh AppHarness that signs in
 * and reaches the forms list from home. View models are driven through their commands; navigation
 * is awaited with WaitForAsync, and pop-ups are answered through PickAsync, which reads the top
 * pop-up's binding context dynamically. Results are checked against the harness's State
 * (instances, files, tasks, users) and its Output of alerts. The internal static helpers are
 * shared with InspectionRulesTests. Tests that set SAFETYPRODUCT_OFFLINE clear it in a finally
 * block, so later steps and tests see the network again.
 */
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;
using SafetyProduct.ViewModels.Inspections.Score;
using SafetyProduct.ViewModels.PopupViewModels;
using SafetyProduct.Views;
using Xamarin.Forms;
using Xunit;

namespace SafetyProduct.Tests
{
    // Inspection forms from home's Forms tile, their sub-flows and saved inspections.
    public class InspectionTests
    {
        /// <summary>
        /// Signs in unless a home page view model is given, then opens the forms list.
        /// </summary>
        internal static async Task<AuditListPageViewModel> OpenFormsAsync(AppHarness app, SelectReportPageViewModel home = null)
        {
            (home ?? await app.SignInAsync()).OpenInspectionsCommand.Execute(null);
            var list = await app.WaitForAsync<AuditListPageViewModel>();
            // the offline queue's run at start syncs the forms too: pull again while the two syncs cross
            for (var pulls = 0; pulls == 0 || (pulls < 3 && !(list.AuditForms?.Count > 0)); pulls++)
            {
                // The first pass always refreshes. Later passes run only while AuditForms is null
                // or empty, since "?.Count > 0" is false on null, up to three pulls in all.
                list.RefreshAuditsCommand.Execute(null);
                // The count is tested only after the refresh has finished, so a list still loading
                // is not taken as empty.
                await AppHarness.WaitAsync(() => !list.IsRefreshing);
            }
            // Fails with the harness output when three pulls still bring no form.
            Assert.True(list.AuditForms?.Count > 0, app.Output);
            return list;
        }

        // The list applies its search filter once, 450 ms after it first loads (SubscribeOnSearch), and a filter changed
        // before then is undone: a test that changes the filters lets the list settle first, as a user does.
        static Task ListSettledAsync() => Task.Delay(1000);

        /// <summary>
        /// Single throws unless exactly one form has that name.
        /// </summary>
        internal static async Task<AuditViewModel> OpenFormAsync(AppHarness app, AuditListPageViewModel list, string name, bool expand = true)
        {
            list.AuditSelectedCommand.Execute(list.AuditForms.Single(f => f.Name == name));
            var form = await app.WaitForAsync<AuditViewModel>();
            // Where is lazy, so ToList fixes which categories were collapsed before any header is
            // tapped. With expand false no header is tapped and every category keeps its current
            // state.
            foreach (var group in form.Categories.Where(g => expand && !g.Key.IsSelected).ToList()) form.HeaderSelectedCommand.Execute(group);
            return form;
        }

        /// <summary>
        /// Skips items with a UtilityType set and matches the question text exactly. Single fails
        /// if the text is absent or appears in more than one question.
        /// </summary>
        internal static AuditQuestionViewModel Question(AuditViewModel form, string text) =>
            form.Categories.SelectMany(g => g).Single(q => q.UtilityType == null && q.Question?.Text == text);

        // The forms menu's Saved tab, refreshed from the server.
        internal static async Task<AuditSavedListPageViewModel> OpenSavedListAsync(AppHarness app)
        {
            await app.WaitForAsync<AuditListPageViewModel>();
            // The modal on top is the forms menu's master-detail page. Its detail is a navigation
            // page whose root is the tab page, and the second child is the Saved tab.
            var tabs = (AuditTabPage)((NavigationPage)((AuditMasterDetailPage)Application.Current.MainPage.Navigation.ModalStack.Last()).Detail).RootPage;
            tabs.CurrentPage = tabs.Children[1];
            var saved = await app.WaitForAsync<AuditSavedListPageViewModel>();
            saved.RefreshCommand.Execute(null);
            // Waits for the refresh to end with at least one saved form, so callers can select
            // from the list at once.
            Assert.True(await AppHarness.WaitAsync(() => !saved.IsRefreshing && saved.SavedAuditForms.Count > 0), app.Output);
            return saved;
        }

        // Chooses an item of the pop-up on top (a picker or a data list) by its shown name.
        // The form's facility and location, chosen in their picker pop-ups.
        internal static async Task PickPlaceAsync(AuditViewModel form, string facility, string location)
        {
            // The facility is picked before the location.
            form.SelectFacilityCommand.Execute(null);
            await PickAsync(facility);
            form.SelectLocationCommand.Execute(null);
            await PickAsync(location);
        }

        /// <summary>
        /// Items show their Name property when they have one, else their ToString. The last item
        /// that matches wins, and every shown name goes into the failure message. The pick must
        /// close the pop-up, so a pop-up that stays open fails the wait.
        /// </summary>
        internal static async Task PickAsync(string name)
        {
            Assert.True(await AppHarness.WaitAsync(() => PopupNavigation.Instance.PopupStack.Any()));
            dynamic popup = PopupNavigation.Instance.PopupStack.Last().BindingContext;
            object chosen = null;
            var shown = new System.Collections.Generic.List<string>();
            foreach (object item in popup.Items)
            {
                shown.Add((item.GetType().GetProperty("Name")?.GetValue(item) ?? item).ToString());
                // "^1" is the name just added for this item.
                if (shown[^1] == name) chosen = item;
            }
            Assert.True(chosen != null, string.Join(", ", shown));
            popup.ItemSelectedCommand.Execute(chosen);
            Assert.True(await AppHarness.WaitAsync(() => !PopupNavigation.Instance.PopupStack.Any()));
        }

        // The same, for a pop-up opened from another pop-up: the first one stays.
        internal static async Task PickNestedAsync(string name)
        {
            // Exactly two pop-ups must be open. The wait afterwards checks that only the nested
            // one closed.
            Assert.True(await AppHarness.WaitAsync(() => PopupNavigation.Instance.PopupStack.Count == 2));
            dynamic popup = PopupNavigation.Instance.PopupStack.Last().BindingContext;
            object chosen = null;
            foreach (object item in popup.Items) if ((item.GetType().GetProperty("Name")?.GetValue(item) ?? item).ToString() == name) chosen = item;
            Assert.NotNull(chosen);
            popup.ItemSelectedCommand.Execute(chosen);
            Assert.True(await AppHarness.WaitAsync(() => PopupNavigation.Instance.PopupStack.Count == 1));
        }

        // The camera and gallery hand out these photos (1x1 PNGs), one each time.
        internal static void CameraHolds(int photos)
        {
            // Each call makes a new directory under the temp path, named with a fresh GUID, so
            // photos from an earlier call are not reused.
            var dir = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sp-tests", "photos-" + System.Guid.NewGuid().ToString("N"))).FullName;
            for (var i = 0; i < photos; i++)
                System.IO.File.WriteAllBytes(System.IO.Path.Combine(dir, $"photo{i}.png"), System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            // Sets a process-wide environment variable, so the picker reads this directory until
            // another call replaces it.
            System.Environment.SetEnvironmentVariable("SAFETYPRODUCT_PICKER_DIR", dir);
        }

        [Fact]
        public async Task FormsListSyncsFiltersFavouritesAndKeepsTheOpenFormsLimit()
        {
            // With MaxOpenedForms seeded as 0, opening any new form hits the limit later in this
            // test.
            using var app = new AppHarness(seed: s => s.Company.MaxOpenedForms = 0);
            var list = await OpenFormsAsync(app);
            // The filters are changed only after the list's one delayed search filter has run.
            await ListSettledAsync();
            Assert.IsType<AuditMasterDetailPage>(Application.Current.MainPage.Navigation.ModalStack.Last());
            // By default the list holds the user's business-unit forms in name order; the
            // extinguisher form appears only with all units shown.
            Assert.Equal(new[] { "Contractor Site Visit", "Daily Forklift Inspection", "Forklift Asset Check", "Inbound Delivery", "Site Safety Walk" }, list.AuditForms.Select(f => f.Name));
            Assert.DoesNotContain(LocalizationStrings.NoAvailableFormsToDisplay, AndroidHost.Program.Describe(app.Shown));
            list.IsDisplayAllBU = true;
            Assert.Contains(list.AuditForms, f => f.Name == "Monthly Fire Extinguisher Check");
            list.IsDisplayAllBU = false;

            var walk = list.AuditForms.Single(f => f.Name == "Site Safety Walk");
            // The favourite is sent to the server, so the signed-in user's stored Favorites gains
            // 2.
            list.TapOnFavoriteAuditCommand.Execute(walk);
            Assert.True(await AppHarness.WaitAsync(() => walk.IsFavorite), app.Output);
            Assert.Contains(2, app.State.Users.Find(u => u.UserName == "admin@acme.test").Favorites);
            var forklift = list.AuditForms.Single(f => f.Name == "Daily Forklift Inspection");
            app.State.Forms.RemoveAll(f => f.Name == forklift.Name); // deleted on the server meanwhile: the change is refused
            list.TapOnFavoriteAuditCommand.Execute(forklift);
            // The server refuses the change, so the app shows its generic error and the form stays
            // unfavoured.
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains(LocalizationStrings.SomethingWentWrong)), app.Output);
            Assert.False(forklift.IsFavorite);
            // Turning off "display all" leaves only the favoured form.
            list.IsDisplayAll = false;
            Assert.Equal(new[] { "Site Safety Walk" }, list.AuditForms.Select(f => f.Name));

            list.AuditSelectedCommand.Execute(list.AuditForms[0]);
            // The limit of 0 refuses the form, and the list page stays shown.
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains(LocalizationStrings.LimitNewForms)), app.Output);
            Assert.IsType<AuditListPage>(app.Shown);

            var menu = (AuditMasterDetailPage)Application.Current.MainPage.Navigation.ModalStack.Last();
            // The queued "false" answers the not-saved dialog that the Home menu item raises, so
            // the app stays on the list. The second selection reaches home.
            app.Answer("false");
            ((AuditSlideOutMenuPage)menu.Flyout).ListView.SelectedItem = new MasterPageItem { Title = LocalizationStrings.Home };
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains(LocalizationStrings.NotSavedChangedFormDialog)), app.Output);
            Assert.IsType<AuditListPage>(app.Shown);
            ((AuditSlideOutMenuPage)menu.Flyout).ListView.SelectedItem = new MasterPageItem { Title = LocalizationStrings.Home };
            await app.WaitForAsync<SelectReportPageViewModel>();
        }

        [Fact]
        public async Task InspectionIsAnsweredSignedAndSubmittedOnceTheRequiredAnswersAreGiven()
        {
            using var app = new AppHarness();
            var form = await OpenFormAsync(app, await OpenFormsAsync(app), "Daily Forklift Inspection");
            await PickPlaceAsync(form, "Main Plant", "Loading Dock");
            form.Notes = "Morning shift";
            // Passes every question of group 1 at once; the single answers below then override or
            // add to that.
            form.SelectAllPassAnswerCommand.Execute(1);
            Question(form, "Seat belt fastened").Question.BoolResponse = true;
            var leak = Question(form, "Any fluid leaks under the truck?");
            leak.Question.BoolResponse = true;
            // The queued text answers the confirm pop-up's entry, and it is stored as the
            // follow-up question's YesAnswer.
            app.Answer("Drip under the mast");
            leak.ShowConfirmPopupCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => leak.Question.AdditionalQuestionsList[0].YesAnswer == "Drip under the mast"), app.Output);
            Question(form, "Battery charge").Question.DecimalResponse = 85.5m;
            Question(form, "Last service date").Question.DateResponse = new System.DateTime(2025, 3, 1);
            Question(form, "Comments").Question.StringResponse = "Ready for use";
            (Question(form, "Inspection start time").Question.TimeSpanResponse, Question(form, "Inspection start time").Question.IsValidTime) = (new System.TimeSpan(7, 30, 0), true);
            Question(form, "Supervisor phone").PhoneWithCountriesViewModel.Phone = "2015550123";
            var signature = Question(form, "Operator signature").SignatureViewModel;
            signature.SelectEmployeeCommand.Execute(null);
            await PickAsync("Brian Lee - E002");
            signature.PhoneNumber = "(555) 123-4567";
            signature.SignatureTappedCommand.Execute(null);
            (await app.WaitForAsync<ViewModels.Inspections.SignaturePageViewModel>()).SaveImageCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => signature.IDSignature > 0), app.Output);

            // Hour meter reading is still empty, so submit is refused with FieldsRequired, the
            // form stays and nothing is stored.
            form.SaveAndSubmitCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains(LocalizationStrings.FieldsRequired)), app.Output);
            Assert.Same(form, app.ViewModel<AuditViewModel>());
            Assert.Empty(app.State.Instances);

            Question(form, "Hour meter reading").Question.IntResponse = 1234;
            form.SaveAndSubmitCommand.Execute(null);
            await app.WaitForAsync<AuditListPageViewModel>();
            var stored = Assert.Single(app.State.Instances);
            Assert.True(stored.IsComplete);
            var answers = stored.Data["Questions"].AsArray().ToDictionary(q => (int)q["QuestionId"], q => q);
            // Answers are keyed by QuestionId. The follow-up text ends up in question 5's
            // StringResponse.
            Assert.Equal(("Pass", true, 1234, "Drip under the mast"), ((string)answers[3]["Answer"], (bool)answers[4]["BoolResponse"], (int)answers[6]["IntResponse"], (string)answers[5]["StringResponse"]));
            Assert.Equal(2, (int)answers[12]["SignatureUserId"]);
            // The phone is stored with the ISO code "us" beside it, and the 7:30 start time comes
            // back with hour 7.
            Assert.Equal(("2015550123", "us", 7), ((string)answers[10]["Phone"], (string)answers[10]["PhoneISOCode"], System.DateTime.Parse((string)answers[9]["TimeResponse"]).Hour));
            Assert.Contains(app.State.Files, f => f.Kind == "signature" && f.Id == (int)answers[12]["Signature"]["Id"]);
            // FacilityID is stored as the string "1", while FacilityLocationId is a number.
            Assert.Equal(("1", 12, "Morning shift"), ((string)stored.Data["FacilityID"], (int)stored.Data["FacilityLocationId"], (string)stored.Data["Notes"]));
        }

        [Fact]
        public async Task SavedInspectionsAreListedContinuedAndDeleted()
        {
            using var app = new AppHarness();
            var list = await OpenFormsAsync(app);
            var form = await OpenFormAsync(app, list, "Daily Forklift Inspection");
            await PickPlaceAsync(form, "Main Plant", "Warehouse");
            Question(form, "Tires and wheels").AuditQuestionAnswerCommand.Execute(AuditAnswer.Pass);
            form.SaveCommand.Execute(null);
            await app.WaitForAsync<AuditListPageViewModel>();
            list.IsDisplayAllBU = true;
            form = await OpenFormAsync(app, list, "Monthly Fire Extinguisher Check");
            // The extinguisher form opens with River Terminal as its facility and "-" as its other
            // location, so it saves with no place picked.
            Assert.Equal(("River Terminal", "-"), (form.FacilityText, form.OtherLocation));
            form.SaveCommand.Execute(null);
            await app.WaitForAsync<AuditListPageViewModel>();
            Assert.Equal(2, app.State.Instances.Count(i => !i.IsComplete));

            var saved = await OpenSavedListAsync(app);
            Assert.Equal(2, saved.SavedAuditForms.Count);
            var forklift = app.State.Instances.Single(i => i.FormId == 1);
            forklift.Data["InspectionApproverComments"] = System.Text.Json.Nodes.JsonNode.Parse("[{\"Id\":1,\"Content\":\"Check the horn again\"}]"); // an approver's note from the web
            saved.SelectSavedAuditCommand.Execute(saved.SavedAuditForms.Single(f => f.InstanceID == forklift.Id));
            form = await app.WaitForAsync<AuditViewModel>();
            // The approver's note added on the server shows on the reopened form.
            Assert.Contains("label: Check the horn again", AndroidHost.Program.Describe(app.Shown));
            // The first category is opened so its questions can be read and answered.
            form.HeaderSelectedCommand.Execute(form.Categories[0]);
            Assert.Equal(("Main Plant", "Warehouse", AuditAnswer.Pass), (form.FacilityText, form.LocationText, Question(form, "Tires and wheels").Question.AuditAnswer));
            Question(form, "Horn and lights").AuditQuestionAnswerCommand.Execute(AuditAnswer.NA);
            form.SaveCommand.Execute(null);
            await app.WaitForAsync<AuditSavedListPageViewModel>();
            // Saving updates the same stored instance: its non-null answers are now Pass and NA in
            // question order.
            Assert.Equal(new[] { "Pass", "NA" }, forklift.Data["Questions"].AsArray().Select(q => (string)q["Answer"]).Where(a => a != null));

            var extinguisher = app.State.Instances.Single(i => i.FormId == 3);
            // Deleting sends the id to the server, which removes the instance, and the saved list
            // drops to one.
            saved.DeleteSavedAuditCommand.Execute(saved.SavedAuditForms.Single(f => f.InstanceID == extinguisher.Id));
            Assert.True(await AppHarness.WaitAsync(() => saved.SavedAuditForms.Count == 1), app.Output);
            Assert.Contains(extinguisher.Id, app.State.DeletedInstanceIds);
            Assert.DoesNotContain(extinguisher, app.State.Instances);
        }

        [Fact]
        public async Task UnfinishedInspectionIsOfferedOnHomeAfterTheAppStartsAgain()
        {
            using var app = new AppHarness();
            var form = await OpenFormAsync(app, await OpenFormsAsync(app), "Daily Forklift Inspection");
            await PickPlaceAsync(form, "Main Plant", "Maintenance Shop");
            Question(form, "Tires and wheels").AuditQuestionAnswerCommand.Execute(AuditAnswer.Pass);
            form.SaveCommand.Execute(null);
            var saved = await OpenSavedListAsync(app);
            saved.SelectSavedAuditCommand.Execute(saved.SavedAuditForms.Single());
            form = await app.WaitForAsync<AuditViewModel>();
            form.HeaderSelectedCommand.Execute(form.Categories[0]);
            Question(form, "Horn and lights").AuditQuestionAnswerCommand.Execute(AuditAnswer.NA);
            // Answering on the reopened form stores its state locally; the wait makes sure it is
            // there before the restart.
            Assert.True(await AppHarness.WaitAsync(() => Data.Repositories.AuditFormRepository.SharedInstance.GetOneSavedFormsState() != null), app.Output);

            // the app is closed on the form and started again: a new process, with fresh statics
            ReportData.SharedInstance.IsUserWorkingOnAuditPage = false;
            await app.RelaunchAsync(); // still signed in: home
            await app.WaitForAsync<SelectReportPageViewModel>();
            // The alert names the unfinished form, and the app reopens it with the facility and
            // both answers restored.
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains(LocalizationStrings.IncompleteInspectionExists + ":  Daily Forklift Inspection")), app.Output);
            form = await app.WaitForAsync<AuditViewModel>();
            var answers = form.AuditForm.Questions.ToDictionary(q => q.Text, q => q.AuditAnswer);
            Assert.Equal(("Main Plant", AuditAnswer.Pass, AuditAnswer.NA), (form.FacilityText, answers["Tires and wheels"], answers["Horn and lights"]));

            // The queued "true" confirms the cancel dialog, and the stored form state is cleared.
            app.Answer("true");
            form.CancelCommand.Execute(null);
            await app.WaitForAsync<AuditListPageViewModel>();
            Assert.Null(Data.Repositories.AuditFormRepository.SharedInstance.GetOneSavedFormsState());
        }

        [Fact]
        public async Task OfflineTheFormOpensFromStorageAndItsSaveIsSentWhenTheQueueRuns()
        {
            using var app = new AppHarness();
            var list = await OpenFormsAsync(app);
            // the queue's run at start ends first, so the save waits for the next start
            Assert.True(await AppHarness.WaitAsync(() => !Data.Offline_Queue.OfflineQueue.SharedInstance.IsRunning));
            // The app treats the network as gone while this is set. The finally block clears it
            // even if an assertion fails.
            System.Environment.SetEnvironmentVariable("SAFETYPRODUCT_OFFLINE", "1");
            try
            {
                var form = await OpenFormAsync(app, list, "Daily Forklift Inspection");
                await PickPlaceAsync(form, "Main Plant", "Warehouse");
                Question(form, "Forks, chains and mast").AuditQuestionAnswerCommand.Execute(AuditAnswer.Pass);
                Question(form, "Comments").Question.StringResponse = "Checked without network";
                form.SaveCommand.Execute(null);
                await app.WaitForAsync<AuditListPageViewModel>();
                // The save is queued with the offline warning, and nothing reaches the server.
                Assert.Contains(LocalizationStrings.AuditionOfflineUploadWarning, app.Output);
                Assert.Empty(app.State.Instances);
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("SAFETYPRODUCT_OFFLINE", null);
            }

            var plant = app.State.Facilities.Single(f => f.Name == "Main Plant");
            // An inactive facility makes the server refuse the queued save at the next start, so
            // it stays in local storage.
            plant.IsActive = false;
            await app.RelaunchAsync(); // started again with the network back, but the save is refused: it stays queued
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains("The facility is not active.")), app.Output);
            Assert.True(await AppHarness.WaitAsync(() => !Data.Offline_Queue.OfflineQueue.SharedInstance.IsRunning));
            // The queue has finished but still holds the one refused form.
            Assert.Equal(1, Legacy.Data.Audit.DataAccess.Instance.GetItemCount<Data.Offline_Queue.AuditionOfflineDataDb>());
            plant.IsActive = true;

            await app.RelaunchAsync(); // started again with the network back: the queue runs
            // The failure message gathers the queue size, the running flag and the shown page to
            // tell a stuck queue from a refused send.
            Assert.True(await AppHarness.WaitAsync(() => app.State.Instances.Count == 1), $"not sent: queued forms={Legacy.Data.Audit.DataAccess.Instance.GetItemCount<Data.Offline_Queue.AuditionOfflineDataDb>()} running={Data.Offline_Queue.OfflineQueue.SharedInstance.IsRunning} shown={AndroidHost.Program.Describe(app.Shown)} instances={app.State.Instances.Count}\n" + app.Output);
            var answers = app.State.Instances[0].Data["Questions"].AsArray();
            Assert.Contains(answers, q => (int)q["QuestionId"] == 2 && (string)q["Answer"] == "Pass");
            Assert.Contains(answers, q => (string)q["StringResponse"] == "Checked without network");
        }

        [Fact]
        public async Task FailedAnswerGetsItsCorrectiveActionAndBecomesATaskOnSubmit()
        {
            using var app = new AppHarness();
            var list = await OpenFormsAsync(app);
            await ListSettledAsync();
            list.IsDisplayAllBU = true;
            var form = await OpenFormAsync(app, list, "Monthly Fire Extinguisher Check");
            Question(form, "Pressure gauge in green zone").AuditQuestionAnswerCommand.Execute(AuditAnswer.Pass);
            Question(form, "Tamper seal intact").AuditQuestionAnswerCommand.Execute(AuditAnswer.Fail);
            var fail = await app.WaitForAsync<FailResultViewModel>();
            fail.Problem = "Seal missing";
            fail.ChooseEmployeeCommand.Execute(null);
            await PickAsync("David Chen - E004");
            CameraHolds(1);
            // The queued answers pick the camera and then give the photo's description, which is
            // stored with the uploaded file.
            app.Answer(LocalizationStrings.TakePhoto, "Seal area");
            fail.AddPhotoCommand.Execute(null);
            // The photo counts as uploaded once its id is above 0.
            Assert.True(await AppHarness.WaitAsync(() => fail.Photos.Count == 1 && fail.Photos[0].ID > 0), app.Output);
            fail.SaveCommand.Execute(null);
            Assert.Same(form, await app.WaitForAsync<AuditViewModel>());
            Assert.True(Question(form, "Tamper seal intact").IsFailAnswer);

            form.SaveAndSubmitCommand.Execute(null);
            await app.WaitForAsync<AuditListPageViewModel>();
            var answer = app.State.Instances.Single().Data["Questions"].AsArray().Single(q => (int)q["QuestionId"] == 22);
            // The stored Fail answer carries the problem, the assignee id 4 and the uploaded
            // photo's id.
            Assert.Equal(("Fail", "Seal missing", 4, (int)fail.Photos[0].ID), ((string)answer["Answer"], (string)answer["Problem"], (int)answer["AssignedToId"], (int)answer["ImageIds"][0]));
            // Submitting turns the Fail into exactly one task for this instance, titled with the
            // question text.
            var task = Assert.Single(app.State.Tasks, t => t.AuditInstanceId == app.State.Instances[0].Id);
            Assert.Equal(("Tamper seal intact", 4, "Seal missing"), (task.Title, task.AssignedTo, task.Description));
            Assert.Equal("Seal area", app.State.Files.Single(f => f.Id == fail.Photos[0].ID).Description);
        }

        [Fact]
        public async Task ScoresAreSetExplainedAndActionedThenSubmittedWithCrewHazardsAndPhotos()
        {
            using var app = new AppHarness();
            var form = await OpenFormAsync(app, await OpenFormsAsync(app), "Site Safety Walk");
            await PickPlaceAsync(form, "Main Plant", "Warehouse");

            var walkways = Question(form, "Walkways clear").OneToFiveScoreItem;
            walkways.ScoreReviewCommand.Execute(null);
            var number = await app.WaitForAsync<ScoreSetNumberPageViewModel>();
            var good = number.ScoreItemsCollection.Single(i => i.ScoreLabel == "Good");
            good.ScoreSelectedCommand.Execute(good);
            // A middle score asks for an explanation but no action: next on the explanation page
            // returns to the form.
            number.GoToNextCommand.Execute(null);
            var explanation = await app.WaitForAsync<ScoreExplanationPageViewModel>();
            explanation.Problem = "Pallets at the aisle end";
            explanation.GoToNextCommand.Execute(null);
            Assert.Same(form, await app.WaitForAsync<AuditViewModel>());
            Assert.Equal(4, walkways.ScoreValue);

            var storage = Question(form, "Materials stored safely").OneToFiveScoreItem;
            storage.ScoreReviewCommand.Execute(null);
            number = await app.WaitForAsync<ScoreSetNumberPageViewModel>();
            var poor = number.ScoreItemsCollection.Single(i => i.ScoreLabel == "Poor");
            poor.ScoreSelectedCommand.Execute(poor);
            number.GoToNextCommand.Execute(null);
            explanation = await app.WaitForAsync<ScoreExplanationPageViewModel>();
            explanation.Problem = "Drums stacked three high";
            CameraHolds(1);
            // The photo is taken offline, so it is kept in local storage, where its record count
            // is checked.
            System.Environment.SetEnvironmentVariable("SAFETYPRODUCT_OFFLINE", "1");
            try
            {
                app.Answer(LocalizationStrings.TakePhoto, "Leaning stack");
                explanation.AddPhotoCommand.Execute(null);
                Assert.True(await AppHarness.WaitAsync(() => Legacy.Data.Audit.DataAccess.Instance.GetItemCount<Legacy.Data.Audit.AuditQuestionFailPhotoData>() == 1));
                // Reloading after the removal shows the deletion reached storage, not only the
                // page's list.
                Assert.True(await explanation.RemoveImage(explanation.Photos.Single().ImageURI));
                await explanation.LoadImages();
                Assert.Empty(explanation.Photos); // the photo taken and deleted offline does not come back from storage
            }
            finally { System.Environment.SetEnvironmentVariable("SAFETYPRODUCT_OFFLINE", null); }
            explanation.GoToNextCommand.Execute(null);
            var action = await app.WaitForAsync<ActionRequiredPageViewModel>();
            action.HowCanBeResolved = "Restack two high";
            // Choosing to assign an employee comes before picking one, and the action then saves
            // with its resolution text.
            action.AssignedToEmployeeCommand.Execute(null);
            action.ChooseEmployeeCommand.Execute(null);
            await PickAsync("Brian Lee - E002");
            action.AssignCommand.Execute(null);
            Assert.Same(form, await app.WaitForAsync<AuditViewModel>());
            Assert.Equal(string.Format(LocalizationStrings.ScoreInfoText, 6, 10, 60), storage.ScoreCountLabel);
            Assert.Equal(Color.Red, storage.ScoreColor);

            // Opening an already scored question shows its review with the assignee and the open
            // status.
            storage.ScoreReviewCommand.Execute(null);
            var review = await app.WaitForAsync<ScoreReviewPageViewModel>();
            Assert.Equal(("Brian Lee", LocalizationStrings.Open, true), (review.AssignedPersonsName, review.CompletitionStatus, review.IsNeedToShowAssignValues));
            review.CloseCommand.Execute(null);
            await app.WaitForAsync<AuditViewModel>();

            var crew = Question(form, "Crew members present").MultyEmployeeListVM;
            crew.AddNewTappedCommand.Execute(null);
            crew.EmployeeCollection[0].SelectEmployeeCommand.Execute(null);
            await PickAsync("David Chen - E004");
            Question(form, "Slip or trip hazards").Question.BoolResponse = true;
            var other = Question(form, "Other hazard").Question;
            other.BoolResponse = true;
            other.StringResponse = "Loose cable";
            CameraHolds(1);
            // The queued camera choice fills the slot's photo, so submit does not stop at the
            // photo question this time.
            app.Answer(LocalizationStrings.TakePhoto);
            Question(form, "Site photos").PhotoCollection[0].TakeOrViewCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => Question(form, "Site photos").PhotoCollection[0].IsPhotoExist), app.Output);

            form.SaveAndSubmitCommand.Execute(null);
            await app.WaitForAsync<AuditListPageViewModel>();
            var instance = Assert.Single(app.State.Instances);
            var answers = instance.Data["Questions"].AsArray().ToDictionary(q => (int)q["QuestionId"], q => q);
            // The middle score keeps its problem text, and the low score stores its assignee and
            // its resolution in StringResponse.
            Assert.Equal((304, "Pallets at the aisle end"), ((int)answers[13]["ScoreId"], (string)answers[13]["Problem"]));
            Assert.Equal((302, 2, "Restack two high"), ((int)answers[14]["ScoreId"], (int)answers[14]["AssignedToId"], (string)answers[14]["StringResponse"]));
            Assert.Equal(4, (int)answers[15]["EmployeeLists"][0]["UserId"]);
            Assert.Equal((true, "Loose cable"), ((bool)answers[18]["BoolResponse"], (string)answers[18]["StringResponse"]));
            Assert.Contains(app.State.Files, f => f.Id == (int)answers[20]["ImageTasks"][0]["ImageId"]);
            var task = Assert.Single(app.State.Tasks, t => t.AuditInstanceId == instance.Id);
            // The low score's action becomes one task with task type 6, titled with the question
            // text.
            Assert.Equal(("Materials stored safely", 2, 6), (task.Title, task.AssignedTo, task.TaskTypeId));
        }

        static async Task<AuditViewModel> OpenSiteVisitAsync(AppHarness app)
        {
            // Only the two categories this test needs are opened by name, and the rest stay
            // collapsed.
            var form = await OpenFormAsync(app, await OpenFormsAsync(app), "Contractor Site Visit", expand: false);
            foreach (var group in form.Categories.Where(g => g.Key.Category.Name is "Crew on site" or "Contractors")) form.HeaderSelectedCommand.Execute(group);
            await PickPlaceAsync(form, "Main Plant", "Loading Dock");
            var crew = Question(form, "Crew assignments").PersonnelAssignmentListVM.Single();
            crew.SelectSuperintendentCommand.Execute(null);
            // The first crew assignment gets its superintendent here, before any signature is
            // taken.
            await PickAsync("Frank Novak - E006");
            return form;
        }

        [Fact]
        public async Task SiteVisitShowsItsProcedureAndRecordsCrewSignaturesAndContractorWork()
        {
            using var app = new AppHarness();
            var form = await OpenSiteVisitAsync(app);
            // This question's text is the HTML procedure itself, and opening it shows the HTML in
            // a web view pop-up.
            Question(form, "<p>Wear a hard hat and sign in at the gate.</p>").OpenWebViewCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is Views.PopupPages.WebViewPopupPage), app.Output);
            var help = PopupNavigation.Instance.PopupStack.Last();
            Assert.Contains("hard hat", ((HtmlWebViewSource)help.FindByName<WebView>("webView").Source).Html);
            ((WebViewPopupPageViewModel)help.BindingContext).CloseCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => !PopupNavigation.Instance.PopupStack.Any()));

            var crew = Question(form, "Crew assignments").PersonnelAssignmentListVM.Single();
            // Tapping the first assignment opens the signature page, and saving there sets
            // IDFirstSignature once uploaded.
            crew.FirtsAssignmentTappedCommand.Execute(null);
            (await app.WaitForAsync<ViewModels.Inspections.SignaturePageViewModel>()).SaveImageCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => crew.IDFirstSignature > 0), app.Output);

            var contractors = Question(form, "Contractor work today").ContractorsViewModel;
            contractors.AddNewTappedCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => PopupNavigation.Instance.PopupStack.LastOrDefault()?.BindingContext is ContractorWorkItemViewModel));
            var workItem = (ContractorWorkItemViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
            // Contractor and work type open nested lists over the work item pop-up. AddNew then
            // shows a name entry filled in place.
            workItem.OnSelectContractor.Execute(null);
            await PickNestedAsync(LocalizationStrings.AddNew);
            Wizard.Fill(PopupNavigation.Instance.PopupStack.Last(), LocalizationStrings.EnterName, "Lift Crew Ltd");
            workItem.OnSelectWorkType.Execute(null);
            await PickNestedAsync("Scaffolding");
            workItem.WorkItemModel.WorkersNumber = 3;
            workItem.SaveCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => contractors.AuditFormContractorWorkItemCollection.Count == 1), app.Output);

            form.SaveAndSubmitCommand.Execute(null);
            await app.WaitForAsync<AuditListPageViewModel>();
            var answers = Assert.Single(app.State.Instances).Data["Questions"].AsArray().ToDictionary(q => (int)q["QuestionId"], q => q);
            var assignment = answers[26]["PersonnelAssignments"][0];
            // The stored assignment keeps its task and the superintendent's user id 6, along with
            // the uploaded signature.
            Assert.Equal(("Rigging", 6), ((string)assignment["AssignedTask"], (int)assignment["UserId"]));
            Assert.Equal(crew.IDFirstSignature, (int)assignment["Signature"]["Id"]);
            Assert.Contains(app.State.Files, f => f.Kind == "signature" && f.Id == crew.IDFirstSignature);
            var work = answers[27]["ContractorCompletionStatus"][0];
            Assert.Equal(("Lift Crew Ltd", 2, 3), ((string)work["ContractorName"], (int)work["WorkTypeId"], (int)work["WorkersNumber"]));
        }

        // The Inbound Delivery form and its pallets page (question 28).
        static async Task<(AuditViewModel, MultiAssetPageViewModel)> OpenPalletsAsync(AppHarness app)
        {
            var form = await OpenFormAsync(app, await OpenFormsAsync(app), "Inbound Delivery", expand: false);
            // The form has one category, and opening it leads straight to the multi-asset page.
            form.HeaderSelectedCommand.Execute(form.Categories.Single());
            return (form, await app.WaitForAsync<MultiAssetPageViewModel>());
        }

        static async Task PickPalletProjectAsync(MultiAssetPageViewModel assets)
        {
            // The project is chosen before the template.
            assets.ProjectsDropdownCommand.Execute(null);
            await PickAsync("Spring inbound shipment");
            assets.DefaultAssetTemplateCommand.Execute(null);
            await PickAsync("Pallet");
        }

        // Saves the form at the loading dock; the pallets question as the backend stored it.
        static async Task<System.Text.Json.Nodes.JsonNode> SavedPalletsAsync(AppHarness app, AuditViewModel form)
        {
            // The place is picked only now, after the pallets page closed, and the one stored
            // instance gives question 28.
            await PickPlaceAsync(form, "Main Plant", "Loading Dock");
            form.SaveCommand.Execute(null);
            await app.WaitForAsync<AuditListPageViewModel>();
            return Assert.Single(app.State.Instances).Data["Questions"].AsArray().Single(q => (int)q["QuestionId"] == 28);
        }

        [Fact]
        public async Task MultiAssetPageRecordsPalletsWithTheirDamageAndNonConformingPhotos()
        {
            using var app = new AppHarness();
            var (form, assets) = await OpenPalletsAsync(app);
            await PickPalletProjectAsync(assets);
            assets.AssetsList[0].TrackingId = "P-001";
            // Unfocusing a row commits its tracking id and leaves a blank row after it, so two
            // entries give three rows.
            assets.UnfocusCommand.Execute(assets.AssetsList[0]);
            assets.AssetsList[1].TrackingId = "P-002";
            assets.UnfocusCommand.Execute(assets.AssetsList[1]);
            Assert.Equal(new[] { "P-001", "P-002", null }, assets.AssetsList.Select(a => a.TrackingId));

            CameraHolds(4);
            // Four queued camera choices cover the three damage photos and the one non-conforming
            // photo.
            app.Answer(LocalizationStrings.TakePhoto, LocalizationStrings.TakePhoto, LocalizationStrings.TakePhoto, LocalizationStrings.TakePhoto);
            assets.DamagedCommand.Execute(assets.AssetsList[0]);
            var damaged = await app.WaitForAsync<MultiAssetDamagedPageViewModel>();
            foreach (var kind in new[] { Enums.ImageDataType.Damaged, Enums.ImageDataType.Bol, Enums.ImageDataType.AssetId })
            {
                // Each photo kind goes to its own list, so the sum of the three lists shows a
                // photo was added whatever its kind.
                var before = damaged.DamageList.Count + damaged.BillOfLandingWithDamageNotedList.Count + damaged.AssetIdList.Count;
                damaged.AddPhotoCommand.Execute(kind);
                Assert.True(await AppHarness.WaitAsync(() => damaged.DamageList.Count + damaged.BillOfLandingWithDamageNotedList.Count + damaged.AssetIdList.Count > before));
            }
            damaged.SaveCommand.Execute(null);
            Assert.Same(assets, await app.WaitForAsync<MultiAssetPageViewModel>());
            assets.NonConfirmCommand.Execute(assets.AssetsList[1]);
            var nonConforming = await app.WaitForAsync<MultiAssetNonConformingPageViewModel>();
            nonConforming.AddPhotoCommand.Execute(Enums.ImageDataType.Damaged);
            Assert.True(await AppHarness.WaitAsync(() => nonConforming.ImageList.Count == 1));
            nonConforming.ImageList[0].Description = "Wrong pallet size";
            nonConforming.SaveCommand.Execute(null);
            Assert.Same(assets, await app.WaitForAsync<MultiAssetPageViewModel>());
            // The trailing blank row is removed before saving.
            assets.RemoveTrackingCommand.Execute(assets.AssetsList[2]);
            assets.SaveCommand.Execute(null);
            Assert.Same(form, await app.WaitForAsync<AuditViewModel>());

            var answer = await SavedPalletsAsync(app, form);
            Assert.Equal((1, 1), ((int)answer["ProjectId"], (int)answer["DefaultAssetTemplateId"]));
            var pallets = answer["AssetModels"].AsArray();
            Assert.Equal(new[] { "P-001", "P-002" }, pallets.Select(p => (string)p["SerialNumber"]));
            Assert.True((bool)pallets[0]["Damaged"] && (bool)pallets[1]["NonConforming"]);
            Assert.Equal("Wrong pallet size", app.State.Files.Single(f => f.Id == (int)pallets[1]["NonConformingPalletId"]).Description);
            // The damage, bill-of-lading and pallet photos must be three distinct files that the
            // server holds.
            Assert.Equal(3, new[] { pallets[0]["DamagedImageIds"][0], pallets[0]["BoLImageId"], pallets[0]["DamagedPalletImageId"] }.Select(id => (int)id).Distinct().Count(id => app.State.Files.Any(f => f.Id == id)));
        }

        [Fact]
        public async Task InboundDeliveryPalletsAreSavedWithTheBlankRowLeftForTheNextPallet()
        {
            using var app = new AppHarness();
            var (form, assets) = await OpenPalletsAsync(app);
            await PickPalletProjectAsync(assets);
            assets.AssetsList[0].TrackingId = "P-001";
            assets.UnfocusCommand.Execute(assets.AssetsList[0]);
            // Here the blank row is left in place, yet the stored answer holds only the tracked
            // pallet.
            assets.SaveCommand.Execute(null);
            Assert.Same(form, await app.WaitForAsync<AuditViewModel>());
            var answer = await SavedPalletsAsync(app, form);
            Assert.Equal("P-001", (string)Assert.Single(answer["AssetModels"].AsArray())["SerialNumber"]);
        }

        [Fact]
        public async Task OfflineThePalletProjectsComeFromStorageEachWithItsOwnAssetTemplates()
        {
            // Project 1 is seeded with one more asset template, so that project's stored templates
            // differ from the other project's.
            using var app = new AppHarness(seed: s => s.Projects[1].AssetTemplates.Add(new System.Text.Json.Nodes.JsonObject { ["value"] = 1, ["label"] = "Tote" }));
            var (form, _) = await OpenPalletsAsync(app);
            // Going back once the page has loaded keeps the fetched projects in local storage.
            await Application.Current.MainPage.Navigation.ModalStack.Last().Navigation.PopAsync(); // back, the projects stored
            Assert.Same(form, await app.WaitForAsync<AuditViewModel>());
            System.Environment.SetEnvironmentVariable("SAFETYPRODUCT_OFFLINE", "1");
            try
            {
                form.HeaderSelectedCommand.Execute(form.Categories.Single());
                var assets = await app.WaitForAsync<MultiAssetPageViewModel>();
                assets.ProjectsDropdownCommand.Execute(null);
                await PickAsync("Spring inbound shipment");
                assets.DefaultAssetTemplateCommand.Execute(null);
                // Offline, the chosen project's templates come from storage, and Crate must be
                // among them to be picked.
                await PickAsync("Crate");
            }
            finally { System.Environment.SetEnvironmentVariable("SAFETYPRODUCT_OFFLINE", null); }
        }

        [Fact]
        public async Task InboundDeliveryIsSavedWhenItsProjectsCannotBeLoaded()
        {
            using var app = new AppHarness(seed: s => s.Projects.Clear());
            var (form, assets) = await OpenPalletsAsync(app);
            // With no projects on the server the page shows its error, yet the typed pallet is
            // still saved with the form.
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains(LocalizationStrings.ErrorGettingProjects)), app.Output);
            assets.AssetsList[0].TrackingId = "P-001";
            await Application.Current.MainPage.Navigation.ModalStack.Last().Navigation.PopAsync(); // back
            Assert.Same(form, await app.WaitForAsync<AuditViewModel>());
            var answer = await SavedPalletsAsync(app, form);
            Assert.Equal("P-001", (string)Assert.Single(answer["AssetModels"].AsArray())["SerialNumber"]);
        }

        [Fact]
        public async Task AssetFormTakesItsAssetWithAttributesAndPhotosFromItsGallery()
        {
            using var app = new AppHarness();
            ReportData.SharedInstance.AssetsList = null; // the first sign-in on a new phone fills the asset picker
            var home = await app.SignInAsync();
            // Signing in refills the asset picker's list.
            Assert.NotEmpty(ReportData.SharedInstance.AssetsList ?? new());
            var form = await OpenFormAsync(app, await OpenFormsAsync(app, home), "Forklift Asset Check");
            Assert.True(form.IsAssetForm);
            form.PickAssetCommand.Execute(null);
            await PickAsync("FL-100 - Toyota");
            // Picking the asset loads its two attributes, and the page shows their labels.
            Assert.True(await AppHarness.WaitAsync(() => form.SelectedAsset?.AssetAttributeDataModels?.Count == 2), app.Output);
            Assert.True(await AppHarness.WaitAsync(() => AndroidHost.Program.Describe(app.Shown).Contains("label: Capacity (lb) : 5000")), AndroidHost.Program.Describe(app.Shown));

            form.PhotosCommand.Execute(null);
            var gallery = await app.WaitForAsync<AuditImageListViewModel>();
            CameraHolds(1);
            app.Answer(LocalizationStrings.TakePhoto, "Data plate");
            gallery.AddPhotoCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => gallery.HasImages), app.Output);
            // Popping the gallery returns to the same form view model.
            await Application.Current.MainPage.Navigation.ModalStack.Last().Navigation.PopAsync();
            Assert.Same(form, await app.WaitForAsync<AuditViewModel>());

            Question(form, "Data plate readable").AuditQuestionAnswerCommand.Execute(AuditAnswer.Pass);
            form.SaveAndSubmitCommand.Execute(null);
            await app.WaitForAsync<AuditListPageViewModel>();
            var stored = Assert.Single(app.State.Instances).Data;
            // The stored instance holds the asset id, the facility id as a string, and location
            // 11.
            Assert.Equal((1, "1", 11), ((int)stored["AssetId"], (string)stored["FacilityID"], (int)stored["FacilityLocationID"]));
            Assert.Equal("Data plate", app.State.Files.Single(f => f.Id == (int)stored["ImageIDs"][0]).Description);
        }
    }
}
