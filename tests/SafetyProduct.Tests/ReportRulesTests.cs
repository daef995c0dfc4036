/*
 * Tests for the report wizard's question flow, its upload and its offline queue, all run against
 * the shared ReportData instance inside an AppHarness. Walk mimics pressing Next from the first
 * question not skipped and records the question ids. Answer stores an answer and then runs that
 * question's on-answer step, so later walks show the changed branches. Each test opens a harness
 * with using and calls Wizard.Forget in finally, so wizard state does not carry into the next
 * test. Upload and queue tests sign in first and then check the reports recorded in
 * app.State.Reports.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SafetyProduct.Data.Offline_Queue;
using SafetyProduct.Data.WebServices;
using SafetyProduct.Legacy.Data.Audit;
using Xunit;
using MV = SafetyProduct.Legacy.Data.Audit.StatementProperties.MotorVehicleStatementProperties;
using Q = SafetyProduct.Legacy.Data.Audit.QuestionID;

namespace SafetyProduct.Tests
{
    // The rules the report wizard rests on: which question comes next or is skipped, what the upload sends, the offline queue's order.
    public class ReportRulesTests
    {
        /// <summary>
        /// Reads SharedInstance on each access, so every test works on one object; this is why each
        /// test resets it in finally.
        /// </summary>
        static ReportData Report => ReportData.SharedInstance;

        // The questions the wizard walks through with Next, from the first one shown.
        static List<Q> Walk(int first = 0)
        {
            // Skip(first) drops the first entries of AllQuestions, and First then takes the next
            // id not in SkipQuestions; with Walk(2) a skipped entry at index 2 gives way to the
            // next shown one. First throws if no such question remains.
            var question = Report.AllQuestions.Skip(first).First(q => !Report.SkipQuestions.Contains(q.QId));
            var walk = new List<Q> { question.QId };
            // The walk ends when NextQuestion gives no question or gives back the current one; the
            // second check keeps the loop finite at the last question. For questions A, B, C the
            // walk is [A, B, C], and NextQuestion(C) ends it.
            for (var next = Report.NextQuestion(question); next.Question != null && next.Question != question; next = Report.NextQuestion(question))
            {
                // The assignment both moves the walk forward and records the id, so the loop's
                // next NextQuestion call starts from the question just added.
                walk.Add((question = next.Question).QId);
            }
            return walk;
        }

        // Answers a question's key and runs what the wizard runs once the question is answered.
        static void Answer(Q question, string key, string value, SpecialQuestionType type = SpecialQuestionType.None)
        {
            // The answer is stored before ExecuteOnAnswer runs, so that step runs after the new
            // value is in place.
            Report.SetQuestionAnswer(key, value, type);
            Report.FindQuestion(question).ExecuteOnAnswer(null);
        }

        [Fact]
        public void IncidentAsksOnlyWhatTheKindsOfHarmCallFor()
        {
            // The using scope encloses the try, so Wizard.Forget in finally runs before the
            // harness is disposed.
            using var app = new AppHarness();
            try
            {
                Report.PrepareForNewIncidentReport();
                var walk = Walk();
                // With nothing answered, an incident opens with date, location, injuries and
                // specific task and ends on the close-call corrective actions; none of the branch
                // questions checked below are in the walk.
                Assert.Equal(new[] { Q.IncidentDate, Q.IncidentLocation, Q.Injuries, Q.SpecificTask }, walk.Take(4));
                Assert.Equal(Q.CloseCallCorrectiveActions, walk.Last());
                Assert.DoesNotContain(walk, q => q is Q.Injury_InjuredPerson or Q.WhatVehicleInvolved or Q.SuggestionLocation or Q.ObservationType
                    or Q.FuturePrevention or Q.StructuralAssets or Q.SIFTypeIncident or Q.MotorVehicle);

                // Saying Yes to injury and to motor vehicle opens both branches, but injury type
                // stays hidden until the injured person's InjuryExists answer is set.
                Answer(Q.Injuries, StatementProperties.IsInjury, "Yes");
                Answer(Q.MotorVehicle, StatementProperties.IsMotorVehicleAccident, "Yes");
                walk = Walk();
                Assert.Contains(Q.Injury_InjuredPerson, walk);
                Assert.Contains(Q.WerePassengersOrWitnesses, walk);
                Assert.True(walk.IndexOf(Q.WhatVehicleInvolved) < walk.IndexOf(Q.WhatOtherVehicleWasInvolvedCycle));
                Assert.DoesNotContain(Q.Injury_InjuryType, walk);

                // "True" for InjuryExists brings in injury type and torso location but not illness
                // type.
                Answer(Q.Injury_InjuryOrIllness, StatementProperties.InjuryExists, "True");
                walk = Walk();
                Assert.Contains(Q.Injury_InjuryType, walk);
                Assert.Contains(Q.InjuryTorsoLocation, walk);
                Assert.DoesNotContain(Q.Injury_IllnessType, walk);

                // Turning injuries back to No hides the whole injury branch again, even though its
                // inner answer is still set.
                Answer(Q.Injuries, StatementProperties.IsInjury, "No");
                Assert.DoesNotContain(Walk(), q => q is Q.Injury_InjuredPerson or Q.Injury_InjuryType or Q.InjuryTorsoLocation);
            }
            finally { Wizard.Forget(); }
        }

        [Fact]
        public void CloseCallAndMakeUsBetterLeaveOutTheQuestionsOfTheOthers()
        {
            using var app = new AppHarness();
            try
            {
                Report.PrepareForNewCloseCallReport();
                var walk = Walk();
                // A close call has no Injuries question, so specific task follows location
                // directly.
                Assert.Equal(new[] { Q.IncidentDate, Q.IncidentLocation, Q.SpecificTask }, walk.Take(3));
                Assert.DoesNotContain(walk, q => q is Q.Injuries or Q.ObservationType or Q.SuggestionLocation);

                Report.PrepareForNewMakeUsBetterReport();
                // Walk(2) starts at index 2 of AllQuestions; the Make Us Better walk begins with
                // suggestion location and observation type and has none of the incident's opening
                // questions.
                walk = Walk(2); // home opens it at the question of index 2
                Assert.Equal(new[] { Q.SuggestionLocation, Q.ObservationType }, walk.Take(2));
                Assert.Contains(Q.ImproveWorkplace, walk);
                Assert.Equal(Q.ObservationCorrectiveActions, walk.Last());
                Assert.DoesNotContain(walk, q => q is Q.IncidentDate or Q.IncidentLocation or Q.SpecificTask);
                // The IncidentDate answer is still present even though its question is not in the
                // walk.
                Assert.True(Report.CurrentStatementData.Answers.ContainsKey(StatementProperties.IncidentDate));
            }
            finally { Wizard.Forget(); }
        }

        [Fact]
        public void CorrectiveActionsLeadToTheirPhotosOrElseToPrevention()
        {
            using var app = new AppHarness();
            try
            {
                Report.PrepareForNewCloseCallReport();
                // Yes adds the photo question and drops FuturePrevention; No does the reverse and
                // makes FuturePrevention the last question.
                Answer(Q.CloseCallCorrectiveActions, StatementProperties.WerePreventativeActionsTaken, "Yes");
                Assert.Contains(Q.CloseCallCorrectiveActionsPhotos, Walk());
                Assert.DoesNotContain(Q.FuturePrevention, Walk());
                Answer(Q.CloseCallCorrectiveActions, StatementProperties.WerePreventativeActionsTaken, "No");
                Assert.DoesNotContain(Q.CloseCallCorrectiveActionsPhotos, Walk());
                Assert.Equal(Q.FuturePrevention, Walk().Last());

                Report.PrepareForNewMakeUsBetterReport();
                Answer(Q.ObservationCorrectiveActions, StatementProperties.WerePreventativeActionsTaken, "Yes");
                // In Make Us Better, Yes to corrective actions makes the observation photos the
                // last question.
                Assert.Equal(Q.ObservationCorrectiveActionsPhotos, Walk(2).Last());
            }
            finally { Wizard.Forget(); }
        }

        [Fact]
        public void VehicleAndPropertyQuestionsFollowWhoOwnsAndWhoDrives()
        {
            using var app = new AppHarness();
            try
            {
                Report.PrepareForNewIncidentReport();
                Answer(Q.MotorVehicle, StatementProperties.IsMotorVehicleAccident, "Yes");
                // Cycled vehicle questions are answered with MV keys and
                // MotorVehicleCycledQuestion. A company vehicle brings in the trailer question and
                // none of the VIN, insurance or licence photos.
                Answer(Q.WhatVehicleInvolved, MV.IsCompanyVehicle, "True", SpecialQuestionType.MotorVehicleCycledQuestion);
                var walk = Walk();
                Assert.Contains(Q.WasTrailerAttached, walk);
                Assert.DoesNotContain(walk, q => q is Q.PhotoOfVin or Q.PhotoOfInsurance or Q.PhotoOfDriversLicence);

                // A vehicle that is not the company's and is driven by a third party brings in the
                // VIN and both licence photos and drops the trailer and towing questions.
                Answer(Q.WhatVehicleInvolved, MV.IsCompanyVehicle, "False", SpecialQuestionType.MotorVehicleCycledQuestion);
                Answer(Q.WhoWasDrivingTheVehicle, MV.ThirdPartyWasDriving, "True", SpecialQuestionType.MotorVehicleCycledQuestion);
                walk = Walk();
                Assert.Contains(Q.PhotoOfVin, walk);
                Assert.Contains(Q.PhotoOfDriversLicenceBack, walk);
                Assert.DoesNotContain(walk, q => q is Q.WasTrailerAttached or Q.WasVehicleTowed);

                // Property owned by the company leads to DamagedAsset only; owned by a third
                // party, it leads to the third-party item only.
                Answer(Q.PropertyDamage, StatementProperties.IsPropertyDamage, "Yes");
                Answer(Q.Property_PropertyOwner, StatementProperties.WhoHasPropertyDamage, StatementProperties.PropertyOwnedByCompany);
                walk = Walk();
                Assert.Contains(Q.DamagedAsset, walk);
                Assert.DoesNotContain(Q.PropertyItemDamagedThirdParty, walk);
                Answer(Q.Property_PropertyOwner, StatementProperties.WhoHasPropertyDamage, StatementProperties.PropertyOwnedByThirdParty);
                walk = Walk();
                Assert.Contains(Q.PropertyItemDamagedThirdParty, walk);
                Assert.DoesNotContain(Q.DamagedAsset, walk);
            }
            finally { Wizard.Forget(); }
        }

        [Fact]
        public async Task UploadMarksEmergencyAndDraftLeavesOutEmptyAnswersAndClearsTheReport()
        {
            using var app = new AppHarness();
            try
            {
                await app.SignInAsync();
                Report.PrepareForNewIncidentReport();
                (Report.EmergencyMode, Report.ReportDraftId, Report.FacilitiesLocationId) = (true, 55, 12);
                // EmergencyMode, ReportDraftId and FacilitiesLocationId are set together on the
                // line above; the checks after the upload expect these values.
                Report.CurrentStatementData.FacilityId = "1";
                Report.SetQuestionAnswer(StatementProperties.IncidentActivityDescription, "Forklift tipped");
                // An empty answer, set so the test can check that the upload leaves it out.
                Report.SetQuestionAnswer(StatementProperties.IncidentActivity, "");
                var injuries = new Dictionary<string, string> { ["Forehead"] = "True", ["Chest"] = "False" };

                // The body-part map goes beside the answers; its "True"/"False" strings are
                // checked as booleans in BodyParts.
                var response = await WebServices.EndSessionUploadAsync(Report.CurrentStatementData.Answers, injuries);

                Assert.True(response.IsSuccessful);
                var data = app.State.Reports.Single().Data;
                // The upload carries the set values and "2" as Type for this incident report;
                // ?.ToString gives null for a null entry instead of throwing.
                Assert.Equal(("True", "55", "12", "2", "1", "false"), (data["IsEmergency"]?.ToString(), data["ReportDraftId"]?.ToString(), data["FacilitiesLocationId"]?.ToString(),
                    data["Type"]?.ToString(), data["FacilityId"]?.ToString(), data["IsIncognito"]?.ToString()));
                // The empty IncidentActivity answer is absent from the sent data.
                Assert.False(data.ContainsKey(StatementProperties.IncidentActivity));
                Assert.True((bool)data["BodyParts"]["Forehead"] && !(bool)data["BodyParts"]["Chest"]);
                // After a successful upload the answers are empty and emergency mode is off.
                Assert.Empty(Report.CurrentStatementData.Answers);
                Assert.False(Report.EmergencyMode);
            }
            finally { Wizard.Forget(); }
        }

        [Fact]
        public async Task UploadTheServerRefusesKeepsTheReportForAnotherTry()
        {
            // The seed marks facility 2 inactive, so the server refuses a report for it.
            using var app = new AppHarness(seed: s => s.Facility(2).IsActive = false);
            try
            {
                await app.SignInAsync();
                Report.PrepareForNewIncidentReport();
                Report.CurrentStatementData.FacilityId = "2";
                Report.SetQuestionAnswer(StatementProperties.IncidentActivityDescription, "Valve leak");

                var response = await WebServices.EndSessionUploadAsync(Report.CurrentStatementData.Answers, null);

                // A refused upload comes back with IsSuccessful false and "Inactive facility" as
                // ErrorTitle; nothing is recorded and the answers stay for another try.
                Assert.Equal((false, "Inactive facility"), (response.IsSuccessful, response.ErrorTitle));
                Assert.Empty(app.State.Reports);
                Assert.Equal("Valve leak", Report.CurrentStatementData.Answers[StatementProperties.IncidentActivityDescription]);
            }
            finally { Wizard.Forget(); }
        }

        [Fact]
        public async Task QueueSendsOrdinaryReportsBeforeEmergenciesAndARefusedOneDoesNotStopTheRest()
        {
            using var app = new AppHarness(seed: s => s.Facility(2).IsActive = false);
            try
            {
                await app.SignInAsync();
                var queue = OfflineQueue.SharedInstance;
                // FlushQueue empties the stored queue so items from earlier runs do not take part.
                queue.FlushQueue();
                // Enqueued as emergency, refused and ordinary; the ordinary one has null
                // UploadedCAPAPhotos and is still sent.
                queue.EnqueueEndSession(Queued("Gas alarm", emergency: true, facility: "1"));
                queue.EnqueueEndSession(Queued("Valve leak", emergency: false, facility: "2"));
                var withoutStoredPhotos = Queued("Blocked exit", emergency: false, facility: "1");
                withoutStoredPhotos.UploadedCAPAPhotos = null;
                queue.EnqueueEndSession(withoutStoredPhotos);

                await queue.RunQueueAsync();

                // The ordinary report goes out before the emergency even though it was enqueued
                // later; the refused one is not among the sent reports.
                Assert.Equal(new[] { "Blocked exit", "Gas alarm" }, app.State.Reports.Select(r => r.Data["IncidentActivityDescription"].ToString()));
                // ?? "False" also covers a report whose IsEmergency entry is absent or null.
                Assert.Equal(new[] { "False", "True" }, app.State.Reports.Select(r => r.Data["IsEmergency"]?.ToString() ?? "False"));
                // A refused background upload writes this localized message to the harness output.
                Assert.Contains(Resources.LocalizationStrings.UnsuccesUploadedFormInBackground, app.Output);
                // Only the refused item remains stored.
                Assert.Equal("Valve leak", Description(DataAccess.Instance.GetItems<StatementDataDb>().Single())); // the refused one waits for the next run
            }
            finally { Wizard.Forget(); }
        }

        [Fact]
        public async Task QueuedReportWhosePhotoUploadFailsMidwayWaitsAndLendsNoPhotoToTheNext()
        {
            using var app = new AppHarness();
            try
            {
                await app.SignInAsync();
                var queue = OfflineQueue.SharedInstance;
                queue.FlushQueue();
                // GetTempFileName creates the file, so the first photo exists; the same path with
                // ".gone" added was never created, so the upload stops at the second photo.
                var takenPhoto = System.IO.Path.GetTempFileName();
                System.IO.File.WriteAllText(takenPhoto, "photo");
                var failing = Queued("Valve leak", emergency: false, facility: "1");
                failing.UnuploadedImageUrisList = Newtonsoft.Json.JsonConvert.SerializeObject(new[]
                {
                    new PhotoData { ImageURI = takenPhoto, ImageDataType = Enums.ImageDataType.CAPAImage },
                    new PhotoData { ImageURI = takenPhoto + ".gone" },
                });
                queue.EnqueueEndSession(failing);
                queue.EnqueueEndSession(Queued("Blocked exit", emergency: false, facility: "1"));

                await queue.RunQueueAsync();

                // Only "Blocked exit" is sent, and its PreventativeActionImagesIds is empty, so
                // the CAPA photo of the failed item is not attached to it; the failed item stays
                // queued.
                var sent = app.State.Reports.Single();
                Assert.Equal("Blocked exit", sent.Data["IncidentActivityDescription"].ToString());
                Assert.Empty(sent.Data["PreventativeActionImagesIds"].AsArray());
                Assert.Equal("Valve leak", Description(DataAccess.Instance.GetItems<StatementDataDb>().Single()));
            }
            finally { Wizard.Forget(); }
        }

        // The description of a report still queued.
        static string Description(StatementDataDb item) =>
            Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(item.AnswersData)[StatementProperties.IncidentActivityDescription];

        // A report as the wizard queues it when offline (QuestionNavigationPage.UploadDataAsync).
        static StatementDataDb Queued(string description, bool emergency, string facility)
        {
            var data = new StatementData { FacilityId = facility };
            data.Answers[StatementProperties.IncidentActivityDescription] = description;
            // Emergency mode and the Incident report type are set on the stored item after
            // ToDatabaseModel builds it.
            var item = data.ToDatabaseModel();
            (item.IsEmergencyMode, item.CurrentReportType) = (emergency, (int)Enums.ReportTypeEnumeration.Incident);
            return item;
        }
    }
}
