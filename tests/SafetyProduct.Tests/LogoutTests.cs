/*
 * Signs in, cancels one logout prompt and then accepts the next, checking that cancelling leaves
 * the user on the home page with no logout time recorded, while accepting returns to sign-in and
 * clears both the stored id token and the web token.
 */
using System.Threading.Tasks;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;
using SafetyProduct.Views;
using Xunit;

namespace SafetyProduct.Tests
{
    public class LogoutTests
    {
        [Fact]
        public async Task LogoutFromHomeAsksThenSignsOutAndErasesTheUser()
        {
            using var app = new AppHarness();
            var home = await app.SignInAsync();
            var admin = app.State.Users.Find(u => u.UserName == "admin@acme.test");

            // The queued "false" is what makes this first logout a cancel.
            app.Answer("false");
            home.LogoutCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains(LocalizationStrings.LogoutQuestion + " | " + LocalizationStrings.Cancel)), app.Output);
            // The pause lets any navigation that the cancel might start finish before the shown
            // page is checked.
            await Task.Delay(200);
            Assert.IsType<SelectReportPage>(app.Shown);
            Assert.Null(admin.LastLogout);

            home.LogoutCommand.Execute(null);
            await app.WaitForAsync<LogInPageViewModel>();
            Assert.True(await AppHarness.WaitAsync(() => admin.LastLogout != null), app.Output);
            Assert.Null(App.SettingsManagerInstance.IdToken);
            Assert.Null(WebServices.TokenString);
        }
    }
}
