using System.Threading.Tasks;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;
using SafetyProduct.Views;
using Xunit;

namespace SafetyProduct.Tests
{
    public class SignInTests
    {
        [Fact]
        public async Task SignInLoadsTheCompanyAndShowsHome()
        {
            using var app = new AppHarness();
            // The harness opens on the login page, and the login command signs in as the user
            // passed to the harness.
            Assert.IsType<LogInPage>(app.Shown);
            app.ViewModel<LogInPageViewModel>().LogInCommand.Execute(null);

            var home = await app.WaitForAsync<SelectReportPageViewModel>();
            Assert.True(home.IsIncidentEnabled);
            Assert.Equal("admin@acme.test", App.SettingsManagerInstance.UsersEmail);
            Assert.NotNull(app.State.Users.Find(u => u.UserName == "admin@acme.test").LastLogin);
        }

        [Theory]
        [InlineData("employee@acme.test", false, false, nameof(LocalizationStrings.DeactivatedAccountErrorText))]
        [InlineData("employee@acme.test", true, true, nameof(LocalizationStrings.RestrictedUserError))]
        [InlineData("nobody@acme.test", true, false, nameof(LocalizationStrings.CreateAccountAlert))]
        public async Task BlockedAccountsSeeWhyAndStayOnTheLoginPage(string user, bool active, bool restricted, string message)
        {
            // The seed is only edited when the user exists. In the third case no such user is
            // seeded, so that case covers an unknown account.
            using var app = new AppHarness(user, s => { if (s.Users.Find(u => u.UserName == user) is { } u) (u.IsActive, u.IsRestricted) = (active, restricted); });
            app.ViewModel<LogInPageViewModel>().LogInCommand.Execute(null);

            // The expected text is built from the same resources the app uses, so it follows
            // whatever culture is current.
            var text = $"[dialog] alert: {LocalizationStrings.Warning} | {LocalizationStrings.ResourceManager.GetString(message)}";
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains(text)), app.Output);
            // Gives any late navigation time to happen before asserting that the login page is
            // still shown.
            await Task.Delay(200);
            Assert.IsType<LogInPage>(app.Shown);
            // No user gets a LastLogin, so a blocked sign-in records nothing.
            Assert.All(app.State.Users, u => Assert.Null(u.LastLogin));
        }

        [Fact]
        public async Task ForgotPasswordTermsAndPrivacyOpenTheirAddresses()
        {
            using var app = new AppHarness();
            var login = app.ViewModel<LogInPageViewModel>();
            login.ForgotPasswordCommand.Execute(null);
            login.TermsAndConditionsCommand.Execute(null);
            login.PrivacyPolicyCommand.Execute(null);

            // The base URL carries a "{0}" placeholder. Removing it leaves the root that the reset
            // address is appended to.
            var server = App.AppConfig.WebServiceBaseUrl.Replace("{0}", "");
            // The trailing "\n" in the check makes the whole address match, not just a prefix of
            // it.
            foreach (var uri in new[] { server + "FendenexLogin/RequestPasswordReset", Resources.Constants.TermsAndConditions, Resources.Constants.PrivacyPolicy })
                Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains("[launcher] open " + uri + "\n")), app.Output);
        }
    }
}
