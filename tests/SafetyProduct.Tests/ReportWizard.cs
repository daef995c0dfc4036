/*
 * Drives the report wizard page in tests by walking its visual tree and tapping or filling the
 * controls a user would. A Wizard wraps an AppHarness, and its public fields choose the answers
 * that vary between reports. AnswerAsync reads which question is shown, answers it in a switch,
 * and then calls NextAsync, which taps the Next/Summary/Submit button and waits until another
 * question view appears. AnswerAllAsync repeats this until the summary, and SubmitAsync finishes
 * the report. The static helpers Devices, SeedStructure and Forget prepare or clear process-wide
 * state: environment variables, saved app states and the shared ReportData object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Pages;
using SafetyProduct.Server;
using SafetyProduct.ViewModels;
using Xamarin.Forms;
using Xunit;
using L = SafetyProduct.Resources.LocalizationStrings;

namespace SafetyProduct.Tests
{
    // Drives QuestionNavigationPage, the code-built report wizard, through the controls it shows.
    public sealed class Wizard
    {
        /// <summary>
        /// The harness whose Shown page and Output text every wait and assertion below rely on.
        /// </summary>
        readonly AppHarness _app;
        /// <summary>
        /// Instances come only from Of or OpenAsync.
        /// </summary>
        Wizard(AppHarness app) { _app = app; }

        // The answers that vary between reports: what happened (injury, vehicle, property, environment, security),
        // whether corrective actions were taken, how many photos to take (and of the corrective actions), and the location at the user's facility.
        public string[] Types = { "Yes", "Yes", "No", "Yes", "No" };
        /// <summary>
        /// Only the value "No" is checked, on the close-call corrective question; any other value
        /// answers Yes and writes a description.
        /// </summary>
        public string Corrective = "Yes";
        /// <summary>
        /// Only zero is tested. Any other value runs the fixed path that adds three photos and
        /// deletes one, so the number itself is not used as a count.
        /// </summary>
        public int Photos = 3;
        public string Place = "Loading Dock";
        /// <summary>
        /// Defaults to 0, so the corrective-photo loop adds nothing unless a test sets it.
        /// </summary>
        public int CorrectivePhotos;
        public bool TrailerPhoto; // a photo of the first vehicle's trailer damage
        /// <summary>
        /// Null never equals a shown question, so the network stays up. Once set, the variable
        /// stays in place until Forget clears it.
        /// </summary>
        public QuestionID? OfflineFrom; // the network drops when this question shows

        /// <summary>
        /// The cast throws if another page is on top, for example once the report has been
        /// submitted.
        /// </summary>
        public QuestionNavigationPage Page => (QuestionNavigationPage)_app.Shown;
        public View Question => Page.ShownQuestionView;
        // The question the page shows (in review its view shows another question than the page's shownQuestion).
        public QuestionID Shown => ((QuestionObject)typeof(CustomControls.Question_Views.QuestionView)
            .GetField("DisplayedQuestion", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Question)).QId;
        /// <summary>
        /// Whichever of the three captions the button carries at the moment matches. First throws
        /// if no visible button has any of them.
        /// </summary>
        public Button NextButton => All<Button>(Page).First(b => b.Text == L.Next || b.Text == L.Summary || b.Text == L.Submit);
        /// <summary>
        /// The live answer dictionary of the statement being edited, not a copy taken when the
        /// property is read.
        /// </summary>
        public Dictionary<string, string> Answers => ReportData.SharedInstance.CurrentStatementData.Answers;

        /// <summary>
        /// Wraps a harness that is already showing the wizard, without signing in again.
        /// </summary>
        public static Wizard Of(AppHarness app) => new Wizard(app);

        /// <summary>
        /// Signs in, runs the command that the caller picks from the home view model, and fails
        /// with the harness output if the wizard page never appears.
        /// </summary>
        public static async Task<Wizard> OpenAsync(AppHarness app, Func<SelectReportPageViewModel, System.Windows.Input.ICommand> tile)
        {
            var home = await app.SignInAsync();
            tile(home).Execute(null);
            Assert.True(await AppHarness.WaitAsync(() => app.Shown is QuestionNavigationPage), app.Output);
            return new Wizard(app);
        }

        // Leaves no report, queue item or device setting behind for the next app started in this process
        // (the app's storage is one file a process, and ReportData one object).
        public static void Forget()
        {
            ((App)Application.Current).ClearAllSavedStates();
            // Resets the shared ReportData object after the app's saved states, so no statement
            // carries over to the next test.
            ReportData.SharedInstance.ClearAllStates();
            // Clearing these variables puts the next app back online, without a GPS position or a
            // picker folder, until Devices or OfflineFrom sets them again.
            foreach (var name in new[] { "SAFETYPRODUCT_PICKER_DIR", "SAFETYPRODUCT_GPS", "SAFETYPRODUCT_OFFLINE" }) Environment.SetEnvironmentVariable(name, null);
        }

        // A structure at the loading dock, for the structural-asset question.
        public static void SeedStructure(State s)
        {
            // The asset below points to this category through AssetCategoryId 5. The
            // structural-asset question finds the asset by its serial prefix "DOCK-1".
            s.AssetCategories.Add(new AssetCategory { Id = 5, Name = "Structures", AssetCategoryTypeId = 5 });
            s.Assets.Add(new Asset { Id = 7, SerialNumber = "DOCK-1", Manufacturer = "Acme", Description = "Loading dock canopy", AssetCategoryId = 5, FacilityId = 1, FacilityLocationId = 12, Modified = DateTime.UtcNow });
        }

        // Opens the report's menu.
        public CustomControls.HamburgerMenuView Menu()
        {
            // Single throws unless exactly one visible menu view is in the page.
            var menu = All<CustomControls.HamburgerMenuView>(Page).Single();
            // A TranslationX of 0 is treated as the menu not yet slid open, so the button whose
            // image file name starts with "hamburger" is tapped. If the menu is already open, it
            // is left alone so a second tap does not close it.
            if (menu.TranslationX == 0) Tap(All<Button>(Page).First(b => (b.ImageSource as FileImageSource)?.File?.StartsWith("hamburger") == true));
            return menu;
        }

        // Opens the report's menu and sets its incognito or emergency switch.
        public async Task SwitchAsync(string name, bool on)
        {
            var menu = Menu();
            // Any name other than the incognito caption selects the emergency row.
            var row = name == L.Incognito ? menu.IncognitoStack : menu.EmergancyStack;
            // Setting IsToggled raises the switch's Toggled handlers just as a user tap would. The
            // 300 ms delay gives them time to finish.
            All<Switch>(row).Single().IsToggled = on;
            await Task.Delay(300);
        }

        // Answers every question up to the summary.
        public async Task AnswerAllAsync()
        {
            // Stops when AnswerAsync returns false. That happens at the summary, but also at any
            // question the switch does not handle, so a later SubmitAsync then fails its summary
            // check.
            while (await AnswerAsync()) { }
        }

        // Taps Submit on the summary and waits for home.
        public async Task SubmitAsync()
        {
            // Submitting is only done from the summary, where NextButton carries the Submit
            // caption.
            Assert.IsType<CustomControls.SummaryView>(Question);
            Tap(NextButton);
            Assert.True(await AppHarness.WaitAsync(() => _app.Shown is Views.SelectReportPage), _app.Output);
        }

        // Taps "Save as draft" in the page's bar.
        public async Task SaveAsDraftAsync()
        {
            // The draft control is a Frame whose content is a label. The property pattern binds
            // the label's text, and Tap fires the frame's tap recognizers.
            Tap(All<Frame>(Page).First(f => f.Content is Label { Text: var text } && text == L.SaveAsDraft));
            await Task.Delay(300);
        }

        /// <summary>
        /// Walks LogicalChildren depth-first and lazily, so each query sees the tree as it is at
        /// that moment. It yields matches in tree order, which is why First and Last pick the top
        /// or bottom control.
        /// </summary>
        public static IEnumerable<T> All<T>(Element root) where T : Element
        {
            foreach (var child in root.LogicalChildren)
            {
                // Skipping an invisible element also skips its whole subtree, so controls inside
                // hidden containers are never found.
                if (child is VisualElement { IsVisible: false }) continue;
                if (child is T t) yield return t;
                foreach (var d in All<T>(child)) yield return d;
            }
        }

        /// <summary>
        /// Searches the whole page, including the bar and menu, and compares trimmed captions
        /// exactly. ButtonStarting searches only the current question and matches by prefix.
        /// </summary>
        public Button Button(string text) => All<Button>(Page).First(b => b.Text?.Trim() == text);
        public Button ButtonStarting(string text) => All<Button>(Question).First(b => b.Text?.Trim().StartsWith(text) == true);
        /// <summary>
        /// Taps the label itself, so it works only where the label carries the tap recognizer.
        /// </summary>
        public void Radio(string text) => Tap(All<Label>(Question).First(l => l.Text == text));
        // Taps the tappable element beside the label that shows the text.
        public void Option(string text)
        {
            // Option is for rows where the recognizer sits on a sibling of the label rather than
            // on the label.
            var label = All<Label>(Question).First(l => l.Text == text);
            // Takes the first visible view under the label's parent, in tree order, that has any
            // gesture recognizer. Tap then fires only its tap recognizers.
            Tap(All<View>(label.Parent).First(v => v.GestureRecognizers.Count > 0));
        }
        /// <summary>
        /// Matches the checkbox's own Text, not a separate label.
        /// </summary>
        public void Check(string text) => Tap(All<CustomControls.Checkbox>(Question).First(c => c.Text == text));

        public static void Tap(Element e)
        {
            // Buttons and image buttons are clicked directly. Any other element is cast to View,
            // so a non-View element throws, and a View without tap recognizers is left untouched.
            if (e is Button b) { b.SendClicked(); return; }
            if (e is ImageButton i) { i.SendClicked(); return; }
            foreach (var g in ((View)e).GestureRecognizers.OfType<TapGestureRecognizer>()) g.SendTapped((View)e);
        }

        /// <summary>
        /// With moves false, it only waits 300 ms, so the caller can check that a validation
        /// refusal kept the same question.
        /// </summary>
        public async Task NextAsync(bool moves = true)
        {
            var before = Question;
            Tap(NextButton);
            // Progress is detected by reference: each question gets its own view object, so a new
            // reference means the page moved on.
            if (moves && !await AppHarness.WaitAsync(() => Question != before)) Assert.Fail($"still on {Shown}\n{_app.Output}");
            else await Task.Delay(300);
        }

        public async Task PickAsync(string name)
        {
            // Waits for a pop-up, then works with its binding context dynamically, because
            // different pickers use different view models.
            Assert.True(await AppHarness.WaitAsync(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any()), "no pop-up\n" + _app.Output);
            dynamic vm = Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Last().BindingContext;
            // Items that have a Value property are matched by their Name; other items are matched
            // by ToString(). Both use a prefix match, so "TRK-7" also matches a longer label.
            object Find() => ((IEnumerable<object>)vm.Items).FirstOrDefault(item =>
                (item.GetType().GetProperty("Value") != null ? (string)((dynamic)item).Name : item.ToString()).StartsWith(name));
            // If the first search finds nothing, the list is widened and searched again. If it is
            // still missing, null is passed to the command.
            if (Find() == null) vm.IsDisplayAll = true; // "view all", beyond the user's business unit
            vm.ItemSelectedCommand.Execute((dynamic)Find());
            // The pop-up must close after the selection; otherwise the test fails with the harness
            // output.
            Assert.True(await AppHarness.WaitAsync(() => !Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any()), "pop-up stays\n" + _app.Output);
        }

        // Taps one answer in each segmented yes/no row of the question, in order.
        public void Segments(params string[] answers)
        {
            // Rows are taken in tree order, one answer per row from the top. Rows beyond the
            // number of answers keep their current state.
            var rows = All<CustomControls.SegmentedIndex>(Question).ToList();
            for (var i = 0; i < answers.Length; i++) Tap(All<Button>(rows[i]).First(b => b.Text == answers[i]));
        }

        /// <summary>
        /// Works on any root, so it is also used on pop-up pages. It matches the placeholder
        /// exactly and throws if no visible input has it.
        /// </summary>
        public static void Fill(Element root, string placeholder, string text) => All<InputView>(root).First(e => e.Placeholder == placeholder).Text = text;

        public async Task PickCountryAsync(string name)
        {
            Assert.True(await AppHarness.WaitAsync(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any()), "no pop-up\n" + _app.Output);
            var vm = (ViewModels.PopupViewModels.ChooseCountryPopupPageViewModel)Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Last().BindingContext;
            // Unlike PickAsync, the country must match its name exactly.
            var country = vm.Countries.First(c => c.CountryName == name);
            country.SelectCountryCommand.Execute(country);
            Assert.True(await AppHarness.WaitAsync(() => !Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopupStack.Any()), "pop-up stays\n" + _app.Output);
        }

        // Takes or picks the next photo of the picker folder and gives it a description; waits until it is uploaded.
        public async Task PhotoAsync(string button, string description, int count)
        {
            // The description is handed to the harness before the tap.
            _app.Answer(description);
            Tap(Button(button));
            // The wait passes only when exactly count photo cells are shown, so callers pass the
            // running total (1, 2, 3), not the number to add.
            Assert.True(await AppHarness.WaitAsync(() => All<Cells.PhotoCell>(Question).Count() == count), _app.Output);
        }

        // The GPS position, and the folder whose files the camera and gallery stand-ins hand out (small PNG files).
        public static string Devices(int photos, string gps = "39.7817,-89.6501")
        {
            Environment.SetEnvironmentVariable("SAFETYPRODUCT_GPS", gps);
            // A new GUID folder on each call keeps runs in the same temp directory from sharing or
            // overwriting photos.
            var dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sp-tests", "photos-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(dir);
            // Writes photo1.png to photoN.png, all with the same content. With photos 0, the
            // folder is created empty.
            for (var i = 1; i <= photos; i++) System.IO.File.WriteAllBytes(System.IO.Path.Combine(dir, $"photo{i}.png"), Content.For("x.png"));
            Environment.SetEnvironmentVariable("SAFETYPRODUCT_PICKER_DIR", dir);
            return dir;
        }

        /// <summary>
        /// The current vehicle's OrderNumber, or 0 when there is none. AnswerAsync uses 0 to answer
        /// for the first vehicle and anything else for a later one.
        /// </summary>
        public int Vehicle => ReportData.SharedInstance.CurrentStatementData.CurrentVehicleData?.OrderNumber ?? 0;

        public void Write(string text) => Entry(e => true, text);
        public void Entry(Func<InputView, bool> which, string text)
        {
            // Fills the first enabled, visible and still empty input. Successive Write calls
            // therefore fill the fields top to bottom, and the order of calls decides which text
            // goes where. It throws once every field is filled.
            var e = All<InputView>(Question).First(x => x.IsEnabled && which(x) && string.IsNullOrEmpty(x.Text));
            e.Text = text;
        }

        // Answers the question shown as a user would; false once the summary is reached.
        public async Task<bool> AnswerAsync()
        {
            // The summary is checked first, so the loop ends there before Shown is read.
            if (Question is CustomControls.SummaryView) return false;
            // Set before the question is answered, so this question's uploads and every later one
            // run with the network down.
            if (Shown == OfflineFrom) Environment.SetEnvironmentVariable("SAFETYPRODUCT_OFFLINE", "1");
            switch (Shown)
            {
                case QuestionID.IncidentDate:
                    // Keeps the date the question already shows.
                    break;
                case QuestionID.IncidentLocation:
                case QuestionID.SuggestionLocation:
                    await NextAsync(false); // a mistake: no location picked yet, so the page stays
                    // The refusal must keep the page on one of the location questions before a
                    // place is picked and a GPS position is added.
                    Assert.Contains(Shown, new[] { QuestionID.IncidentLocation, QuestionID.SuggestionLocation });
                    Tap(Button(Resources.LocalizationStrings.SelectLocation));
                    await PickAsync(Place);
                    Tap(Button(Resources.LocalizationStrings.GetMyGPSLocation));
                    break;
                case QuestionID.Injuries:
                    // Moving on without answers must fail here too. Then each row gets its answer
                    // from Types.
                    await NextAsync(false);
                    Segments(Types);
                    break;
                case QuestionID.SpecificTask:
                    Write("Moving pallets with the forklift");
                    Write("A drum tipped over and splashed my arm");
                    // The record buttons carry emoji prefixes in their captions. The short delay
                    // gives the recording some length before Stop.
                    Tap(Button("🔴 " + Resources.LocalizationStrings.StartUpperCase));
                    await Task.Delay(200);
                    Tap(Button("⬜ " + Resources.LocalizationStrings.StopUpperCase));
                    Assert.True(await AppHarness.WaitAsync(() => _app.Output.Contains($"[Alert] {L.Audio_Recorded}")), _app.Output); // uploaded
                    break;
                case QuestionID.Injury_InjuredPerson:
                    // Opens the person picker from the pre-filled person's button and picks
                    // someone else.
                    Tap(ButtonStarting("Alice Morgan"));
                    await PickAsync("David Chen");
                    break;
                case QuestionID.Injury_InjuryOrIllness:
                    break;
                case QuestionID.Injury_InjuryType:
                    Check("Burn");
                    break;
                case QuestionID.Injury_InjuryCause:
                    Check("Contact with or inhalation of hazardous material");
                    break;
                case QuestionID.Injury_InjuryLocation:
                    // The tap position is in the body view's own coordinates.
                    All<Custom_Rendered.GestureView>(Question).First().SendTapDetected(new Point(200, 95)); // the forehead
                    break;
                case QuestionID.InjuryTorsoLocation:
                    All<Custom_Rendered.GestureView>(Question).First().SendTapDetected(new Point(200, 110)); // the chest
                    break;
                case QuestionID.InjuryLowerBodyLocation:
                    // Left without an answer; the test only passes through it.
                    break;
                case QuestionID.Injury_TreatmentReceived:
                    Check("First aid on site");
                    break;
                case QuestionID.WasHazMatReleased:
                    // The first two empty fields of the question, in tree order.
                    Write("United States");
                    Write("Springfield");
                    // The count is the expected length of the materials list after each save: 1,
                    // then 2.
                    foreach (var (material, count) in new[] { ("Diesel fuel", 1), ("Motor oil", 2) })
                    {
                        Tap(Button(L.AddNewMaterial));
                        Assert.True(await AppHarness.WaitAsync(() => _app.Shown is Legacy.Pages.MaterialAmountPopupPage), _app.Output);
                        var popup = _app.Shown;
                        Fill(popup, L.EnterWhatWasReleased, material);
                        // The amount field is filled only after this button of the same caption is
                        // tapped.
                        Tap(All<Button>(popup).First(b => b.Text == L.AmountReleased));
                        Fill(popup, L.AmountReleased, "20");
                        All<Picker>(popup).First().SelectedIndex = 0;
                        Tap(All<Button>(popup).First(b => b.Text == L.Land));
                        await Task.Delay(300);
                        Tap(All<Button>(popup).First(b => b.Text == L.Save));
                        // Waits both for the pop-up to close back to the wizard and for the new
                        // material to be stored.
                        Assert.True(await AppHarness.WaitAsync(() => _app.Shown is QuestionNavigationPage && ReportData.SharedInstance.CurrentStatementData.MaterialsDataList.Count == count), _app.Output);
                    }
                    // The first image button in the last material row deletes it, leaving one
                    // material.
                    Tap(All<ImageButton>(All<Legacy.Cells.MaterialCell>(Question).Last()).First()); // one too many: removed from its row
                    Assert.True(await AppHarness.WaitAsync(() => ReportData.SharedInstance.CurrentStatementData.MaterialsDataList.Count == 1), _app.Output);
                    break;
                case QuestionID.Hazard_ContactMaterial:
                    Segments("Yes");
                    break;
                case QuestionID.WasHazMatReleaseContained:
                case QuestionID.WasThereAFireOrExplosion:
                    Segments("No");
                    break;
                case QuestionID.WhatContributedToRelease:
                    Check("Overfill");
                    break;
                case QuestionID.EnvDamageDescription:
                    Write("Diesel soaked the gravel next to the dock");
                    break;
                // Case order matters: the guarded case must come before the plain one, so the
                // first vehicle is a company vehicle and later ones are another vehicle.
                case QuestionID.WhatVehicleInvolved when Vehicle == 0:
                    Radio("A company vehicle");
                    Tap(Button(L.SelectCategory));
                    await PickAsync("Vehicles");
                    Tap(Button(L.SelectVehicle));
                    await PickAsync("TRK-7");
                    break;
                case QuestionID.WhatVehicleInvolved:
                    Radio("Another vehicle");
                    Write("Honda");
                    Write("Civic");
                    // The string must be one of the picker's items for the selection to take.
                    All<Picker>(Question).First().SelectedItem = "2019";
                    break;
                case QuestionID.WhoWasDrivingTheVehicle when Vehicle == 0:
                    // The same pattern as the injured person: open the pre-filled person's picker
                    // and choose another driver.
                    Tap(ButtonStarting("Alice Morgan"));
                    await PickAsync("Jamal Brooks");
                    break;
                case QuestionID.WhoWasDrivingTheVehicle:
                    Radio("A third party");
                    // A third party is entered by hand: a name in the driver field and a number in
                    // the phone control.
                    Fill(Question, L.Driver_sName, "Pat Doe");
                    All<CustomControls.ChooseCountryWithPhoneNumberControl>(Question).First().Text = "2025550143";
                    break;
                case QuestionID.DescribeDamageToVehicleQuestion:
                    Write(Vehicle == 0 ? "Dented rear bumper" : "Cracked headlight");
                    break;
                case QuestionID.PhotoOfFrontVehicle:
                case QuestionID.PhotoOfRightVehicle:
                case QuestionID.PhotoOfBackVehicle:
                case QuestionID.PhotoOfLeftVehicle:
                    // "No damage" moves on by itself, so the method returns here instead of
                    // calling NextAsync, which would tap Next on the following question.
                    var shown = Question;
                    Tap(Button(L.NodamageForThisView));
                    Assert.True(await AppHarness.WaitAsync(() => Question != shown), _app.Output);
                    return true;
                case QuestionID.PhotoOfVin:
                case QuestionID.PhotoOfDriversLicence:
                case QuestionID.PhotoOfDriversLicenceBack:
                case QuestionID.PhotoOfInsurance:
                case QuestionID.PhotoOfInsuranceBack:
                    // Declining the photo leaves a description field that is then filled.
                    Tap(Button(L.CantAddPhoto));
                    Fill(Question, L.Description, "The other driver kept the card");
                    break;
                case QuestionID.WasTrailerAttached:
                    Radio("Yes");
                    Tap(Button(L.SelectCategory));
                    await PickAsync("Trailers");
                    Tap(Button(L.SelectVehicle));
                    await PickAsync("TR-3");
                    break;
                case QuestionID.DescribeDamageToTrailer:
                    Write("Scraped side panel");
                    break;
                // The trailer photo is taken only when the test asks for it and only for the first
                // vehicle. The running count is 1.
                case QuestionID.TrailerDamagePhotos when TrailerPhoto && Vehicle == 0:
                    await PhotoAsync(L.Pick_Photo, "Scraped trailer side", 1);
                    break;
                case QuestionID.TrailerDamagePhotos:
                    break;
                case QuestionID.WasVehicleTowed:
                    Radio("No");
                    break;
                case QuestionID.WhatOtherVehicleWasInvolvedCycle:
                    // Yes only while Vehicle is 0, so one more vehicle is described with the
                    // later-vehicle branches, whose No ends the cycle.
                    Radio(Vehicle == 0 ? "Yes" : "No");
                    break;
                case QuestionID.DidThirdPartyReciveACitation:
                case QuestionID.DidEmployeeReciveACitation:
                    Radio("No");
                    break;
                case QuestionID.WeatherConditionsQuestion:
                    Check("Rainy");
                    break;
                case QuestionID.WhatTheTrafficCondition:
                    Radio("Heavy");
                    break;
                case QuestionID.RoadConditions:
                    Check("Slick or wet");
                    break;
                case QuestionID.WhatWasVehicleDoing:
                    Check("Backing up");
                    break;
                case QuestionID.IsTherePoliceReportQuestion:
                    Radio("Yes");
                    Write("PR-2231");
                    Write("Springfield Police");
                    Write("Officer Ruiz");
                    var phone = All<CustomControls.ChooseCountryWithPhoneNumberControl>(Question).First();
                    // The country part of the phone control opens the country pop-up; the number
                    // is set only after it closes.
                    Tap(All<CustomControls.CountrySelectionControl.CountryControl>(phone).First());
                    await PickCountryAsync("Canada");
                    phone.Text = "6135550199";
                    break;
                case QuestionID.WerePassengersOrWitnesses:
                    Radio("Yes");
                    // Each person is a role, a kind and details, then Add. The 700 ms waits let
                    // the list show each added row before the next one is entered.
                    Radio("Witness");
                    Radio("Third party");
                    Write("Sam Green");
                    All<CustomControls.ChooseCountryWithPhoneNumberControl>(Question).First().Text = "2025550101";
                    Tap(Button(L.Add));
                    await Task.Delay(700);
                    Radio("Passenger");
                    Radio("Employee");
                    Tap(Button(L.SelectEmployee));
                    await PickAsync("Brian Lee");
                    Tap(Button(L.Add));
                    await Task.Delay(700);
                    Radio("Witness");
                    Radio("Third party");
                    Write("Chris Lane");
                    All<CustomControls.ChooseCountryWithPhoneNumberControl>(Question).First().Text = "2025550102";
                    Tap(Button(L.Add));
                    await Task.Delay(700);
                    // Deletes the last of the three people, leaving two.
                    Tap(All<ImageButton>(All<Legacy.Cells.PersonInfoCell>(Question).Last()).First()); // one too many: removed from its row
                    await Task.Delay(700);
                    break;
                case QuestionID.StructuralAssets:
                    Tap(Button(L.PleaseSpecify));
                    await PickAsync("DOCK-1");
                    break;
                case QuestionID.InvolvedWorkingSituations:
                    // The options appear only after they load, so the wait must come before Option
                    // looks for them.
                    Assert.True(await AppHarness.WaitAsync(() => All<Label>(Question).Any(l => l.Text == "Driving")), _app.Output);
                    Option("Driving");
                    Option("Lifting or carrying");
                    break;
                case QuestionID.ContributionOptions:
                    Assert.True(await AppHarness.WaitAsync(() => All<Label>(Question).Any(l => l.Text == "Rushing")), _app.Output);
                    Option("Rushing");
                    break;
                case QuestionID.IncidentContributor:
                    Check("Equipment or tools");
                    break;
                case QuestionID.WereDrugsOrAlcohol:
                    Segments("No");
                    break;
                case QuestionID.SIFTypeIncident:
                    Radio(L.PotentialSIF);
                    break;
                case QuestionID.Photos when Photos == 0:
                    break;
                case QuestionID.Photos:
                    // Takes, picks, then takes photos with running counts 1, 2, 3. The last
                    // photo's delete button then brings the list back to two.
                    await PhotoAsync(L.TakePhoto, "Pallet on the floor", 1);
                    await PhotoAsync(L.Pick_Photo, "Diesel on the gravel", 2);
                    await PhotoAsync(L.TakePhoto, "Blurry", 3);
                    Tap(All<ImageButton>(All<Cells.PhotoCell>(Question).Last()).First());
                    Assert.True(await AppHarness.WaitAsync(() => All<Cells.PhotoCell>(Question).Count() == 2), _app.Output);
                    break;
                // Ordered before the plain case so that "No" skips the description the Yes branch
                // writes.
                case QuestionID.CloseCallCorrectiveActions when Corrective == "No":
                    Segments("No");
                    break;
                case QuestionID.CloseCallCorrectiveActions:
                case QuestionID.ObservationCorrectiveActions:
                    Segments("Yes");
                    Write("Moved the drums onto a spill pallet");
                    break;
                case QuestionID.CloseCallCorrectiveActionsPhotos:
                case QuestionID.ObservationCorrectiveActionsPhotos:
                    // Counts run 1 to CorrectivePhotos. With the default of 0, nothing is added.
                    for (var i = 1; i <= CorrectivePhotos; i++) await PhotoAsync(L.Pick_Photo, "Spill pallet in place", i);
                    break;
                case QuestionID.Security_WhoWhatInvolved:
                    Check("Company assets");
                    break;
                case QuestionID.Security_SecurityType:
                    Check("Vandalism");
                    break;
                case QuestionID.FuturePrevention:
                    Write("Lock the yard gate at night");
                    break;
                case QuestionID.SpecificContractorInvolved:
                    // A contractor needs the company from the picker, then a person's name and a
                    // phone number.
                    Radio("Yes, a contractor");
                    Tap(Button(L.SelectContractor));
                    await PickAsync("Bright Electric");
                    Fill(Question, L.PersonInvolved, "Ray Volt");
                    All<CustomControls.ChooseCountryWithPhoneNumberControl>(Question).First().Text = "2025550188";
                    break;
                case QuestionID.ObservationType:
                    Radio("At-risk behavior");
                    break;
                case QuestionID.ObservationCompanyTags:
                    Check("Forklift traffic");
                    Check("PPE");
                    break;
                case QuestionID.ImproveWorkplace:
                    Write("Add a mirror at the blind corner");
                    break;
                case QuestionID.SIFTypeObservation:
                    Radio(L.PotentialSIF);
                    break;
                default:
                    // An unknown question returns false without tapping Next, which ends
                    // AnswerAllAsync on that question.
                    return false;
            }
            // Every handled case except the vehicle photo views ends by moving to the next
            // question and reporting that there is more to answer.
            await NextAsync();
            return true;
        }

    }
}
