/*
 * Exercises the user settings area: the menu's profile fields and password change, notification
 * alerts with phone verification, and the language choice. Each test signs in through AppHarness
 * and opens the menu with OpenMenuAsync. It then follows one sub-page and checks the result
 * against the harness's in-memory server users. The language test changes a process-wide culture
 * and restores it in a finally block, so later tests keep the default culture.
 */
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Localization;
using SafetyProduct.ViewModels;
using SafetyProduct.ViewModels.LogIn;
using SafetyProduct.ViewModels.PopupViewModels;
using SafetyProduct.ViewModels.UserSettings;
using Xamarin.Essentials;
using Xunit;

namespace SafetyProduct.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Signs in, runs the home page's settings command and returns once the menu view model is
        /// shown.
        /// </summary>
        static async Task<UserSettingsMenuPageViewModel> OpenMenuAsync(AppHarness app)
        {
            (await app.SignInAsync()).GoToSettingsCommand.Execute(null);
            return await app.WaitForAsync<UserSettingsMenuPageViewModel>();
        }

        [Fact]
        public async Task SettingsMenuShowsTheUserAndChangesThePassword()
        {
            using var app = new AppHarness();
            var menu = await OpenMenuAsync(app);
            // The version shown in the menu is expected to equal the Xamarin.Essentials AppInfo
            // version string.
            Assert.Equal(("Alice Morgan", "admin@acme.test", "Acme Safety Co", "North Division", AppInfo.VersionString),
                (menu.UserName, menu.UsersEmail, menu.CompanyName, menu.BussinesUnitName, menu.AppVersion));
            Assert.True(menu.IsUserCanChangePassword);
            menu.GoToApplicationSettingsCommand.Execute(null);
            // Opening the system app settings writes a settings line to the harness output, which
            // is checked at once without waiting.
            Assert.Contains("[settings] open app settings", app.Output);

            menu.GoToChangePasswordCommand.Execute(null);
            var change = await app.WaitForAsync<ChangePasswordPageViewModel>();
            // The current password must match the seeded one, and both new-password fields must
            // agree, for the reset to go through.
            change.CurrentPassword = "Admin#2024";
            change.NewPassword = change.VerifyNewPassword = "Safer#2025x";
            change.ResetPasswordCommand.Execute(null);
            await app.WaitForAsync<UserSettingsMenuPageViewModel>();
            // The reset returns to the menu and replaces the stored password on the server.
            Assert.Equal("Safer#2025x", app.State.Users.Find(u => u.UserName == "admin@acme.test").Password);
        }

        [Fact]
        public async Task NotificationSettingsSaveAlertsAndVerifyThePhone()
        {
            using var app = new AppHarness("employee@acme.test");
            (await OpenMenuAsync(app)).GoToSettingsCommand.Execute(null);
            var settings = await app.WaitForAsync<UserSettingsPageViewModel>();
            Assert.True(await AppHarness.WaitAsync(() => settings.AlertsCollection.Count > 0));
            var alert = settings.AlertsCollection[0];
            // The alert's email flag is read before the toggle, so the saved value can be checked
            // as its opposite.
            var wasEmail = alert.IsEmail == true;
            alert.TapOnEmailCommand.Execute(null);
            Assert.True(settings.IsValidPhoneNumber);

            settings.VerifyCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => PopupNavigation.Instance.PopupStack.Any()));
            var popup = (VerifyPhonePopupPageViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
            // The server writes the six-digit code it issues to the output, and the test reads the
            // code from there.
            var code = Regex.Match(app.Output, @"\[server\] code for \+15551234567 : (\d{6})").Groups[1].Value;
            // Picks a code that cannot equal the real one: if the real code is 000000 it sends
            // 111111, otherwise it sends 000000.
            popup.CodeNumber = code == "000000" ? "111111" : "000000";
            popup.DoneCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains("The code is not correct.")));
            // A wrong code logs an error and leaves the phone unverified, with the popup still
            // open for a retry.
            Assert.False(settings.IsVerified);
            popup.CodeNumber = code;
            popup.DoneCommand.Execute(null);
            // The correct code verifies the phone and closes the popup.
            Assert.True(await AppHarness.WaitAsync(() => settings.IsVerified));
            Assert.Empty(PopupNavigation.Instance.PopupStack);

            settings.EnableTextMessageCommand.Execute(null);
            settings.SaveSettingsCommand.Execute(null);
            await app.WaitForAsync<UserSettingsMenuPageViewModel>();
            var saved = app.State.Users.Find(u => u.UserName == "employee@acme.test").Settings;
            Assert.True((bool)saved["IsPhoneVerified"] && (bool)saved["IsEnableTextMessage"]);
            // The first alert's saved IsEmail is the opposite of its starting value: an alert that
            // started as false saves as true.
            Assert.Equal(!wasEmail, (bool)saved["Alerts"][0]["IsEmail"]);
        }

        [Fact]
        public async Task LanguageSettingsSaveTheLanguageAndSwitchTheCulture()
        {
            using var app = new AppHarness();
            (await OpenMenuAsync(app)).GoToLanguageSettingsCommand.Execute(null);
            var language = await app.WaitForAsync<LanguageSettingsPageViewModel>();
            // Waits for the language list to load, which sets the current selection.
            Assert.True(await AppHarness.WaitAsync(() => language.SelectedLanguage != null));
            language.SelectedLanguage = language.LanguagesCollection.Single(l => l.Name == "Español");
            // A new unit is added to the server before saving, so the check below shows that
            // saving reloads units into ReportData.
            app.State.Units.Add(new Server.Named { Id = 99, Name = "Barrels" });
            language.SaveSettingsCommand.Execute(null);
            await app.WaitForAsync<UserSettingsMenuPageViewModel>();
            try
            {
                // The stored language id and the current culture both follow the chosen language.
                Assert.Equal(2, app.State.Users.Find(u => u.UserName == "admin@acme.test").LanguageId);
                Assert.Equal("es-US", LocalizationResourceManager.Instance.CurrentCulture.Name);
                Assert.Contains(ReportData.SharedInstance.UnitsList, u => u.Name == "Barrels");
            }
            finally
            {
                // The culture manager is a shared singleton, so it is reset to en-US even if an
                // assertion fails.
                LocalizationResourceManager.Instance.SetCulture(System.Globalization.CultureInfo.GetCultureInfo("en-US"));
            }
        }
    }
}
