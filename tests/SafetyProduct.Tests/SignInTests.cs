using System.Threading.Tasks;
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
            Assert.IsType<LogInPage>(app.Shown);
            app.ViewModel<LogInPageViewModel>().LogInCommand.Execute(null);

            var home = await app.WaitForAsync<SelectReportPageViewModel>();
            Assert.True(home.IsIncidentEnabled);
            Assert.Equal("admin@acme.test", App.SettingsManagerInstance.UsersEmail);
            Assert.NotNull(app.State.Users.Find(u => u.UserName == "admin@acme.test").LastLogin);
        }
    }
}
