/*
 * Drives the signed-in app through the safety data sheet and document screens end to end, checking
 * view-model state, the harness output log and the in-memory server state. Each test builds an
 * AppHarness, signs in, runs a module command on the home view model and then waits for that
 * module's view model. Page objects are only used to find a list or to fire a tap or appearing
 * event. Popups are reached through the shared PopupNavigation stack, so the helpers read its top
 * entry. Files and URLs the app opens are found by parsing launcher lines out of the output.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using SafetyProduct.Legacy.Pages;
using SafetyProduct.Legacy.ViewModels;
using SafetyProduct.Models.SDS;
using SafetyProduct.ViewModels;
using SafetyProduct.ViewModels.PopupViewModels;
using SafetyProduct.ViewModels.SDS;
using Xamarin.Forms;
using Xunit;

namespace SafetyProduct.Tests
{
    public class SdsAndDocumentTests
    {
        /// <summary>
        /// Yields the element first and then every logical descendant, depth first, so OfType
        /// queries can search a whole page tree.
        /// </summary>
        static IEnumerable<Element> All(Element e) => new[] { e }.Concat(e.LogicalChildren.SelectMany(All));

        /// <summary>
        /// Fires the first tap recognizer found anywhere under a list row's view, with a null
        /// parameter. The cast throws if the row is not a ViewCell, and First throws if nothing in
        /// the row can be tapped.
        /// </summary>
        static void Tap(Cell cell) =>
            All(((ViewCell)cell).View).OfType<View>().SelectMany(v => v.GestureRecognizers).OfType<TapGestureRecognizer>().First().SendTapped(null);

        /// <summary>
        /// Returns the binding context of the topmost popup once the stack is non-empty. Callers
        /// open the popup just before calling, and earlier popups must already be closed, because
        /// any popup satisfies the wait.
        /// </summary>
        static async Task<object> WaitPopupAsync()
        {
            Assert.True(await AppHarness.WaitAsync(() => PopupNavigation.Instance.PopupStack.Any()));
            return PopupNavigation.Instance.PopupStack.Last().BindingContext;
        }

        /// <summary>
        /// Selects a picker row by exact name. IsDisplayAll is set before Items is read, so with
        /// all true the row can come from the wider list. Single throws unless exactly one row has
        /// the name.
        /// </summary>
        static async Task PickAsync<T>(string name, bool all = false)
        {
            var picker = (PickerPopupPageViewModel<T>)await WaitPopupAsync();
            picker.IsDisplayAll = all;
            picker.ItemSelectedCommand.Execute(picker.Items.Single(i => i.Name == name));
        }

        [Fact]
        public async Task SdsListOpensAMaterialAndItsSheet()
        {
            using var app = new AppHarness();
            var home = await app.SignInAsync();
            home.OpenSDSCommand.Execute(null);
            var sds = await app.WaitForAsync<SDSMaterialsListPageViewModel>();
            // Waits for the first load. The harness output is the failure message, so a timeout
            // shows what the app logged.
            Assert.True(await AppHarness.WaitAsync(() => sds.Total == 10), app.Output);
            Assert.Equal("Main Plant", sds.FacilityText);

            // Taps the second row, which the seed data fills with the material checked below.
            Tap(All(app.Shown).OfType<ListView>().Single().TemplatedItems[1]);
            var detail = await app.WaitForAsync<MaterialDetailPageViewModel>();
            Assert.Equal("Antifreeze", detail.Material.Name);
            detail.OpenPdfCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains("[launcher] open file ")), app.Output);
            // The dot in the pattern stops at the line end, so the capture is the rest of the
            // launcher line, trimmed of trailing whitespace.
            var path = Regex.Match(app.Output, @"\[launcher\] open file (.*)").Groups[1].Value.Trim();
            Assert.Contains("Safety data sheet SDS-0009: Antifreeze", File.ReadAllText(path));
            // The sheet file is removed once it has been read, so it does not outlive the test.
            File.Delete(path);
            // Closing the detail must navigate back to the list view model, which the wait
            // confirms.
            detail.CloseCommand.Execute(null);
            await app.WaitForAsync<SDSMaterialsListPageViewModel>();
        }

        [Fact]
        public async Task NewSdsRequestIsCheckedAndSentWithItsFile()
        {
            // A fresh random folder under the temp path keeps this test's picker files apart from
            // other runs.
            var picked = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "sp-tests", Path.GetRandomFileName())).FullName;
            File.WriteAllText(Path.Combine(picked, "a-label.pdf"), "label");
            File.WriteAllText(Path.Combine(picked, "b-sheet.pdf"), "old sheet");
            // The variable points the app's file picker at that folder. It is process-wide, so the
            // finally block clears it even when an assertion fails.
            System.Environment.SetEnvironmentVariable("SAFETYPRODUCT_PICKER_DIR", picked);
            try
            {
                using var app = new AppHarness();
                (await app.SignInAsync()).OpenSDSCommand.Execute(null);
                var sds = await app.WaitForAsync<SDSMaterialsListPageViewModel>();
                // Opening the form and cancelling it once first checks that cancel returns to the
                // list before the real request is made.
                sds.GoToRequestNewSdsCommand.Execute(null);
                (await app.WaitForAsync<NewSDSRequestPageViewModel>()).CancelCommand.Execute(null);
                await app.WaitForAsync<SDSMaterialsListPageViewModel>();
                sds.GoToRequestNewSdsCommand.Execute(null);
                var request = await app.WaitForAsync<NewSDSRequestPageViewModel>();
                // The form pre-fills the contact address from the signed-in user.
                Assert.Equal("admin@acme.test", request.SDSEmail);

                request.SDSRequestModel.ManufacturerName = "Zep";
                // Submitting with only a manufacturer fails validation: a warning alert is logged
                // and nothing reaches the server state.
                request.SubmitCommand.Execute(null);
                Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains("[dialog] alert: Warning | Product name is required.")), app.Output);
                Assert.Empty(app.State.SdsRequests);

                // The first pick is expected to return a-label.pdf. Deleting it must clear both
                // the shown name and the model's file.
                request.PickFileCommand.Execute(null);
                Assert.True(await AppHarness.WaitAsync(() => request.FileDescription == "a-label.pdf"));
                request.DeleteFileCommand.Execute(null);
                Assert.Equal(("", null), (request.FileDescription, request.SDSRequestModel.File));
                // The second pick is expected to return b-sheet.pdf, the file the request should
                // carry.
                request.PickFileCommand.Execute(null);
                Assert.True(await AppHarness.WaitAsync(() => request.FileDescription == "b-sheet.pdf"));
                request.SDSRequestModel.ProductName = "Degreaser X";
                request.SDSRequestModel.Notes = "Used in the shop";
                request.SubmitCommand.Execute(null);

                // A valid submit returns to the list. The server then holds exactly one request,
                // whose fields are compared as one tuple.
                await app.WaitForAsync<SDSMaterialsListPageViewModel>();
                var sent = Assert.Single(app.State.SdsRequests).Data;
                Assert.Equal(("Degreaser X", "Zep", "admin@acme.test", "Used in the shop"),
                    ((string)sent["productName"], (string)sent["manufacturerName"], (string)sent["contactEmail"], (string)sent["notes"]));
                // storageDetailId links the request to an uploaded file. Its bytes decoding to the
                // second file's text show that the kept file was sent, not the deleted one.
                Assert.Equal("old sheet", System.Text.Encoding.ASCII.GetString(app.State.Files.Single(f => f.Id == (int)sent["storageDetailId"]).Content));
            }
            finally
            {
                System.Environment.SetEnvironmentVariable("SAFETYPRODUCT_PICKER_DIR", null);
            }
        }

        [Fact]
        public async Task DocumentsListOpensADocumentAndDownloadsIt()
        {
            using var app = new AppHarness();
            var home = await app.SignInAsync();
            Assert.True(home.IsDocumentModuleEnabled);
            home.DocumentCommand.Execute(null);
            var documents = await app.WaitForAsync<DocumentPageViewModel>();
            Assert.True(await AppHarness.WaitAsync(() => documents.Documents.Count == 10), app.Output);
            // With no tag chosen, the tag list holds a single All entry.
            Assert.Equal("All", documents.SelectedTags.Single().Label);

            documents.DocumentTapCommand.Execute(documents.Documents.Single(d => d.Name == "Lockout/Tagout Procedure"));
            // Waits on the popup's page type rather than on any popup, so the details popup itself
            // is read.
            Assert.True(await AppHarness.WaitAsync(() => PopupNavigation.Instance.PopupStack.LastOrDefault() is DocumentDetailsPopupPage));
            var details = (DocumentDetailsPopupPageViewModel)PopupNavigation.Instance.PopupStack.Last().BindingContext;
            Assert.Equal("Procedure", details.Tags);
            details.DownloadCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => app.Output.Contains("[launcher] open http")), app.Output);
            // \S* stops at whitespace, so the capture is just the URL. The test then downloads it
            // over HTTP and checks the served text.
            var url = Regex.Match(app.Output, @"\[launcher\] open (http\S*)").Groups[1].Value;
            var pdf = await new System.Net.Http.HttpClient().GetStringAsync(url);
            Assert.Contains("Steps to isolate energy before service work.", pdf);
            details.CloseCommand.Execute(null);
            // Closing must leave the shared popup stack empty.
            Assert.True(await AppHarness.WaitAsync(() => !PopupNavigation.Instance.PopupStack.Any()));
        }

        [Fact]
        public async Task SdsSearchFacilityAndLocationFiltersAndLoadMore()
        {
            using var app = new AppHarness();
            (await app.SignInAsync()).OpenSDSCommand.Execute(null);
            var sds = await app.WaitForAsync<SDSMaterialsListPageViewModel>();
            Assert.True(await AppHarness.WaitAsync(() => sds.Total == 10));
            // The local function re-reads the current rows on each call, so the waits below see
            // fresh data.
            string[] Names() => sds.SdsModelsList.Select(m => m.Name).ToArray();

            // The search narrows ten materials to one.
            sds.SearchText = "acid";
            sds.SearchCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => sds.Total == 1));
            Assert.Equal(new[] { "Battery acid" }, Names());

            sds.TapOnFacilityCommand.Execute(null);
            // Before display-all is switched on, the facility picker offers only one facility.
            Assert.Equal(new[] { "Main Plant" }, ((PickerPopupPageViewModel<SdsFacilityFilterModel>)(await WaitPopupAsync())).Items.Select(i => i.Name));
            await PickAsync<SdsFacilityFilterModel>("River Terminal", all: true);
            Assert.True(await AppHarness.WaitAsync(() => sds.FacilityText == "River Terminal"));
            // The new facility filter takes effect on the next search. That search still uses the
            // text acid, which leaves one material from the new facility.
            sds.SearchCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => Names().SequenceEqual(new[] { "Sulfuric acid 93%" })));

            sds.TapOnLocationCommand.Execute(null);
            await PickAsync<FacilityLocationViewModel>("Control Room");
            Assert.True(await AppHarness.WaitAsync(() => sds.LocationText == "Control Room"));
            // With both facility and location set, the short text a matches two materials.
            sds.SearchText = "a";
            sds.SearchCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => Names().SequenceEqual(new[] { "Hand sanitizer", "Isopropyl alcohol 70%" })));

            // Clearing the text, without running the search command, resets both filters and
            // reloads. The total becomes 12 while only the first page of 10 rows is loaded.
            sds.SearchText = "";
            Assert.True(await AppHarness.WaitAsync(() => sds.Total == 12 && sds.SdsModelsList.Count == 10));
            Assert.Equal(("Select facility", "Select location"), (sds.FacilityText, sds.LocationText));
            var list = All(app.Shown).OfType<ListView>().Single();
            // Raising the appearing event for the last row loads the next page, which brings in
            // all 12 rows.
            list.SendItemAppearing(sds.SdsModelsList.Last());
            Assert.True(await AppHarness.WaitAsync(() => sds.TotalDownloaded == 12));
            // Matching the server's materials sorted by name shows that the paged list is
            // complete, free of duplicates and ordered by name.
            Assert.Equal(app.State.Materials.Select(m => m.Name).OrderBy(n => n), Names());
        }

        [Fact]
        public async Task DocumentSearchTagsAndLoadMore()
        {
            using var app = new AppHarness();
            (await app.SignInAsync()).DocumentCommand.Execute(null);
            var documents = await app.WaitForAsync<DocumentPageViewModel>();
            Assert.True(await AppHarness.WaitAsync(() => documents.Documents.Count == 10));
            string[] Names() => documents.Documents.Select(d => d.Name).ToArray();

            // The documents page uses a CollectionView, whose threshold event plays the part of
            // the list's item-appearing event.
            var collection = All(app.Shown).OfType<CollectionView>().Single();
            // The first threshold event loads the one remaining document, taking the count from 10
            // to 11.
            collection.SendRemainingItemsThresholdReached();
            Assert.True(await AppHarness.WaitAsync(() => documents.Documents.Count == 11));
            // A second event with everything loaded must not add rows. The fixed delay gives any
            // extra load time to show before the count is checked.
            collection.SendRemainingItemsThresholdReached();
            await Task.Delay(300);
            Assert.Equal(11, documents.Documents.Count);

            Assert.Equal("Emergency Action Plan", Names()[0]);
            documents.SearchText = "spill";
            documents.SearchCommand.Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => Names().SequenceEqual(new[] { "Spill Response Procedure" })));

            documents.SearchText = "";
            // Each tag is added through the tag popup. The count rises from 4 to 7, so adding a
            // tag widens the result rather than narrowing it.
            foreach (var (tag, count) in new[] { ("Training", 4), ("Policy", 7) })
            {
                documents.TagCommand.Execute(null);
                var tags = (DataListViewPageModel)await WaitPopupAsync();
                // Tag rows are matched by their string form.
                tags.ItemSelectedCommand.Execute(tags.Items.Single(t => t.ToString() == tag));
                Assert.True(await AppHarness.WaitAsync(() => Names().Length == count));
            }
            Assert.Equal(new[] { "Training", "Policy" }, documents.SelectedTags.Select(t => t.Label));

            // Removing the first tag leaves only Policy, which lists four documents. Since 4 and 4
            // gave 7 above, one document has both tags.
            documents.RemoveTagCommand.Execute(documents.SelectedTags[0]);
            Assert.True(await AppHarness.WaitAsync(() => Names().SequenceEqual(new[] { "Emergency Action Plan", "Hazard Communication Program", "Hearing Conservation Program", "Personal Protective Equipment Policy" })));
            // Removing the last tag falls back to All and the full first page of 10.
            documents.RemoveTagCommand.Execute(documents.SelectedTags[0]);
            Assert.True(await AppHarness.WaitAsync(() => documents.Documents.Count == 10 && documents.SelectedTags.Single().Label == "All"));
        }
    }
}
