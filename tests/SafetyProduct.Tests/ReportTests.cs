using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SafetyProduct.Data.Repositories;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models.UserSettings;
using SafetyProduct.Pages;
using SafetyProduct.Server;
using SafetyProduct.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace SafetyProduct.Tests
{
    // J3-J7 and the offline queue, driven from the app's start as a user drives them.
    public class ReportTests
    {
        [Fact]
        public async Task HomeShowsTheTilesOfTheUsersModulesAndSyncPullsTheCompanyData()
        {
            using var app = new AppHarness("supervisor@acme.test", s => s.UserByName("supervisor@acme.test").Modules.Remove("Incident"));
            var home = await Wizard.SignInAsync(app);
            Assert.Equal((false, true, true, true, true),
                (home.IsIncidentEnabled, home.IsAuditModuleEnabled, home.IsCertificationManagementEnabled, home.IsSDSEnabled, home.IsDocumentModuleEnabled));

            var s = app.State;
            s.UserByName("supervisor@acme.test").Modules.Add("Incident");
            s.Contractors.Add(new Contractor { Id = 9, Name = "Delta Cranes", WorkTypeId = 2 });
            s.Forms.Add(new Form { FormId = 7, ActiveFormId = 107, Name = "Crane Pre-lift Check", Modified = DateTime.UtcNow });
            s.Instances.Add(new AuditInstance { Id = 77, FormId = 1, UserName = "supervisor@acme.test", Created = DateTime.UtcNow, Modified = DateTime.UtcNow,
                Data = new System.Text.Json.Nodes.JsonObject { ["InstanceID"] = 77, ["ActiveFormId"] = 101 } });
            s.Languages.Add(new Named { Id = 4, Name = "Deutsch" });
            home.OnSyncDataCommand.Execute(null);

            Assert.True(await AppHarness.WaitAsync(() => home.IsIncidentEnabled && app.Output.Contains("loading: Loading data") && app.Output.EndsWith("loading: hide\n")), app.Output);
            Assert.Contains(ReportData.SharedInstance.ContractorList, c => c.Name == "Delta Cranes");
            Assert.Contains(AuditFormRepository.SharedInstance.GetAllForms(), f => f.Name == "Crane Pre-lift Check");
            Assert.Contains(AuditFormRepository.SharedInstance.GetAllSavedForms(), f => f.InstanceID == 77);
            Assert.Contains(DataAccess.Instance.GetItems<NameApiModel>(), l => l.Name == "Deutsch");
        }

        [Fact]
        public async Task HomeOffersToResumeAnUnfinishedReportAfterARestart()
        {
            using var app = new AppHarness();
            try
            {
                var wizard = await Wizard.OpenAsync(app, h => h.OpenIncidentReportCommand);
                var answered = wizard.Answers.Count;
                await wizard.NextAsync();
                Assert.Equal(QuestionID.IncidentLocation, wizard.Page.shownQuestion.QId);
                var date = wizard.Answers[StatementProperties.IncidentDate];

                AndroidHost.Program.Launch();
                Assert.True(await AppHarness.WaitAsync(() => app.Shown is QuestionNavigationPage), app.Output);
                Assert.Contains("[dialog] confirm: Info | You have an incomplete Incident report.", app.Output);
                Assert.Equal(date, ReportData.SharedInstance.CurrentStatementData.Answers[StatementProperties.IncidentDate]);
            }
            finally { Wizard.Forget(); }
        }
    }

    // Drives QuestionNavigationPage, the code-built report wizard, through the controls it shows.
    public sealed class Wizard
    {
        readonly AppHarness _app;
        Wizard(AppHarness app) { _app = app; }

        public QuestionNavigationPage Page => (QuestionNavigationPage)_app.Shown;
        public View Question => Page.ShownQuestionView;
        public Dictionary<string, string> Answers => ReportData.SharedInstance.CurrentStatementData.Answers;

        public static async Task<SelectReportPageViewModel> SignInAsync(AppHarness app)
        {
            app.ViewModel<ViewModels.LogInPageViewModel>().LogInCommand.Execute(null);
            return await app.WaitForAsync<SelectReportPageViewModel>();
        }

        public static async Task<Wizard> OpenAsync(AppHarness app, Func<SelectReportPageViewModel, System.Windows.Input.ICommand> tile)
        {
            var home = await SignInAsync(app);
            tile(home).Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => app.Shown is QuestionNavigationPage), app.Output);
            return new Wizard(app);
        }

        // Leaves no report behind for the next app started in this process (the app's storage is one file a process).
        public static void Forget()
        {
            ((App)Application.Current).ClearAllSavedStates();
            ReportData.SharedInstance.ClearAllStates();
        }

        public static IEnumerable<T> All<T>(Element root) where T : Element
        {
            foreach (var child in root.LogicalChildren)
            {
                if (child is VisualElement { IsVisible: false }) continue;
                if (child is T t) yield return t;
                foreach (var d in All<T>(child)) yield return d;
            }
        }

        public Button Button(string text) => All<Button>(Page).First(b => b.Text?.Trim() == text);

        public static void Tap(Element e)
        {
            if (e is Button b) { b.SendClicked(); return; }
            foreach (var g in ((View)e).GestureRecognizers.OfType<TapGestureRecognizer>()) g.SendTapped((View)e);
        }

        public async Task NextAsync(bool moves = true)
        {
            var before = Question;
            Tap(Button(LocalizationStringsNext));
            if (moves) Assert.True(await AppHarness.WaitAsync(() => Question != before), $"still on {Page.shownQuestion.QId}\n{_app.Output}");
            else await Task.Delay(300);
        }

        static string LocalizationStringsNext => Resources.LocalizationStrings.Next;
    }
}
