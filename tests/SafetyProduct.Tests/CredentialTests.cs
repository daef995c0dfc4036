/*
 * Drives the certification management screens through their view models against seeded backend
 * data. It covers dashboard counts and filters, the saved default filter, employee lookup with a
 * profile photo, an employee's own credentials with their popups and e-learning course, and expiry
 * statuses derived from dates. Helpers open a page and wait for a property that is set once
 * loading ends, tick items on the multi-select filter page, and walk the logical tree to find
 * buttons. Counts are compared as one (certified, soon expired, expired) tuple, so a failure shows
 * all three.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Ioc;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Contracts.Repositories;
using SafetyProduct.Server;
using SafetyProduct.ViewModels;
using SafetyProduct.ViewModels.CertificationManagement;
using SafetyProduct.ViewModels.PopupViewModels;
using Xamarin.Forms;
using Xunit;

namespace SafetyProduct.Tests
{
    public class CredentialTests
    {
        /// <summary>
        /// Signs in, opens certification management and waits until CertificateFilterTitle is set,
        /// which the tests take as the sign that the dashboard has loaded.
        /// </summary>
        static async Task<CertificationsDashboardPageViewModel> DashboardAsync(AppHarness app)
        {
            (await app.SignInAsync()).OpenCertificationManagementCommand.Execute(null);
            var dash = await app.WaitForAsync<CertificationsDashboardPageViewModel>();
            Assert.True(await AppHarness.WaitAsync(() => dash.CertificateFilterTitle != null), app.Output);
            return dash;
        }

        /// <summary>
        /// Waits for a details page that is already being navigated to, then for CertificationsList
        /// to be filled, before returning it.
        /// </summary>
        static async Task<EmployeeCertificationDetailsPageViewModel> DetailsAsync(AppHarness app)
        {
            var details = await app.WaitForAsync<EmployeeCertificationDetailsPageViewModel>();
            Assert.True(await AppHarness.WaitAsync(() => details.CertificationsList != null), app.Output);
            return details;
        }

        // Ticks the named items of the filter page opened by the command, then goes back to the dashboard.
        static async Task PickAsync(AppHarness app, ICommand open, params string[] names)
        {
            open.Execute(null);
            var page = await app.WaitForAsync<MultySelectionCheckBoxListPageViewModel>();
            // Showing all items first lets names outside the initial list be ticked. Every item is
            // then set, so any name not passed ends up unticked, and passing no names clears the
            // filter.
            page.IsDisplayAll = true;
            foreach (var item in page.Items) item.IsChecked = names.Contains(item.Name);
            // The dashboard counts change asynchronously after this pop, so callers wait for them
            // instead of reading them at once.
            await app.Shown.Navigation.PopAsync();
        }

        /// <summary>
        /// Walks the logical tree in pre-order: each child comes before its own descendants, and
        /// the starting element itself is not included.
        /// </summary>
        static IEnumerable<Element> Descendants(Element e) =>
            e.LogicalChildren.SelectMany(c => Descendants(c).Prepend(c));

        static (int, int, int) Counts(CertificationsDashboardPageViewModel d) => (d.CertifiedEmployeesCount, d.SoonExpiredEmployeesCount, d.ExpiredEmployeesCount);

        [Fact]
        public async Task DashboardCountsFilterByGroupAndSaveTheDefault()
        {
            using var app = new AppHarness();
            var dash = await DashboardAsync(app);
            // With no filter, the seed yields six certified, two soon-expired and two expired
            // employees, drawn from five certificates and three groups in the local repository.
            Assert.Equal((6, 2, 2), Counts(dash));
            var local = ((App)Application.Current).Container.Resolve<ICertificationManagementRepository>();
            Assert.Equal(5, (await local.GetAllCertificatesAsync()).Data.Count);
            Assert.Equal(3, (await local.GetAllCertifiedEmployeesGroupsAsync()).Data.Count);

            await PickAsync(app, dash.OpenEmployeeGroupsCommand, "Warehouse Operators");
            // Limiting to that one group drops two certified employees and one expired employee,
            // so (6, 2, 2) becomes (4, 2, 1).
            Assert.True(await AppHarness.WaitAsync(() => Counts(dash) == (4, 2, 1)), $"{Counts(dash)}\n{app.Output}");
            Assert.Equal("1 selected", dash.EmployeeGroupsTitle);

            dash.SetCurrentFilterAsDefaultCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains("[dialog] alert:  | Success")), app.Output);
            // The saved default stores the group's id, 1, in the user's CredentialFilter on the
            // backend.
            Assert.Equal("[1]", app.State.UserByName("admin@acme.test").CredentialFilter["EmployeeGroupIds"].ToJsonString());

            dash.OpenExpiredCertifiedCommand.Execute(null);
            var list = await app.WaitForAsync<CertificationEmployeesListPageViewModel>();
            Assert.True(await AppHarness.WaitAsync(() => list.EmployeesList != null));
            Assert.Equal("Emma Wilson", Assert.Single(list.EmployeesList).FullName);
            // The one expired employee in that group is listed, and the list's filter summary
            // names the group.
            Assert.StartsWith("User groups:\nWarehouse Operators", list.FiltersList);

            await app.Shown.Navigation.PopAsync();
            dash.OpenMyCredentialsCommand.Execute(null);
            Assert.Equal("Alice Morgan", (await DetailsAsync(app)).EmployeeModel.Name);
        }

        [Fact]
        public async Task EmployeeLookupOpensAnEmployeeAndTakesTheirPhoto()
        {
            using var app = new AppHarness();
            (await DashboardAsync(app)).OpenEmployeeLookupCommand.Execute(null);
            var list = await app.WaitForAsync<CertificationEmployeesListPageViewModel>();
            // The lookup first shows six employees. IsDisplayAll widens it to all eleven, and the
            // lowercase search still finds the one matching name.
            Assert.True(await AppHarness.WaitAsync(() => list.EmployeesList?.Count == 6), app.Output);
            list.IsDisplayAll = true;
            Assert.Equal(11, list.EmployeesList.Count);
            list.SearchText = "chen";
            Assert.True(await AppHarness.WaitAsync(() => list.EmployeesList.Count == 1), app.Output);
            list.EmployeeSelectedCommand.Execute(list.EmployeesList[0]);
            var details = await DetailsAsync(app);
            Assert.Equal(("David Chen", "Forklift Operator"), (details.EmployeeModel.Name, Assert.Single(details.CertificationsList).CertificationName));
            Assert.True(details.CanChangeProfilePicture);

            details.ChangeProfilePictureCommand.Execute(null); // the camera is cancelled: nothing is sent
            // The fixed delay gives the command time to finish before checking that the employee's
            // PhotoFileId stayed null.
            await Task.Delay(300);
            Assert.Null(app.State.Employee(4).PhotoFileId);
            Assert.Equal(Resources.ImageResources.ProfilePicturePlaceholder, details.ProfilePictureSource);

            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sp-tests", Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllBytes(Path.Combine(dir, "face.png"), Content.For("face.png"));
            // SAFETYPRODUCT_PICKER_DIR points the picker at a fresh temporary folder holding one
            // image. It is reset in finally so that later tests see no picker files.
            Environment.SetEnvironmentVariable("SAFETYPRODUCT_PICKER_DIR", dir);
            try
            {
                details.ChangeProfilePictureCommand.Execute(null);
                // The picture source switches to a backend /files/ URL once the upload finishes.
                Assert.True(await AppHarness.WaitAsync(() => details.ProfilePictureSource.Contains("/files/")), app.Output);
            }
            finally { Environment.SetEnvironmentVariable("SAFETYPRODUCT_PICKER_DIR", null); }
            var photo = app.State.Files.Single(f => f.Id == app.State.Employee(4).PhotoFileId);
            Assert.Equal(Content.For("face.png"), photo.Content);
            Assert.EndsWith("/files/" + photo.Id, details.ProfilePictureSource);
        }

        [Fact]
        public async Task MyCredentialsShowTheCertificateAndRunTheELearningCourse()
        {
            using var app = new AppHarness("employee@acme.test");
            // PopupNavigation is process-wide, so popup counts are measured relative to the stack
            // size at the start of the test.
            var popups = PopupNavigation.Instance.PopupStack.Count;
            (await app.SignInAsync()).OpenCertificationManagementCommand.Execute(null);
            var details = await DetailsAsync(app);
            Assert.Equal("Emma Wilson", details.EmployeeModel.Name);
            var forklift = Assert.Single(details.CertificationsList);

            details.CertificateSelectedCommand.Execute(forklift);
            Assert.True(await AppHarness.WaitAsync(() => PopupNavigation.Instance.PopupStack.Count == popups + 1));
            var popup = (CertificateDetailsPopupPageViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
            // The popup shows the credential's number and issuer. Tapping its single PDF entry
            // writes a launcher line for that URL to the output.
            Assert.Equal(("FL-5531", "Acme Training"), (popup.Model.CertNumber, popup.Model.IssuedBy));
            var pdf = Assert.Single(popup.Model.PdfCertificates);
            pdf.OnDownloadPdfTap.Execute(pdf.Url);
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains("[launcher] open " + pdf.Url)), app.Output);
            popup.ImageSelectedCommand.Execute(Assert.Single(popup.Model.CertificationImageUrls));
            // Selecting the image stacks a second popup over the first. Dismissing both returns
            // the stack to its starting size.
            Assert.True(await AppHarness.WaitAsync(() => PopupNavigation.Instance.PopupStack.Count == popups + 2));
            var image = (ImageViewPopupPageViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
            Assert.Equal(popup.Model.CertificationImageUrls[0], image.ImageSource);
            image.DismissPopupCommand.Execute(null);
            popup.CloseCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => PopupNavigation.Instance.PopupStack.Count == popups));

            // START is found in the rendered logical tree rather than on the view model. The test
            // runs the visible button's command with the parameter that button is bound to.
            var start = Descendants(app.Shown).OfType<Button>().Single(b => b.Text == "START" && b.IsVisible);
            start.Command.Execute(start.CommandParameter);
            // Starting the course opens the e-learning URL for assignment 1 and marks that stored
            // assignment as in process.
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains("/elearning/1\n")), app.Output);
            var stored = app.State.EmployeeCredentials.Single(a => a.Id == 1);
            Assert.True(stored.InProcess);
            app.Shown.SendDisappearing(); // back from the browser
            // Sending Disappearing and then Appearing mirrors the return from the browser. The
            // reload that follows shows the course as completed.
            app.Shown.SendAppearing();
            Assert.True(await AppHarness.WaitAsync(() => details.CertificationsList.Single().CertificationStatusId == 1), app.Output);
            Assert.Equal((false, "E-Learning"), (stored.InProcess, stored.IssuedBy));
            // Completion clears InProcess, sets the issuer to E-Learning and sets the expiry to
            // one year from today's UTC date.
            Assert.Equal(DateTime.UtcNow.Date.AddYears(1), stored.ExpirationDate);
            Assert.Contains("label: Certificate: Forklift Operator\n  label: Status: Active\n", AndroidHost.Program.Describe(app.Shown));
        }

        [Fact]
        public async Task FiltersNarrowTheCountsAndTheSavedDefaultComesBack()
        {
            // The seeded default filter selects facility 2 only, with empty credential and group
            // lists.
            using var app = new AppHarness(seed: s => s.UserByName("admin@acme.test").CredentialFilter = new JsonObject
            {
                ["CredentialIds"] = new JsonArray(), ["FacilityIds"] = new JsonArray(2), ["EmployeeGroupIds"] = new JsonArray()
            });
            var dash = await DashboardAsync(app);
            Assert.Equal(("1 selected", "All", "All"), (dash.FacilitiesFilterTitle, dash.EmployeeGroupsTitle, dash.CertificateFilterTitle));
            // Under that default the counts are (0, 0, 1).
            Assert.Equal((0, 0, 1), Counts(dash)); // River Terminal: one expired, one revoked, one required

            dash.OpenCertifiedEmployeesCommand.Execute(null); // an empty tile opens nothing
            await Task.Delay(300);
            // The same dashboard view model is still current, so no navigation happened.
            Assert.Same(dash, app.ViewModel<CertificationsDashboardPageViewModel>());

            dash.OnSelectFacilityCommand.Execute(null);
            var facilities = await app.WaitForAsync<MultySelectionCheckBoxListPageViewModel>();
            Assert.Equal("Main Plant", Assert.Single(facilities.Items).Name); // the user's business unit only
            facilities.IsDisplayAll = true;
            // Displaying all adds the saved facility from outside the user's business unit, and
            // that facility is the only one ticked.
            Assert.Equal(new[] { false, true }, facilities.Items.Select(i => i.IsChecked));
            facilities.SearchText = "main";
            Assert.Equal("Main Plant", Assert.Single(facilities.Items).Name);
            await app.Shown.Navigation.PopAsync();

            await PickAsync(app, dash.OpenCertificationsFilter, "Forklift Operator");
            // Adding a credential filter on top of facility 2 leaves nothing to count.
            Assert.True(await AppHarness.WaitAsync(() => Counts(dash) == (0, 0, 0)), $"{Counts(dash)}");
            await PickAsync(app, dash.OnSelectFacilityCommand);
            // Unticking every facility lifts the facility limit while the credential filter
            // remains, giving (3, 2, 0).
            Assert.True(await AppHarness.WaitAsync(() => Counts(dash) == (3, 2, 0)), $"{Counts(dash)}");

            dash.ClearFiltersCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => Counts(dash) == (6, 2, 2)), $"{Counts(dash)}");
            // Clearing restores the unfiltered counts and removes the saved default from the
            // backend, not just from the screen.
            Assert.Null(app.State.UserByName("admin@acme.test").CredentialFilter);
            Assert.Equal(("All", "All", "All"), (dash.FacilitiesFilterTitle, dash.EmployeeGroupsTitle, dash.CertificateFilterTitle));
        }

        [Fact]
        public async Task ExpiryStatusesFollowTheDatesAndArchivedOrRevokedOnesAreHidden()
        {
            var today = DateTime.UtcNow.Date;
            // Builds an assignment of credential 3 for employee 5 whose expiry lies the given
            // number of days from today. Null leaves both dates empty, so there is no
            // certification yet.
            Assignment Credential(int id, int? expiresIn, string status = null) => new Assignment
            {
                Id = id, EmployeeId = 5, CredentialId = 3, Status = status, CertifiedDate = expiresIn == null ? null : today.AddDays(-100),
                ExpirationDate = expiresIn == null ? null : today.AddDays(expiresIn.Value), DueDate = today.AddDays(10)
            };
            using var app = new AppHarness("employee@acme.test", s => s.EmployeeCredentials.AddRange(new[]
            {
                Credential(50, 0), Credential(51, 30), Credential(52, 31), Credential(53, -1), Credential(54, null), Credential(55, 200, "Revoked"),
                new Assignment { Id = 56, EmployeeId = 5, CredentialId = 5, CertifiedDate = today.AddDays(-900), IsNonExpiring = true }
            }));
            (await app.SignInAsync()).OpenCertificationManagementCommand.Execute(null);
            var details = await DetailsAsync(app);

            string Statuses() => string.Join(" ", details.CertificationsList.Select(c => $"{c.Id}:{c.ExpiryStatusFormatted}"));
            // The expected string fixes the boundaries. Expiring today or within 30 days is
            // SoonExpired, 31 days out is Active, no dates means Required, and a non-expiring
            // credential is still Active after 900 days. Ids 1 and 2 are the employee's seeded
            // assignments.
            Assert.Equal("52:Active 56:Active 1:SoonExpired 50:SoonExpired 51:SoonExpired 54:Required", Statuses());
            // Three are hidden: the one that expired yesterday, the revoked one despite its future
            // date, and seeded id 2.
            Assert.Equal(3, details.HiddenCertificatesCount);
            details.ShowHiddenCertificatesCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => details.CertificationsList.Count == 9));
            // Once shown, the hidden ones take their place by status group, with ids ascending
            // within each group.
            Assert.Equal("52:Active 56:Active 1:SoonExpired 50:SoonExpired 51:SoonExpired 2:Archived 53:Archived 54:Required 55:Revoked", Statuses());
        }
    }
}
