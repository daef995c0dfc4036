/*
 * Checks two draft rules through ReportData.SharedInstance. DraftValidation accepts a draft only
 * when the facility location is answered and a facility is selected. A saved incident draft,
 * converted back by DraftDataAdapter, restores its answers, media, materials, injury areas and
 * vehicles into the returned StatementData and the shared report state. Saving the converted data
 * again reuses the original draft id.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.Ioc;
using SafetyProduct.Enums;
using SafetyProduct.Helpers;
using SafetyProduct.Legacy.Adapters;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models;
using SafetyProduct.Models.Draft;
using SafetyProduct.Server;
using SafetyProduct.Services.Draft;
using Xamarin.Forms;
using Xunit;

namespace SafetyProduct.Tests
{
    // The rules drafts rest on: what may be saved, and what a draft brings back (DraftService, the backend, DraftDataAdapter).
    public class DraftRulesTests
    {
        [Fact]
        public void ADraftNeedsTheLocationAnsweredAndItsFacilityPicked()
        {
            using var app = new AppHarness();
            var report = ReportData.SharedInstance;
            // ReportData.SharedInstance is shared across the process, so the try/finally runs
            // Wizard.Forget even when an assertion fails.
            try
            {
                report.CurrentStatementData = new StatementData();
                report.SelectedFacilityId = 1;
                // Facility 1 alone is not enough. Location 12 with facility 0 also fails, since
                // zero counts as no facility; only both together pass.
                Assert.False(DraftValidation.Validate().IsValid);
                report.CurrentStatementData.Answers[StatementProperties.FacilityLocationId] = "12";
                report.SelectedFacilityId = 0;
                Assert.False(DraftValidation.Validate().IsValid);
                report.SelectedFacilityId = 1;
                Assert.True(DraftValidation.Validate().IsValid);
            }
            finally { Wizard.Forget(); }
        }

        [Fact]
        public async Task ADraftComesBackWithItsAnswersPhotosAudioMaterialsInjuriesAndVehiclesAndIsSavedAgainInItsPlace()
        {
            using var app = new AppHarness();
            try
            {
                await app.SignInAsync();
                // Adds a file for the admin to the backend state and returns its id. Audio files
                // get an m4a extension and the rest png.
                int File(string kind, string description) => app.State.AddFile("admin@acme.test", kind, kind == "audio" ? "m4a" : "png", null, description, Content.For("x.png")).Id;
                var (photo, capa, front, trailer, audio) = (File("photo", "Spill"), File("photo", "Spill pallet"), File("photo", "Front bumper"), File("photo", "Trailer side"), File("audio", null));

                var report = ReportData.SharedInstance;
                report.PrepareForNewIncidentReport();
                var data = report.CurrentStatementData;
                report.SetQuestionAnswer(StatementProperties.IncidentDate, "2024-05-02T08:30:00 +00:00");
                report.SetQuestionAnswer(StatementProperties.FacilityLocationId, "12");
                (data.FacilityId, report.SelectedFacilityId, report.FacilitiesLocationId) = ("1", 1, 12);
                report.SetQuestionAnswer(StatementProperties.IncidentActivityDescription, "A drum tipped over");
                report.SetQuestionAnswer(StatementProperties.WitnessPass.StatementWitnesses, "[{\"PersonName\":\"Sam Green\"}]");
                report.SetQuestionAnswer("InjuryIsBurn", "True");
                report.SetQuestionAnswer("TreatedByNone", ""); // left empty: not in the draft
                (data.ImageIds, data.AudioId) = (new() { photo }, audio);
                report.CAPAPhotoURLs.Add(new PhotoData { ID = capa });
                data.MaterialsDataList.Add(new StatementMaterialViewModel { HazMatText = "Diesel fuel", HazMatAmountReleased = 20 });
                report.SelectedInjuryAreas.AddRange(new[] { InjuryArea.Forehead, InjuryArea.Chest });
                var vehicle = new MotorVehicleStatementDataModel { Answers = { ["Make"] = "Honda", ["Year"] = "2019", ["FrontImageId"] = front.ToString() } };
                vehicle.TrailerPhotoURLs.Add(new PhotoData { ID = trailer });
                data.VehicleDataList.Add(vehicle);

                var drafts = ((App)Application.Current).Container.Resolve<IDraftService>();
                // The first save creates the draft and returns its new id.
                var id = long.Parse((await drafts.SaveAsDraftAsync(data.Answers)).Data.ToString());
                report.PrepareForNewCloseCallReport(); // another report in between

                // Report type 2 is the incident type. The draft JSON is fetched back from the
                // backend, not reused from memory.
                var draft = new ReportDraftViewModel { ID = id, ReportTypeId = "2", DraftData = (await drafts.GetDraftDataDetailsByIdNewAPI(id)).Data.ToString() };
                // The conversion also refills the shared report. Facility, location, draft id,
                // photos, CAPA photos and injury areas are checked on report, not on back.
                var back = DraftDataAdapter.ConvertDraftJsonToStatementData(draft);
                Assert.Equal(("A drum tipped over", "True", id.ToString(), "1", audio), (back.Answers[StatementProperties.IncidentActivityDescription], back.Answers["InjuryIsBurn"],
                    back.Answers[StatementProperties.ReportDraftId], back.FacilityId, back.AudioId));
                Assert.False(back.Answers.ContainsKey("TreatedByNone"));
                Assert.Contains("Sam Green", back.Answers[StatementProperties.WitnessPass.StatementWitnesses]);
                // The dates are compared as DateTimeOffset because the round trip may change the
                // date's text but must keep the same instant.
                Assert.Equal(DateTimeOffset.Parse("2024-05-02T08:30:00 +00:00"), DateTimeOffset.Parse(back.Answers[StatementProperties.IncidentDate]));
                Assert.Equal((1, 12, id), (report.SelectedFacilityId, report.FacilitiesLocationId, report.ReportDraftId));
                Assert.Equal(("Spill", "Spill pallet"), (back.AllImageData.Single().ImageDescription, report.CAPAPhotoURLs.Single().ImageDescription));
                Assert.Equal(photo, report.PhotoURLs.Single().ID);
                Assert.Equal(("Diesel fuel", 20), (back.MaterialsDataList.Single().HazMatText, back.MaterialsDataList.Single().HazMatAmountReleased));
                // The injury areas are sorted by name because only which areas are present is
                // asserted, not their order.
                Assert.Equal(new[] { InjuryArea.Chest, InjuryArea.Forehead }, report.SelectedInjuryAreas.OrderBy(a => a.ToString()));
                var car = back.VehicleDataList.Single();
                // The vehicle's FrontImageId answer comes back as a PhotoURLs entry, and its
                // trailer photo comes back as a TrailerPhotoURLs entry.
                Assert.Equal(("Honda 2019", "2019", front, trailer), ($"{car.Answers["Make"]} {car.Answers["Year"]}", car.Answers["Year"], (int)car.PhotoURLs["FrontImageId"].ID, (int)car.TrailerPhotoURLs.Single().ID));

                // saved again, it replaces the draft it came from
                report.CurrentStatementData = back;
                report.SetQuestionAnswer(StatementProperties.IncidentActivityDescription, "A drum tipped over and leaked");
                // Saving the converted answers, which carry ReportDraftId, returns the same id and
                // leaves a single draft that holds the new text.
                Assert.Equal(id.ToString(), (await drafts.SaveAsDraftAsync(back.Answers)).Data.ToString());
                Assert.Equal("A drum tipped over and leaked", app.State.Drafts.Single().Data[StatementProperties.IncidentActivityDescription].ToString());
            }
            finally { Wizard.Forget(); }
        }
    }
}
