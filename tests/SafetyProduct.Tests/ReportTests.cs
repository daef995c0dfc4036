/*
 * Drives the app as a user would, through AppHarness: sign in to home, open each report kind from
 * its home command, answer through Wizard, and submit. Each test then reads what the server state
 * in app.State holds to check the uploaded fields, files and user. Seeds change the server data
 * before start. RelaunchAsync starts the app again to check what lasts across a restart, such as a
 * resumable report or the offline queue. Every test ends with Wizard.Forget, and the sync test
 * also flushes the form repository, because ReportData, the offline queue and the repositories are
 * shared instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SafetyProduct.Data.Offline_Queue;
using SafetyProduct.Data.Repositories;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models.UserSettings;
using SafetyProduct.Pages;
using SafetyProduct.Server;
using Prism.Ioc;
using SafetyProduct.ViewModels;
using Xamarin.Forms;
using Xunit;
using L = SafetyProduct.Resources.LocalizationStrings;

namespace SafetyProduct.Tests
{
    // Home, the incident, emergency, close-call and make-us-better reports, and the offline queue, driven from the app's start as a user drives them.
    public class ReportTests
    {
        /// <summary>
        /// Returns the text of a JSON node, or null for a missing node. A missing field then
        /// compares as null instead of throwing.
        /// </summary>
        static string S(System.Text.Json.Nodes.JsonNode node) => node?.ToString();

        [Fact]
        public async Task HomeShowsTheTilesOfTheUsersModulesAndSyncPullsTheCompanyData()
        {
            // The seed removes the Incident module from this user, so home starts with the
            // incident tile off and the other four on.
            using var app = new AppHarness("supervisor@acme.test", s => s.UserByName("supervisor@acme.test").Modules.Remove("Incident"));
            try
            {
                var home = await app.SignInAsync();
                Assert.Equal((false, true, true, true, true),
                    (home.IsIncidentEnabled, home.IsAuditModuleEnabled, home.IsCertificationManagementEnabled, home.IsSDSEnabled, home.IsDocumentModuleEnabled));

                // These server changes come after sign-in, so only the sync below can bring them
                // into the app.
                var s = app.State;
                s.UserByName("supervisor@acme.test").Modules.Add("Incident");
                s.Contractors.Add(new Contractor { Id = 9, Name = "Delta Cranes", WorkTypeId = 2 });
                s.Forms.Add(new Form { FormId = 7, ActiveFormId = 107, Name = "Crane Pre-lift Check", Modified = DateTime.UtcNow });
                s.Instances.Add(new AuditInstance { Id = 77, FormId = 1, UserName = "supervisor@acme.test", Created = DateTime.UtcNow, Modified = DateTime.UtcNow,
                    Data = new System.Text.Json.Nodes.JsonObject { ["InstanceID"] = 77, ["ActiveFormId"] = 101 } });
                s.Languages.Add(new Named { Id = 4, Name = "Deutsch" });
                home.OnSyncDataCommand.Execute(null);

                // The sync counts as done once the loading-data indicator has been shown and then
                // hidden. The search for "hide" starts at the show, so an earlier hide does not
                // count.
                bool Synced() { var start = app.Output.IndexOf("loading: " + L.LoadingData); return start >= 0 && app.Output.IndexOf("loading: hide", start) > start; }
                Assert.True(await AppHarness.WaitAsync(Synced), app.Output);
                // After the sync, the incident module is back, and the new contractor, form, saved
                // instance and language are all in their local stores.
                Assert.True(home.IsIncidentEnabled);
                Assert.Contains(ReportData.SharedInstance.ContractorList, c => c.Name == "Delta Cranes");
                Assert.Contains(AuditFormRepository.SharedInstance.GetAllForms(), f => f.Name == "Crane Pre-lift Check");
                Assert.Contains(AuditFormRepository.SharedInstance.GetAllSavedForms(), f => f.InstanceID == 77);
                Assert.Contains(DataAccess.Instance.GetItems<NameApiModel>(), l => l.Name == "Deutsch");
            }
            finally
            {
                // the forms stored here stay out of the next app's storage (one file a process)
                AuditFormRepository.SharedInstance.FlushNewForms();
                AuditFormRepository.SharedInstance.FlushSavedForms();
            }
        }

        [Fact]
        public async Task HomeOffersToResumeAnUnfinishedReportAfterARestart()
        {
            using var app = new AppHarness();
            try
            {
                var wizard = await Wizard.OpenAsync(app, h => h.OpenIncidentReportCommand);
                var answered = wizard.Answers.Count;
                // One Next moves on to location, leaving an unfinished report behind.
                await wizard.NextAsync();
                Assert.Equal(QuestionID.IncidentLocation, wizard.Page.shownQuestion.QId);
                var date = wizard.Answers[StatementProperties.IncidentDate];

                // After the restart, home asks to resume and reopens the wizard with the same
                // incident date, so the report was kept across the restart.
                await app.RelaunchAsync();
                Assert.True(await AppHarness.WaitAsync(() => app.Shown is QuestionNavigationPage), app.Output);
                Assert.Contains("[dialog] confirm: Info | You have an incomplete Incident report.", app.Output);
                Assert.Equal(date, ReportData.SharedInstance.CurrentStatementData.Answers[StatementProperties.IncidentDate]);
            }
            finally { Wizard.Forget(); }
        }

        [Fact]
        public async Task IncidentWithInjurySpillTwoVehiclesAudioAndPhotosIsSent()
        {
            using var app = new AppHarness(seed: Wizard.SeedStructure);
            try
            {
                // Four device photos are available. The checks below expect two of them among
                // ImageIds and none described "Blurry".
                Wizard.Devices(photos: 4);
                var wizard = await Wizard.OpenAsync(app, h => h.OpenIncidentReportCommand);
                // Only the first vehicle gets a trailer photo, so the second vehicle's trailer
                // images stay empty.
                wizard.TrailerPhoto = true;
                await wizard.AnswerAllAsync();
                await wizard.SubmitAsync();

                var report = app.State.Reports.Single();
                var data = report.Data;
                // Type 2 is the incident kind, and the four harm flags are sent as they were
                // answered.
                Assert.Equal((2, "admin@acme.test", "Yes", "Yes", "Yes", "No"), (report.Type, report.UserName, S(data["IsInjury"]), S(data["IsEnvironmentalDamage"]),
                    S(data["IsMotorVehicleAccident"]), S(data["IsPropertyDamage"])));
                // FacilitiesLocationId travels as text and is parsed before it is compared with
                // 12.
                Assert.Equal(("1", 12, "Loading Dock", "39.7817, -89.6501"), (S(data["FacilityId"]), int.Parse(S(data["FacilitiesLocationId"])), S(data["IncidentLocationDetail"]), S(data["IncidentUserLocation"])));
                Assert.Equal(("4", "True", "True"), (S(data["InjuryHappenedToEmployeeId"]), S(data["InjuryIsBurn"]), S(data["TreatedByFirstAidOnSite"])));
                Assert.True(data["BodyParts"]["Forehead"].GetValue<bool>() && data["BodyParts"]["Chest"].GetValue<bool>());
                Assert.Equal("Diesel fuel", Assert.Single(data["StatementMaterials"].AsArray())["HazMatText"].GetValue<string>());
                var vehicles = data["StatementMotorVehicles"].AsArray();
                // Vehicles keep the answered order: asset, other-employee and trailer ids on the
                // first, make and driver name on the second.
                Assert.Equal(("3", "10", "4", "Honda", "Pat Doe"), (vehicles[0]["AssetId"].GetValue<string>(), vehicles[0]["AnotherEmployeeId"].GetValue<string>(),
                    vehicles[0]["TrailerId"].GetValue<string>(), vehicles[1]["Make"].GetValue<string>(), vehicles[1]["DriversName"].GetValue<string>()));
                // Trailer images hold file ids, which are looked up in the stored files to compare
                // their descriptions.
                Assert.Equal("Scraped trailer side", app.State.Files.Single(f => f.Id == (int)Assert.Single(vehicles[0]["TrailerImages"].AsArray())).Description);
                Assert.Empty(vehicles[1]["TrailerImages"].AsArray());
                Assert.Equal(new[] { "Sam Green", "Brian Lee" }, data["StatementWitnesses"].AsArray().Select(w => w["PersonName"].GetValue<string>()));
                Assert.Equal(("7", "PotentialSIF", "CA"), (S(data["StructuralAssetId"]), S(data["SIFTypeValue"]), S(data["PoliceOfficersContactInfoISOCode"])));
                // Image ids are turned into file descriptions, so the order of what was
                // photographed is compared.
                var photos = data["ImageIds"].AsArray().Select(i => (int)i).Select(id => app.State.Files.Single(f => f.Id == id).Description);
                Assert.Equal(new[] { "Pallet on the floor", "Diesel on the gravel" }, photos);
                Assert.DoesNotContain(app.State.Files, f => f.Description == "Blurry");
                Assert.Equal("audio", app.State.Files.Single(f => f.Id == int.Parse(S(data["AudioId"]))).Kind);
            }
            finally { Wizard.Forget(); }
        }

        [Fact]
        public async Task EmergencyFromTheHomeTileRefusesIncognitoAndIsSentAsEmergency()
        {
            using var app = new AppHarness("supervisor@acme.test");
            try
            {
                var home = await app.SignInAsync();
                // Incognito is turned on first, so opening an emergency has to refuse it.
                home.IncognitoTap.Execute(null);
                Assert.True(ReportData.SharedInstance.IncognitoMode);
                home.OpenEmergencyCommand.Execute(null);
                Assert.True(await AppHarness.WaitAsync(() => app.Shown is QuestionNavigationPage), app.Output);
                Assert.Contains($"confirm: {L.EmergencyHeader} | {L.CannotEmergencyAlertIfIncognito}", app.Output);
                // The refusal prompt leaves emergency on and incognito off.
                Assert.True(ReportData.SharedInstance.EmergencyMode && !ReportData.SharedInstance.IncognitoMode);

                var wizard = Wizard.Of(app);
                // The one Yes among the five kinds is expected to show as IsSecurityThreat "Yes"
                // in the stored report.
                wizard.Types = new[] { "No", "No", "No", "No", "Yes" };
                (wizard.Corrective, wizard.Photos, wizard.Place) = ("No", 0, "Tank Farm");
                // Switching incognito on during an emergency shows the refusal and leaves it off.
                await wizard.SwitchAsync(L.Incognito, true);
                Assert.Contains(L.CannotIncognitoIfEmergencyAlert, app.Output);
                Assert.False(ReportData.SharedInstance.IncognitoMode);
                await wizard.AnswerAllAsync();
                await wizard.SubmitAsync();

                var report = app.State.Reports.Single();
                // The flags travel as text, "True" and "false", and the reporter's name is kept.
                Assert.Equal(("True", "false", "supervisor@acme.test", "Yes", "True"), (S(report.Data["IsEmergency"]), S(report.Data["IsIncognito"]), report.UserName,
                    S(report.Data["IsSecurityThreat"]), S(report.Data["ThreatIsVandalism"])));
            }
            finally { Wizard.Forget(); }
        }

        [Fact]
        public async Task IncidentSwitchedToEmergencyInTheMenuIsSentAsEmergency()
        {
            using var app = new AppHarness("supervisor@acme.test");
            try
            {
                var wizard = await Wizard.OpenAsync(app, h => h.OpenIncidentReportCommand);
                wizard.Types = new[] { "No", "No", "No", "No", "Yes" };
                (wizard.Corrective, wizard.Photos, wizard.Place) = ("No", 0, "Tank Farm");
                // Switching emergency on from the report menu raises the emergency alert and sets
                // the flag before anything is answered.
                await wizard.SwitchAsync(L.Emergency_Cell, true);
                Assert.Contains($"[Alert] {L.EmergencyHeader}: {L.EmergencyAlertBody}", app.Output);
                Assert.True(ReportData.SharedInstance.EmergencyMode);
                await wizard.AnswerAllAsync();
                await wizard.SubmitAsync();
                Assert.Equal("True", S(app.State.Reports.Single().Data["IsEmergency"]));
            }
            finally { Wizard.Forget(); }
        }

        [Fact]
        public async Task IncognitoReportIsStoredWithoutTheReporter()
        {
            using var app = new AppHarness("supervisor@acme.test");
            try
            {
                var home = await app.SignInAsync();
                home.IncognitoTap.Execute(null);
                home.OpenIncidentReportCommand.Execute(null);
                Assert.True(await AppHarness.WaitAsync(() => app.Shown is QuestionNavigationPage), app.Output);
                var wizard = Wizard.Of(app);
                wizard.Types = new[] { "No", "No", "No", "No", "Yes" };
                (wizard.Corrective, wizard.Photos, wizard.Place) = ("No", 0, "Tank Farm");
                await wizard.AnswerAllAsync();
                await wizard.SubmitAsync();

                var report = app.State.Reports.Single();
                // The report stores IsIncognito "true" and no user name. After the submit, home
                // shows incognito off again.
                Assert.Equal(("true", null), (S(report.Data["IsIncognito"]), report.UserName));
                Assert.False(home.IsIncognitoOn);
            }
            finally { Wizard.Forget(); }
        }

        [Fact]
        public async Task CloseCallLoadsTheCompanySettingsFirstAndIsSentWithAContractor()
        {
            // Adds a unit to the seeded structure. The close-call wizard has loaded the units and
            // answer types by the time it opens.
            using var app = new AppHarness(seed: s => { Wizard.SeedStructure(s); s.Units.Add(new Named { Id = 9, Name = "Barrels" }); });
            try
            {
                Wizard.Devices(photos: 1);
                var wizard = await Wizard.OpenAsync(app, h => h.OpenCloseCallCommand);
                Assert.Contains(ReportData.SharedInstance.UnitsList, u => u.Name == "Barrels");
                Assert.Contains(ReportData.SharedInstance.AnswerTypesList, a => a.Name == "Whole number");
                (wizard.Photos, wizard.CorrectivePhotos) = (0, 1);
                await wizard.AnswerAllAsync();
                await wizard.SubmitAsync();

                var report = app.State.Reports.Single();
                // Type 1 is the close-call kind. The contractor answers travel as text, and no
                // injury field is sent.
                Assert.Equal((1, "True", "1", "Ray Volt", null), (report.Type, S(report.Data["SpecificContractorInvolved"]), S(report.Data["SpecificContractorId"]),
                    S(report.Data["SpecificPersonInvolved"]), S(report.Data["IsInjury"])));
                var capa = report.Data["PreventativeActionImagesIds"].AsArray().Single();
                Assert.Equal("Spill pallet in place", app.State.Files.Single(f => f.Id == (int)capa).Description);
            }
            finally { Wizard.Forget(); }
        }

        [Fact]
        public async Task MakeUsBetterLoadsTheTagsAndIsSentAsAnObservation()
        {
            using var app = new AppHarness(seed: Wizard.SeedStructure);
            try
            {
                var home = await app.SignInAsync();
                // This tag is added after sign-in, yet the report carries it next to tag 1, so
                // opening make-us-better loads the tags fresh.
                app.State.ObservationTags.Add(new Tag { Id = 8, Name = "Forklift traffic", BusinessUnits = { 1 } });
                home.OpenMakeUsBetterCommand.Execute(null);
                Assert.True(await AppHarness.WaitAsync(() => app.Shown is QuestionNavigationPage), app.Output);
                var wizard = Wizard.Of(app);
                // The wizard opens at suggestion location instead of the date question.
                Assert.Equal(QuestionID.SuggestionLocation, wizard.Shown);
                (wizard.Photos, wizard.Corrective) = (0, "No");
                await wizard.AnswerAllAsync();
                await wizard.SubmitAsync();

                var report = app.State.Reports.Single();
                Assert.Equal((3, "ObservationTypeAtRiskBehavior", "Add a mirror at the blind corner"), (report.Type, S(report.Data["ObservationType"]), S(report.Data["SuggestionIdea"])));
                // Tag order is not fixed, so the ids are sorted before they are compared.
                Assert.Equal(new[] { 1, 8 }, report.Data["ObservationTags"].AsArray().Select(t => (int)t).OrderBy(t => t));
                // The incident date is sent even though its question never showed.
                Assert.NotNull(report.Data["IncidentDate"]);
            }
            finally { Wizard.Forget(); }
        }

        [Fact]
        public async Task ReportSubmittedOfflineIsQueuedAndSentWithItsPhotosOnceTheNetworkIsBack()
        {
            using var app = new AppHarness("supervisor@acme.test");
            try
            {
                // Empties the shared queue so the count below is this report's alone.
                OfflineQueue.SharedInstance.FlushQueue();
                Wizard.Devices(photos: 4);
                var wizard = await Wizard.OpenAsync(app, h => h.OpenCloseCallCommand);
                (wizard.Photos, wizard.CorrectivePhotos, wizard.Place, wizard.OfflineFrom) = (3, 1, "Tank Farm", QuestionID.Photos);
                await wizard.AnswerAllAsync();
                await wizard.SubmitAsync();
                // Submitting offline shows a warning, stores nothing on the server and leaves one
                // queued report.
                Assert.Contains(L.ReportOfflineUploadWarning, app.Output);
                Assert.Empty(app.State.Reports);
                Assert.Equal(1, OfflineQueue.SharedInstance.ReportsCount);

                await app.RelaunchAsync(); // started again, still offline: the report waits
                // The wait gives the app time to try the queue after starting, so the unchanged
                // count shows the report really waits.
                await Task.Delay(1000);
                Assert.Equal(1, OfflineQueue.SharedInstance.ReportsCount);

                // Removing this variable brings the network back for the next relaunch, and the
                // queued report is then sent.
                Environment.SetEnvironmentVariable("SAFETYPRODUCT_OFFLINE", null);
                await app.RelaunchAsync();
                Assert.True(await AppHarness.WaitAsync(() => app.State.Reports.Count == 1 && OfflineQueue.SharedInstance.ReportsCount == 0), app.Output);
                var report = app.State.Reports.Single();
                Assert.Equal((1, "supervisor@acme.test", "Yes"), (report.Type, report.UserName, S(report.Data["WerePreventativeActionsTaken"])));
                string Description(System.Text.Json.Nodes.JsonNode id) => app.State.Files.Single(f => f.Id == (int)id).Description;
                // The photos taken while offline still go with the report once it leaves the
                // queue.
                Assert.Equal(new[] { "Pallet on the floor", "Diesel on the gravel" }, report.Data["ImageIds"].AsArray().Select(Description));
                Assert.Equal("Spill pallet in place", Description(report.Data["PreventativeActionImagesIds"].AsArray().Single()));
            }
            finally { Wizard.Forget(); }
        }

        [Fact]
        public async Task ReportMenuHomeLeavesTheReportUnsaved()
        {
            using var app = new AppHarness();
            try
            {
                var wizard = await Wizard.OpenAsync(app, h => h.OpenIncidentReportCommand);
                await wizard.NextAsync();
                // Resolves the current user state from the app's container to read the saved
                // report state directly.
                var state = ((App)Application.Current).Container.Resolve<Views.UserSettings.ICurrentUserState>();
                Assert.NotNull(state.CurrentReportState);
                var menu = wizard.Menu();
                // Taps the first layout in the report menu that has a gesture recognizer, which
                // this test uses as the Home entry.
                Wizard.Tap(Wizard.All<StackLayout>(menu).First(s => s.GestureRecognizers.Count > 0));
                Assert.True(await AppHarness.WaitAsync(() => app.Shown is Views.SelectReportPage), app.Output);
                // Going home warns that changes are not saved and clears the report state, so
                // nothing is left to resume.
                Assert.Contains($"confirm: {L.Warning} | {L.NotSavedChangesReportDialog}", app.Output);
                Assert.Null(state.CurrentReportState);
            }
            finally { Wizard.Forget(); }
        }
    }
}
