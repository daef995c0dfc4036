/*
 * Signs in as an employee whose backend record requires a password change and works through the
 * forced-change page. A wrong current password leaves the page shown with the current-password
 * field emptied. The right one saves the new password, clears the flag, drops the ID token and
 * returns to the login page.
 */
using System.Threading.Tasks;
using SafetyProduct.Resources;
using SafetyProduct.ViewModels;
using SafetyProduct.ViewModels.LogIn;
using SafetyProduct.Views;
using SafetyProduct.Views.LogIn;
using Xunit;

namespace SafetyProduct.Tests
{
    public class ChangePasswordTests
    {
        [Fact]
        public async Task ForcedChangeRejectsAWrongPasswordThenSignsOutWithTheNewOne()
        {
            // The seed callback marks the employee before the login command runs, so the first
            // login leads straight to the change page.
            using var app = new AppHarness("employee@acme.test", s => s.Users.Find(u => u.UserName == "employee@acme.test").IsRequirePasswordChange = true);
            app.ViewModel<LogInPageViewModel>().LogInCommand.Execute(null);
            var change = await app.WaitForAsync<ChangePasswordPageViewModel>();
            Assert.True(change.IsRequirechangePassword);
            Assert.Equal("Emma Wilson " + LocalizationStrings.ChangePasswordAlertTitle, change.UserAlertText);

            change.CurrentPassword = "Wrong#2024";
            change.NewPassword = change.VerifyNewPassword = "Safer#Work25";
            change.ResetPasswordCommand.Execute(null);
            // The backend's message shows up in the harness output. Both checks poll because the
            // command completes asynchronously.
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains("The current password is not correct.")), app.Output);
            Assert.True(await AppHarness.WaitAsync(() => change.CurrentPassword == ""));
            Assert.IsType<ChangePasswordPage>(app.Shown);

            change.CurrentPassword = "Employee#2024";
            change.NewPassword = change.VerifyNewPassword = "Safer#Work25";
            change.ResetPasswordCommand.Execute(null);
            await app.WaitForAsync<LogInPageViewModel>();
            Assert.IsType<LogInPage>(app.Shown);
            var user = app.State.Users.Find(u => u.UserName == "employee@acme.test");
            Assert.Equal(("Safer#Work25", false), (user.Password, user.IsRequirePasswordChange));
            // A null ID token after the successful change means the user was signed out.
            Assert.Null(App.SettingsManagerInstance.IdToken);
        }
    }
}
