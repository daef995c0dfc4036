using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Pages;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;
using SafetyProduct.Views;
using Xamarin.Forms;
using Xunit;

namespace SafetyProduct.Tests
{
    // J10 and J11: inspection forms from home's Forms tile, their sub-flows and saved inspections.
    public class InspectionTests
    {
        internal static async Task<AuditListPageViewModel> OpenFormsAsync(AppHarness app)
        {
            app.ViewModel<LogInPageViewModel>().LogInCommand.Execute(null);
            (await app.WaitForAsync<SelectReportPageViewModel>()).OpenInspectionsCommand.Execute(null);
            var list = await app.WaitForAsync<AuditListPageViewModel>();
            list.RefreshAuditsCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => !list.IsRefreshing && list.AuditForms?.Count > 0), app.Output);
            return list;
        }

        internal static async Task<AuditViewModel> OpenFormAsync(AppHarness app, AuditListPageViewModel list, string name)
        {
            list.AuditSelectedCommand.Execute(list.AuditForms.Single(f => f.Name == name));
            var form = await app.WaitForAsync<AuditViewModel>();
            foreach (var group in form.Categories.Where(g => !g.Key.IsSelected).ToList()) form.HeaderSelectedCommand.Execute(group);
            return form;
        }

        internal static AuditQuestionViewModel Question(AuditViewModel form, string text) =>
            form.Categories.SelectMany(g => g).Single(q => q.UtilityType == null && q.Question?.Text == text);

        // Chooses an item of the pop-up on top (a picker or a data list) by its shown name.
        internal static async Task PickAsync(string name)
        {
            Assert.True(await AppHarness.WaitAsync(() => PopupNavigation.Instance.PopupStack.Any()));
            dynamic popup = PopupNavigation.Instance.PopupStack.Last().BindingContext;
            object chosen = null;
            foreach (dynamic item in popup.Items) if ((item is ViewModels.PopupViewModels.PickerPopupPageViewModel<object>.PickerItem ? item.Name : item.ToString()) == name) chosen = item;
            Assert.NotNull(chosen);
            popup.ItemSelectedCommand.Execute(chosen);
            Assert.True(await AppHarness.WaitAsync(() => !PopupNavigation.Instance.PopupStack.Any()));
        }

        [Fact]
        public async Task FormsListSyncsFiltersFavouritesAndKeepsTheOpenFormsLimit()
        {
            using var app = new AppHarness(seed: s => s.Company.MaxOpenedForms = 0);
            var list = await OpenFormsAsync(app);
            Assert.IsType<AuditMasterDetailPage>(Application.Current.MainPage.Navigation.ModalStack.Last());
            Assert.Equal(new[] { "Daily Forklift Inspection", "Site Safety Walk" }, list.AuditForms.Select(f => f.Name));
            list.IsDisplayAllBU = true;
            Assert.Contains(list.AuditForms, f => f.Name == "Monthly Fire Extinguisher Check");
            list.IsDisplayAllBU = false;

            list.TapOnFavoriteAuditCommand.Execute(list.AuditForms.Single(f => f.Name == "Site Safety Walk"));
            var admin = app.State.Users.Find(u => u.UserName == "admin@acme.test");
            Assert.True(await AppHarness.WaitAsync(() => admin.Favorites.Contains(2)), app.Output);
            list.IsDisplayAll = false;
            Assert.Equal(new[] { "Site Safety Walk" }, list.AuditForms.Select(f => f.Name));

            list.AuditSelectedCommand.Execute(list.AuditForms[0]);
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains(LocalizationStrings.LimitNewForms)), app.Output);
            Assert.IsType<AuditListPage>(app.Shown);

            var menu = (AuditMasterDetailPage)Application.Current.MainPage.Navigation.ModalStack.Last();
            app.Answer("false");
            ((AuditSlideOutMenuPage)menu.Flyout).ListView.SelectedItem = new MasterPageItem { Title = LocalizationStrings.Home };
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains(LocalizationStrings.NotSavedChangedFormDialog)), app.Output);
            Assert.IsType<AuditListPage>(app.Shown);
            ((AuditSlideOutMenuPage)menu.Flyout).ListView.SelectedItem = new MasterPageItem { Title = LocalizationStrings.Home };
            await app.WaitForAsync<SelectReportPageViewModel>();
        }
    }
}
