/*
 * Exercises the app's resolved ITasksService against the test backend. A created task must be
 * found again by a text search. Once the stored ID token is swapped for one the backend never
 * issued, the next listing must come back as a failure with null Data instead of throwing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Data.Remote.Services.ClientLocators;
using SafetyProduct.Data.Remote.Services.Tasks;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;
using SafetyProduct.ViewModels;
using Xunit;

namespace SafetyProduct.Tests
{
    public class BackendTests
    {
        [Fact]
        public async Task TheAppsServicesReadBackWhatTheyStoredAndAForeignTokenIsRefused()
        {
            using var app = new AppHarness();
            await app.SignInAsync();
            var container = ((App)Xamarin.Forms.Application.Current).Container;
            var tasks = container.Resolve<ITasksService>();

            // The task is due three days out and assigned to user 1. ErrorMessage is passed as the
            // assertion message, so a failed create shows the backend's reason.
            var created = await tasks.CreateTaskAsync(new CreateTaskModel { Title = "Fix the guard rail", DueDate = DateTime.Today.AddDays(3), UserAssignedTo = 1, TaskTypeId = (int)ETaskType.Generic });
            Assert.True(created.IsSuccess, created.ErrorMessage);
            var listed = await tasks.GetFilteredTasksAsync(new TaskApiFilterModel { SearchText = "guard rail", Page = 1 });
            Assert.Contains(listed.Data.Values, t => t.Title == "Fix the guard rail");

            container.Resolve<ISettingsManager>().IdToken = "admin@acme.test.forged";
            // RefreshClientConfig is called between the token swap and the listing so that the
            // listing's client is built from the new token.
            container.Resolve<FendenexClientLocator>().RefreshClientConfig();
            var refused = await tasks.GetFilteredTasksAsync(new TaskApiFilterModel { Page = 1 });
            Assert.False(refused.IsSuccess);
            Assert.Null(refused.Data);
        }
    }
}
