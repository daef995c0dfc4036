/*
 * Holds the single shared state of the report wizard used for incident, close-call and observation
 * reports. It keeps the answers, photos and lookup lists of the report being filled in, plus a
 * localized question list loaded from an embedded JSON resource. Handlers attached to each
 * question's ExecuteOnAnswer event add question IDs to SkipQuestions or remove them, which drives
 * NextQuestion and PreviousQuestion. Answers go into CurrentStatementData, and standard ones are
 * also recorded in changesToUpload. Callers get the instance through SharedInstance and must call
 * one of the PrepareForNew methods before navigating or answering, because those create
 * CurrentStatementData, AllQuestions and SkipQuestions.
 */
using Prism.Ioc;
using SafetyProduct.Contracts.Data;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Enums;
using SafetyProduct.Legacy.Data.Model;
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;
using SafetyProduct.Models.DomainModels.Observations;
using SafetyProduct.Models.RemoteModels.General;
using SafetyProduct.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Data.Audit
{
    /// <summary>
    /// The private constructor means the only instance is the one created lazily by SharedInstance.
    /// That is why code in this class reaches the same object whether it goes through
    /// SharedInstance, instance or this.
    /// </summary>
    public class ReportData
    {
        /// <summary>
        /// Resolved once in the constructor from the application's container. It supplies the
        /// user's language code and the feature switches that decide which questions start out
        /// skipped.
        /// </summary>
        private readonly ISettingsManager _settings;

        #region Properties

        /// <summary>
        /// Returns true only when the current report is an Incident and the InjuryExists answer
        /// parses as a boolean true. For other report types, a missing answer or a value such as
        /// "yes" that bool.TryParse rejects, it returns false.
        /// </summary>
        public bool IsInjuryExists
        {
            get
            {
                bool result = false;
                if (SharedInstance.CurrentReportType != ReportTypeEnumeration.Incident) return result;

                // A failed bool.TryParse leaves result false, so an unparseable stored answer
                // counts as no injury rather than throwing.
                if (CurrentStatementData.Answers.TryGetValue(StatementProperties.InjuryExists, out string answer))
                {
                    bool.TryParse(answer, out result);
                    return result;
                }

                return result;
            }
        }

        // List of questions that have been hidden for any reason
        public List<QuestionID> SkipQuestions;
        /// <summary>
        /// Questions shown on the review screen. Setting ReviewMode replaces this with an empty
        /// list, and AddToSkipList and RemoveFromSkipList keep it in step with the skip list while
        /// ReviewMode is on.
        /// </summary>
        public List<QuestionObject> ReviewQuestions;
        /// <summary>
        /// Answers waiting to be sent, keyed by answer key. Each SetQuestionAnswer call overwrites
        /// the earlier entry for its key, so only the latest value per key is kept. The
        /// PrepareForNew methods replace it with an empty dictionary.
        /// </summary>
        private Dictionary<string, string> changesToUpload;

        public long SelectedFacilityId { get; set; } //Used to hold Id of current selected facility, this gets changed when location which user has chosen on first step page.
        /// <summary>
        /// Reset to 0 only by PrepareForNewCloseCallReport in this class. The other PrepareForNew
        /// methods leave it unchanged.
        /// </summary>
        public int FacilitiesLocationId { get; set; }

        private List<EmployeeResponse> _employeeList;
        /// <summary>
        /// The setter sorts the incoming employees by FullName and stores a new list, so the getter
        /// always returns them in alphabetical order. Later changes to the caller's list do not
        /// show up here.
        /// </summary>
        public List<EmployeeResponse> EmployeeList
        {
            get => _employeeList;
            set => _employeeList = value.OrderBy(e => e.FullName).ToList();
        }

        private List<LocationResponse> _locationList;
        /// <summary>
        /// Exposes the stored list without the facility filter that LocationList applies.
        /// </summary>
        public List<LocationResponse> AllLocationList { get => _locationList; }
        public List<LocationResponse> LocationList
        {
            get
            {//Depends on which facility user has selected, if condition is true, will return complete list, else it will return the list which is according to facility
                // A SelectedFacilityId of 0 means no facility is chosen yet, so every location is
                // returned, including those of other facilities.
                if (SelectedFacilityId == 0) return _locationList;
                // Otherwise only locations whose FacilityID matches the selected facility are
                // returned, as a new list. A null backing list yields null.
                return _locationList?.Where(t => t.FacilityID == SelectedFacilityId)
                    ?.AsParallel()
                    ?.ToList();
            }
            set
            {
                // Collects the "Other" entries: names equal to either the English or the localized
                // word for Other, ignoring case, or entries flagged IsOther. For example, given
                // [Other, Dock, Yard], this picks [Other].
                List<LocationResponse> locationsWithOther = value.ToList().Where(lcation => lcation.Name.ToLowerInvariant() == LocalizationStrings.OtherInEnglish.ToLowerInvariant() || lcation.Name.ToLowerInvariant() == LocalizationStrings.Other.ToLowerInvariant() || lcation.IsOther == true).ToList();

                // Removes those same entries from the caller's list in place and then appends
                // them. [Other, Dock, Yard] becomes [Dock, Yard, Other], so the "Other" choices
                // always sort to the end. The passed list itself is mutated and then stored.
                value.RemoveAll(location => location.Name.ToLowerInvariant() == LocalizationStrings.OtherInEnglish.ToLowerInvariant() || location.Name.ToLowerInvariant() == LocalizationStrings.Other.ToLowerInvariant() || location.IsOther == true);
                value.AddRange(locationsWithOther);
                _locationList = value;
            }
        }
        public List<IncidentUnitModel> IncidentUnits { get; set; } //Incident Unit Type IDs - the values are the Domain Type Ids
        public List<ContractorResponse> ContractorList { get; set; }
        public List<FacilityResponse> UserFacilities { get; set; }
        public List<WorkTypeRm> WorkTypeList { get; set; }

        /// <summary>
        /// Set by each PrepareForNew method. WasObservationCorrectiveVerification switches on it to
        /// decide which corrective-action photo question and prevention question to show.
        /// </summary>
        public ReportTypeEnumeration CurrentReportType { get; set; }
        /// <summary>
        /// Replaced with a fresh StatementData by each PrepareForNew method. Almost every method
        /// here reads or writes its Answers dictionary, so it must be set before answers are stored
        /// or verification handlers run.
        /// </summary>
        public StatementData CurrentStatementData { get; set; }
        /// <summary>
        /// The ordered, localized question list rebuilt by
        /// ResetQuestionListWithCurrentUserLanguage. Navigation works on array indexes into it, and
        /// FindQuestion falls back to its first element.
        /// </summary>
        public QuestionObject[] AllQuestions { get; set; }
        public bool EmergencyMode { get; set; }
        public bool HasSentEmergency { get; set; }
        public AuditForm SavedAuditForm { get; set; }
        public bool IncognitoMode { get; set; }
        public string AudioRecordingFilepath { get; set; }
        public string AudioRecordingBase64 { get; set; }
        public string AudioRecordingType { get; set; }
        public List<PhotoData> PhotoURLs { get; set; }
        public List<PhotoData> CAPAPhotoURLs { get; set; }
        public List<PhotoData> EmployeeCitationURLs { get; set; }
        public List<PhotoData> ThirdPartyCitationURLs { get; set; }

        public List<InjuryArea> SelectedInjuryAreas { get; set; }

        private bool _reviewMode;

        /// <summary>
        /// Every assignment, true or false, also discards the current ReviewQuestions list. Callers
        /// that switch review mode on must therefore fill ReviewQuestions afterwards.
        /// </summary>
        public bool ReviewMode
        {
            get => _reviewMode;
            set
            {//Resetting the review mode here, since the Prepare for new.. has to be called
                _reviewMode = value;// on that page, but for this purpose i have added this logic in one place.
                // Because the only writes to _reviewMode go through this setter, ReviewQuestions
                // is non-null whenever ReviewMode is true. RemoveFromSkipList relies on this
                // without a null check.
                ReviewQuestions = new List<QuestionObject>();
            }
        }

        public List<AssetModelRmt> AssetsList { get; set; }
        public List<AssetCategoryModelRmt> AssetCategoriesList { get; set; }
        public List<UnitsResponse> UnitsList { get; set; }
        public List<SafetyProduct.Models.DomainModels.Audit.AnswerTypeModel> AnswerTypesList { get; set; }
        public bool ShouldAddNewMotorVehicle { get; set; }
        public bool IsUserIDsEnabled { get; set; }
        public bool IsContractorReportingEnabled { get; set; }
        public bool IsWasPreventativeactions { get; set; }
        public bool IsUserWorkingOnAuditPage { get; set; } //To specifically track audit related items inside the app

        /// <summary>
        /// 0 for a report that does not come from a draft. Otherwise the PrepareForNew methods copy
        /// in the draft's ID.
        /// </summary>
        public long ReportDraftId { get; set; }
        #endregion

        /// <summary>
        /// _settings is always null at this point, so the check always resolves ISettingsManager.
        /// The cast requires Application.Current to be the App type, which exposes the Prism
        /// container.
        /// </summary>
        private ReportData()
        {
            if (_settings is null)
                _settings = (Application.Current as App).Container.Resolve<ISettingsManager>();
        }

        /// <summary>
        /// Motor-vehicle cycled questions are stored per vehicle, so they are read from the current
        /// vehicle's answers. All other keys come from the statement-level Answers dictionary.
        /// </summary>
        public string GetStatementDataAnswer(string key, SpecialQuestionType specialQuestionType = SpecialQuestionType.None)
        {
            if (specialQuestionType == SpecialQuestionType.MotorVehicleCycledQuestion)
            {
                return GetVehicleDataAnswer(key);
            }

            // TryGetValue sets value to null when the key is absent, so callers get null rather
            // than an exception for unanswered questions.
            CurrentStatementData.Answers.TryGetValue(key, out string value);

            return value;
        }

        /// <summary>
        /// Reads from CurrentStatementData.CurrentVehicleData, which MotorVehicleVerification
        /// creates when the first vehicle is needed. The lookup uses the exact key.
        /// </summary>
        public string GetVehicleDataAnswer(string key)
        {
            CurrentStatementData.CurrentVehicleData.Answers.TryGetValue(key, out string value);

            return value;
        }

        /// <summary>
        /// Replaces or inserts an answer on the current vehicle. Removing an existing key before
        /// Add keeps Dictionary.Add from throwing on a duplicate.
        /// </summary>
        public void SetVehicleDataAnswer(string key, string value)
        {
            var answers = CurrentStatementData.CurrentVehicleData.Answers;

            // The lowercase variant is also checked, but the Remove that follows uses the exact
            // key as given.
            if (answers.ContainsKey(key) || answers.ContainsKey(key.ToLowerInvariant()))
            {
                CurrentStatementData.CurrentVehicleData.Answers.Remove(key);
            }

            CurrentStatementData.CurrentVehicleData.Answers.Add(key, value);
        }

        /// <summary>
        /// Maps the user's language code to the embedded resource name of the matching question
        /// file. Unknown codes, and English, fall through to the default file.
        /// </summary>
        private string GetQuestionFileWithLanguage()
        {
            var returnValue = "SafetyProduct.Files.Questions.json";

            // UsersLanguageCode is an int, so each enum member is cast for comparison. A code that
            // matches no case lands in the default branch.
            switch (_settings.UsersLanguageCode)
            {
                case (int)SafetyProductSupportedLanguages.Spanish:
                    returnValue = "SafetyProduct.Files.Questions_esus.json";
                    break;
                case (int)SafetyProductSupportedLanguages.French:
                    returnValue = "SafetyProduct.Files.Questions_frca.json";
                    break;
                case (int)SafetyProductSupportedLanguages.German:
                    returnValue = "SafetyProduct.Files.Questions_dede.json";
                    break;
                case (int)SafetyProductSupportedLanguages.Russian:
                    returnValue = "SafetyProduct.Files.Questions_ruru.json";
                    break;
                case (int)SafetyProductSupportedLanguages.Chinese:
                    returnValue = "SafetyProduct.Files.Questions_zhHans.json";
                    break;
                case (int)SafetyProductSupportedLanguages.Italian:
                    returnValue = "SafetyProduct.Files.Questions_itit.json";
                    break;
                case (int)SafetyProductSupportedLanguages.Portuguese:
                    returnValue = "SafetyProduct.Files.Questions_ptpt.json";
                    break;
                case (int)SafetyProductSupportedLanguages.Vietnamese:
                    returnValue = "SafetyProduct.Files.Questions_vivn.json";
                    break;
                default:
                    returnValue = "SafetyProduct.Files.Questions.json";
                    break;
            }

            //Fetch questions according to the users chosen language.
            return returnValue;
        }

        #region Singleton

        /// <summary>
        /// Backing field for the lazily created singleton. Other methods in this class use it
        /// directly, which works because SharedInstance has created it before any instance method
        /// can run.
        /// </summary>
        private static ReportData instance;

        /// <summary>
        /// Creates the instance on first access and reuses it afterwards. The collections set here
        /// are the ones needed before any report starts. CurrentStatementData, AllQuestions and the
        /// lookup lists stay null until a PrepareForNew method or the caller sets them.
        /// </summary>
        public static ReportData SharedInstance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ReportData
                    {
                        changesToUpload = new Dictionary<string, string>(),
                        SkipQuestions = new List<QuestionID>(),
                        PhotoURLs = new List<PhotoData>(),
                        CAPAPhotoURLs = new List<PhotoData>(),
                        EmployeeCitationURLs = new List<PhotoData>(),
                        ThirdPartyCitationURLs = new List<PhotoData>()
                    };
                }

                return instance;
            }
        }

        /// <summary>
        /// Reloads AllQuestions from the embedded JSON file for the user's language. It then
        /// attaches verification handlers to each question and sets each question's answer keys.
        /// Each call produces new QuestionObject instances, so handlers from an earlier load are
        /// not carried over. Earlier references to questions become stale.
        /// </summary>
        public void ResetQuestionListWithCurrentUserLanguage()
        {
            var jsonString = string.Empty;
            var filename = GetQuestionFileWithLanguage();
            var assembly = typeof(ReportData).GetTypeInfo().Assembly;
            // GetManifestResourceStream returns null when no embedded resource has that name. In
            // that case the StreamReader constructor throws ArgumentNullException, so every file
            // name in GetQuestionFileWithLanguage must exist as an embedded resource in this
            // assembly.
            using (var stream = assembly.GetManifestResourceStream(filename))

            using (var reader = new StreamReader(stream))
            {
                jsonString = reader.ReadToEnd();
            }

            instance.AllQuestions = null;
            // The file is expected to be a JSON array of question objects, in the order they are
            // asked. Array position is what NextQuestion and PreviousQuestion step through.
            instance.AllQuestions = Newtonsoft.Json.JsonConvert.DeserializeObject<QuestionObject[]>(jsonString);

            //assign verification
            foreach (QuestionObject question in instance.AllQuestions)
                instance.AssignVerification(question);

            //Link SIF specific answer keys linked to corresponding questions
            instance.LinkQuestionsToAnswers();
        }

        #endregion

        /// <summary>
        /// Resets the feature switches, draft ID, audio fields and the incognito and emergency
        /// flags. Statement data, photos, questions and the skip list are left as they are; those
        /// are rebuilt by the PrepareForNew methods.
        /// </summary>
        public void ClearAllStates()
        {
            ShouldAddNewMotorVehicle = false;
            IsUserIDsEnabled = false;
            IsContractorReportingEnabled = false;
            IsWasPreventativeactions = false;
            IsUserWorkingOnAuditPage = false;
            ReportDraftId = 0;
            AudioRecordingBase64 = null;
            // The file path is reset to an empty string here, while the PrepareForNew methods
            // reset it to null.
            AudioRecordingFilepath = string.Empty;
            IncognitoMode = false;
            EmergencyMode = false;
        }

        /// <summary>
        /// jsonIds is a JSON array of integer photo IDs, for example "[3,7]". For each ID, the
        /// first image in AllImageData with that ID is removed. IDs with no matching image are
        /// ignored, and a null or empty string does nothing.
        /// </summary>
        public void RemovePhotoCollectionFromAllImages(string jsonIds)
        {
            if (string.IsNullOrEmpty(jsonIds)) return;

            var ids = Newtonsoft.Json.JsonConvert.DeserializeObject<List<int>>(jsonIds);

            foreach (int itemId in ids)
            {
                // Only the first match per ID is removed, so if AllImageData held two photos with
                // ID 3, one would remain.
                var photo = SharedInstance.CurrentStatementData.AllImageData.FirstOrDefault(p => p.ID == itemId);

                if (photo != null)
                    SharedInstance.CurrentStatementData.AllImageData.Remove(photo);
            }
        }

        /// <summary>
        /// Resolves a JSON array of photo IDs into the matching PhotoData objects from
        /// AllImageData, in the order the IDs are listed. For "[7,3,9]" where only 3 and 7 exist,
        /// it returns [photo 7, photo 3]. It always returns a list, empty for null or empty input.
        /// </summary>
        public List<PhotoData> GetPhotoDataCollection(string jsonIds)
        {
            var photos = new List<PhotoData>();

            if (string.IsNullOrEmpty(jsonIds)) return photos;

            var ids = Newtonsoft.Json.JsonConvert.DeserializeObject<List<int>>(jsonIds);

            // The JSON literal "null" deserializes to a null list. Returning early here gives an
            // empty result instead of failing in the loop.
            if (ids == null) return photos;

            // A repeated ID in the input adds the same PhotoData object again, so "[3,3]" yields
            // two references to photo 3.
            foreach (int itemId in ids)
            {
                var photo = SharedInstance.CurrentStatementData.AllImageData.FirstOrDefault(p => p.ID == itemId);

                if (photo != null)
                    photos.Add(photo);
            }

            return photos;
        }

        #region Static Methods

        /// <summary>
        /// Looks up a value in the application's persistent Properties dictionary. Returns null
        /// when the key is missing, so callers cannot tell a missing key from a stored null.
        /// </summary>
        public static object GetStoredData(string key)
        {
            if (Application.Current.Properties.ContainsKey(key))
            {
                return Application.Current.Properties[key];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the value into Application.Current.Properties and starts saving the properties to
        /// disk. An existing key is removed and re-added so that the in-memory value replaces
        /// whatever was there.
        /// </summary>
        public static void SaveDataToStorage(string key, object data)
        {
            //Always want what is currently stored in memory to override anything on disk
            if (Application.Current.Properties.ContainsKey(key))
            {
                Application.Current.Properties.Remove(key);
                Application.Current.Properties.Add(key, data);
            }
            else
            {
                Application.Current.Properties.Add(key, data);
            }
            // The returned task is not awaited, so this method returns before the save to disk has
            // completed.
            Application.Current.SavePropertiesAsync();
        }


        #endregion
        /// <summary>
        /// Returns true if a previous question exists, or if went beyond question 1, returns false, in-case of questions which are in skip-list,
        /// this method moves the index to the previous question.
        /// </summary>
        /// <param name="currentQuestion"></param>
        /// <returns></returns>
        public QuestionResult PreviousQuestion(QuestionObject currentQuestion, string answer = "")
        {
            // Walks backwards from the current question to the nearest one not in SkipQuestions.
            // The optional answer argument is not used.
            var returnValue = new QuestionResult();

            // IndexOf compares references, so currentQuestion must be an element of the current
            // AllQuestions array. A question object from before the last reload is not found.
            int i = Array.IndexOf(AllQuestions, currentQuestion);

            // An unknown current question restarts the wizard at the first question. Next is
            // reported as available and Previous as not, whatever the skip list says.
            if (i == -1)
            {
                returnValue.DoesNextQuestionExist = true;
                returnValue.DoesPreviousQuestionExist = false;
                returnValue.Question = AllQuestions[0];
                return returnValue;
            }

            // Pre-decrement starts at the question before the current one. With SkipQuestions
            // holding the IDs at indexes 3 and 4, moving back from index 5 lands on index 2. If
            // every earlier question is skipped, i ends at -1 and Question stays unset.
            for (; --i >= 0;)
            {
                QuestionObject question = AllQuestions[i];

                if (!SkipQuestions.Contains(question.QId))
                {
                    returnValue.Question = question;
                    break;
                }
            }

            // Both flags are computed from the index where the search stopped, so they describe
            // the neighbours of the returned question. For example, landing on index 2 checks 3
            // onward for Next and 1 downward for Previous.
            returnValue.DoesNextQuestionExist = NextQuestionExists(i);
            returnValue.DoesPreviousQuestionExist = PreviousQuestionExists(i);

            return returnValue;

        }

        /// <summary>
        /// Returns true if a next question exists, or if went beyond LAST question, returns false, in-case of questions which are in skip-list,
        /// this method moves the index to the next question.
        /// </summary>
        /// <param name="currentQuestion"></param>
        /// <returns></returns>
        public QuestionResult NextQuestion(QuestionObject currentQuestion, string answer = "")
        {
            // Mirror of PreviousQuestion, walking forward to the nearest question not in
            // SkipQuestions. The optional answer argument is not used.
            var returnValue = new QuestionResult();

            int i = Array.IndexOf(AllQuestions, currentQuestion);

            if (i == -1)
            {
                returnValue.DoesNextQuestionExist = true;
                returnValue.DoesPreviousQuestionExist = false;
                returnValue.Question = AllQuestions[0];
                return returnValue;
            }

            // Pre-increment starts at the question after the current one. If every later question
            // is skipped, i ends at AllQuestions.Length and Question stays unset. In that case
            // NextQuestionExists reports false and PreviousQuestionExists searches back from the
            // end of the array.
            for (; ++i < AllQuestions.Length;)
            {
                QuestionObject question = AllQuestions[i];

                if (!SkipQuestions.Contains(question.QId))
                {
                    returnValue.Question = question;
                    break;
                }
            }

            returnValue.DoesNextQuestionExist = NextQuestionExists(i);
            returnValue.DoesPreviousQuestionExist = PreviousQuestionExists(i);

            return returnValue;
        }

        /// <summary>
        /// Scans forward from startIndex, excluding startIndex itself, and returns true at the
        /// first question not in SkipQuestions. A startIndex at or beyond the last index returns
        /// false without looking at anything.
        /// </summary>
        public bool NextQuestionExists(int startIndex)
        {
            int i = startIndex;
            var nextQuestionExists = false;

            while (++i < AllQuestions.Length)
            {
                if (!SkipQuestions.Contains(AllQuestions[i].QId))
                {
                    nextQuestionExists = true;
                    break;
                }
            }

            return nextQuestionExists;
        }

        /// <summary>
        /// Scans backward from startIndex, excluding startIndex itself, for any question not in
        /// SkipQuestions. For startIndex 0 or below it returns false.
        /// </summary>
        public bool PreviousQuestionExists(int startIndex)
        {
            int i = startIndex;
            var previousQuestionExists = false;

            while (--i >= 0)
            {
                if (!SkipQuestions.Contains(AllQuestions[i].QId))
                {
                    previousQuestionExists = true;
                    break;
                }
            }

            return previousQuestionExists;
        }

        /// <summary>
        /// Overload that takes the special question type before the upload flag and forwards to the
        /// main SetQuestionAnswer with the arguments reordered.
        /// </summary>
        public void SetQuestionAnswer(string questionKey, string newAnswer, SpecialQuestionType specialType, bool nonStandardUpload = false) => SetQuestionAnswer(questionKey, newAnswer, nonStandardUpload, specialType);

        /// <summary>
        /// Stores an answer for the current report. Standard answers go into
        /// CurrentStatementData.Answers and are also recorded in changesToUpload unless
        /// nonStandardUpload is true. Motor-vehicle cycled answers go only to the current vehicle.
        /// </summary>
        public void SetQuestionAnswer(string questionKey, string newAnswer, bool nonStandardUpload = false, SpecialQuestionType specialQuestionType = SpecialQuestionType.None)
        {
            // Vehicle answers return here, before the upload bookkeeping, so they never enter
            // changesToUpload.
            if (specialQuestionType == SpecialQuestionType.MotorVehicleCycledQuestion)
            {
                SetVehicleDataAnswer(questionKey, newAnswer);
                return;
            }

            // The presence check accepts either the exact key or its lowercase form, but the
            // Remove that follows uses the exact key.
            if (CurrentStatementData.Answers.ContainsKey(questionKey.ToLowerInvariant()) || CurrentStatementData.Answers.ContainsKey(questionKey))
            {
                CurrentStatementData.Answers.Remove(questionKey);
                CurrentStatementData.Answers.Add(questionKey, newAnswer);
                // Remove followed by Add gives overwrite semantics. Dictionary.Remove returns
                // false instead of throwing when the key is absent.
                if (!nonStandardUpload)
                {
                    changesToUpload.Remove(questionKey);
                    changesToUpload.Add(questionKey, newAnswer);
                }
            }
            else
            {
                // Inserting through instance reaches the same object as this, since only one
                // ReportData is ever constructed.
                instance.CurrentStatementData.Answers.Add(questionKey, newAnswer);
                if (!nonStandardUpload)
                {
                    changesToUpload.Remove(questionKey);
                    changesToUpload.Add(questionKey, newAnswer);
                }

            }
        }

        /// <summary>
        /// Starts a blank Incident report, or one resumed from a draft, which supplies the draft ID
        /// and stored audio. The steps run in an order that later ones depend on; see the comments
        /// below.
        /// </summary>
        public void PrepareForNewIncidentReport(SafetyProduct.Models.ReportDraftViewModel report = null)
        {
            ReportDraftId = report == null ? 0 : report.ID;
            SelectedFacilityId = 0;
            CurrentReportType = ReportTypeEnumeration.Incident;
            // A fresh StatementData must exist before DeleteAndResetPhotos, which assigns its
            // AllImageData, and before anything reads answers.
            CurrentStatementData = new StatementData();
            SelectedInjuryAreas = new List<InjuryArea>();
            ReviewMode = false;
            // Clearing pending changes here means only answers given for this report are uploaded.
            changesToUpload = new Dictionary<string, string>();
            // Reloading questions gives new QuestionObject instances, each with its verification
            // handler and answer keys, and picks up any change in the user's language.
            ResetQuestionListWithCurrentUserLanguage();
            // Persists the previous report's PhotoURLs and then starts empty photo lists for this
            // report.
            DeleteAndResetPhotos();

            //Reset audio properties
            AudioRecordingFilepath = null;
            // A draft carries its recording as Base64. When the draft has no Audio, the
            // null-conditional access leaves this null.
            AudioRecordingBase64 = report == null ? null : report.ParsedDraftInfo.Audio?.ContentAsBase64;

            // Runs last so that the report-specific skip list replaces whatever the previous
            // report left behind. The verification handlers then reopen questions as answers come
            // in.
            SkipQuestionsForIncident();
        }

        /// <summary>
        /// Same sequence as PrepareForNewIncidentReport, but for a close-call report. It also
        /// resets FacilitiesLocationId and uses the close-call skip list.
        /// </summary>
        public void PrepareForNewCloseCallReport(SafetyProduct.Models.ReportDraftViewModel report = null)
        {
            ReportDraftId = report == null ? 0 : report.ID;
            SelectedFacilityId = 0;
            // Only this PrepareForNew method clears FacilitiesLocationId; the incident and
            // observation versions keep the previous value.
            FacilitiesLocationId = 0;
            CurrentReportType = ReportTypeEnumeration.CloseCall;
            CurrentStatementData = new StatementData();
            SelectedInjuryAreas = new List<InjuryArea>();
            ReviewMode = false;
            changesToUpload = new Dictionary<string, string>();
            ResetQuestionListWithCurrentUserLanguage();
            DeleteAndResetPhotos();

            //Reset audio properties
            AudioRecordingFilepath = null;
            AudioRecordingBase64 = report == null ? null : report.ParsedDraftInfo.Audio?.ContentAsBase64;
            SkipQuestionsForCloseCall();
        }

        // When new report is created, clear the Photo data
        private void DeleteAndResetPhotos()
        {
            // The outgoing PhotoURLs list is handed to DataAccess for saving before it is
            // replaced. EmployeeCitationURLs and ThirdPartyCitationURLs are not reset here.
            DataAccess.Instance.SaveItems(PhotoURLs);
            PhotoURLs = new List<PhotoData>();
            CAPAPhotoURLs = new List<PhotoData>();
            // Replaces the image list on the current statement, so it has to run after
            // CurrentStatementData has been set for the new report.
            SharedInstance.CurrentStatementData.AllImageData = new List<PhotoData>();
        }

        /// <summary>
        /// Prepares an Observation report. Unlike the other two, it fills in the incident date with
        /// the current time, because the date question is skipped for this report type.
        /// </summary>
        public void PrepareForNewMakeUsBetterReport(SafetyProduct.Models.ReportDraftViewModel report = null)
        {
            ReportDraftId = report == null ? 0 : report.ID;
            SelectedFacilityId = 0;
            CurrentReportType = ReportTypeEnumeration.Observation;
            CurrentStatementData = new StatementData();
            SelectedInjuryAreas = new List<InjuryArea>();
            ReviewMode = false;
            changesToUpload = new Dictionary<string, string>();
            ResetQuestionListWithCurrentUserLanguage();

            //emulates Q1 date setting
            DateTime now = DateTime.Now;
            // The format gives local time with an offset, for example a value ending in " -05:00".
            // InvariantCulture keeps the digits and separators independent of the device locale.
            string utcDateTime = now.ToString("yyyy-MM-ddTHH:mm:ss zzz", CultureInfo.InvariantCulture);
            // SetQuestionAnswer runs after changesToUpload has been recreated, so the date is
            // recorded as a change to upload.
            SetQuestionAnswer(StatementProperties.IncidentDate, utcDateTime);

            // Runs after the date is set. It only touches photo lists and does not affect answers.
            DeleteAndResetPhotos();

            //Reset audio properties
            AudioRecordingFilepath = null;
            AudioRecordingBase64 = report == null ? null : report.ParsedDraftInfo.Audio?.ContentAsBase64;
            SkipQuestionsForMakeUsBetter();
        }

        /// <summary>
        /// Returns the first question with the given ID. When no question has that ID it returns
        /// the first question in the list rather than null, so callers always get an object back.
        /// </summary>
        public QuestionObject FindQuestion(QuestionID id)
        {
            foreach (var q in AllQuestions)
            {
                if (q.QId == id)
                {
                    return q;
                }
            }
            // This fallback requires AllQuestions to be non-empty; with an empty array the index
            // access throws.
            return instance.AllQuestions[0];
        }

        #region SkipQuestions

        /// <summary>
        /// Builds the starting skip list for an Incident report: the follow-up questions that stay
        /// hidden until an answer's verification handler reopens them, plus questions for other
        /// report types. Two more questions are added depending on settings.
        /// </summary>
        private void SkipQuestionsForIncident()
        {
            // Assigning a new list drops every skip added or removed during the previous report.
            SkipQuestions = new List<QuestionID>
                {
                QuestionID.Injury_InjuredPerson,
                QuestionID.Injury_InjuryOrIllness,
                QuestionID.Injury_InjuryType,
                QuestionID.Injury_InjuryCause,
                QuestionID.Injury_InjuryLocation,
                QuestionID.Injury_TreatmentReceived,
                QuestionID.Injury_IllnessType,
                QuestionID.Property_PropertyOwner,
                QuestionID.Property_ItemDamaged,
                QuestionID.Property_DamageExtent,
                QuestionID.Hazard_ContactMaterial,
                QuestionID.Security_SecurityType,
                QuestionID.ImproveWorkplace,
                QuestionID.Property_WorkDisruption,
                QuestionID.SuggestionLocation,
                QuestionID.Security_WhoWhatInvolved,
                QuestionID.EnvironmentDamage,
                QuestionID.PropertyDamage,
                QuestionID.SecurityThreat,
                QuestionID.PropertyItemDamagedCustomer,
                QuestionID.PropertyItemDamagedThirdParty,
                QuestionID.ObservationType,

                QuestionID.MaterialRunOff,
                QuestionID.WasHazMatReleased,
                QuestionID.WasHazMatReleaseContained,
                QuestionID.DidHazMatEnterWater,
                QuestionID.HazMatNearestCountryCity,
                QuestionID.WasThereAFireOrExplosion,
                QuestionID.EnvDamageDescription,

                QuestionID.MotorVehicle,
                QuestionID.WhatVehicleInvolved,
                QuestionID.WhoWasDrivingTheVehicle,
                QuestionID.DescribeDamageToVehicleQuestion,
                QuestionID.PhotoOfFrontVehicle,
                QuestionID.PhotoOfRightVehicle,
                QuestionID.PhotoOfBackVehicle,
                QuestionID.PhotoOfLeftVehicle,
                QuestionID.PhotoOfVin,
                QuestionID.PhotoOfDriversLicence,
                QuestionID.PhotoOfInsurance,
                QuestionID.PhotoOfInsuranceBack,
                QuestionID.PhotoOfDriversLicenceBack,
                QuestionID.WasTrailerAttached,
                QuestionID.DescribeDamageToTrailer,
                QuestionID.WasVehicleTowed,
                QuestionID.TrailerDamagePhotos,
                QuestionID.WhatOtherVehicleWasInvolvedCycle,
                QuestionID.WeatherConditionsQuestion,
                QuestionID.WhatTheTrafficCondition,
                QuestionID.IsTherePoliceReportQuestion,
                QuestionID.RoadConditions,
                QuestionID.WhatWasVehicleDoing,
                QuestionID.DidEmployeeReciveACitation,
                QuestionID.DidThirdPartyReciveACitation,
                QuestionID.WerePassengersOrWitnesses,
                QuestionID.ObservationCompanyTags,
                QuestionID.SpecificContractorInvolved,
                QuestionID.ObservationCorrectiveActions,
                QuestionID.ObservationCorrectiveActionsPhotos,
                QuestionID.CloseCallCorrectiveActionsPhotos,

                QuestionID.FuturePrevention,
                QuestionID.InjuryTorsoLocation,
                QuestionID.InjuryLowerBodyLocation,
                QuestionID.DamagedAsset,
                QuestionID.DescribeDamagedProperty,
                QuestionID.SIFTypeObservation,
                QuestionID.WhatContributedToRelease
            };

            // StructuralAssets stays visible only when the structural asset feature is on.
            // IncidentLocationVerification can remove it again from the skip list in review mode.
            if (!_settings.IsStructuralAssetEnabled && !SkipQuestions.Contains(QuestionID.StructuralAssets))
                SkipQuestions.Add(QuestionID.StructuralAssets);

            // The SIF question for incidents is hidden when the SIF flag setting is off. The
            // Contains check keeps IDs unique in the list.
            if (!_settings.IsSIFReportFlagEnabled && !SkipQuestions.Contains(QuestionID.SIFTypeIncident))
                SkipQuestions.Add(QuestionID.SIFTypeIncident);
        }

        /// <summary>
        /// Starting skip list for close-call reports. Besides the follow-ups it also hides the
        /// top-level injury, property, security and environmental questions, so their verification
        /// handlers never run for this report type.
        /// </summary>
        private void SkipQuestionsForCloseCall()
        {
            SkipQuestions = new List<QuestionID>
                {
                    QuestionID.Injuries,
                    QuestionID.PropertyDamage,
                    QuestionID.SecurityThreat,
                    QuestionID.EnvironmentDamage,
                    QuestionID.ImproveWorkplace,
                    QuestionID.Injury_InjuredPerson,
                    QuestionID.Injury_InjuryOrIllness,
                    QuestionID.Injury_InjuryType,
                    QuestionID.Injury_InjuryCause,
                    QuestionID.Injury_InjuryLocation,
                    QuestionID.Injury_TreatmentReceived,
                    QuestionID.Injury_IllnessType,
                    QuestionID.Property_PropertyOwner,
                    QuestionID.Property_ItemDamaged,
                    QuestionID.Property_DamageExtent,
                    QuestionID.Property_WorkDisruption,
                    QuestionID.Hazard_ContactMaterial,
                    QuestionID.Security_SecurityType,
                    QuestionID.SuggestionLocation,
                    QuestionID.Security_WhoWhatInvolved,
                    QuestionID.PropertyItemDamagedCustomer,
                    QuestionID.PropertyItemDamagedThirdParty,
                    QuestionID.ObservationType,
                    QuestionID.MaterialRunOff,
                    QuestionID.WasHazMatReleased,
                    QuestionID.WasHazMatReleaseContained,
                    QuestionID.DidHazMatEnterWater,
                    QuestionID.WhatContributedToRelease,

                    QuestionID.HazMatNearestCountryCity,
                    QuestionID.WasThereAFireOrExplosion,
                    QuestionID.EnvDamageDescription,

                    QuestionID.MotorVehicle,
                    QuestionID.WhatVehicleInvolved,
                    QuestionID.WhoWasDrivingTheVehicle,
                    QuestionID.DescribeDamageToVehicleQuestion,
                    QuestionID.PhotoOfFrontVehicle,
                    QuestionID.PhotoOfRightVehicle,
                    QuestionID.PhotoOfBackVehicle,
                    QuestionID.PhotoOfLeftVehicle,
                    QuestionID.PhotoOfVin,
                    QuestionID.PhotoOfDriversLicence,
                    QuestionID.PhotoOfInsurance,
                    QuestionID.PhotoOfInsuranceBack,
                    QuestionID.PhotoOfDriversLicenceBack,
                    QuestionID.WasTrailerAttached,
                    QuestionID.DescribeDamageToTrailer,
                    QuestionID.WasVehicleTowed,
                    QuestionID.TrailerDamagePhotos,
                    QuestionID.WhatOtherVehicleWasInvolvedCycle,
                    QuestionID.WeatherConditionsQuestion,
                    QuestionID.WhatTheTrafficCondition,
                    QuestionID.IsTherePoliceReportQuestion,
                    QuestionID.RoadConditions,
                    QuestionID.WhatWasVehicleDoing,
                    QuestionID.DidEmployeeReciveACitation,
                    QuestionID.DidThirdPartyReciveACitation,
                    QuestionID.WerePassengersOrWitnesses,
                    QuestionID.ObservationCompanyTags,
                    QuestionID.ObservationCorrectiveActions,
                    QuestionID.ObservationCorrectiveActionsPhotos,
                    QuestionID.CloseCallCorrectiveActionsPhotos,

                    QuestionID.FuturePrevention,
                    QuestionID.InjuryTorsoLocation,
                    QuestionID.InjuryLowerBodyLocation,
                    QuestionID.DamagedAsset,
                    QuestionID.DescribeDamagedProperty,
                    QuestionID.SIFTypeObservation
                };

            // Depends on IsContractorReportingEnabled having been set on the shared instance
            // before the report is prepared. If it is false, the specific-contractor question is
            // hidden.
            if (!SharedInstance.IsContractorReportingEnabled && !SkipQuestions.Contains(QuestionID.SpecificContractorInvolved))
                SkipQuestions.Add(QuestionID.SpecificContractorInvolved);

            if (!_settings.IsStructuralAssetEnabled && !SkipQuestions.Contains(QuestionID.StructuralAssets))
                SkipQuestions.Add(QuestionID.StructuralAssets);

            if (!_settings.IsSIFReportFlagEnabled && !SkipQuestions.Contains(QuestionID.SIFTypeIncident))
                SkipQuestions.Add(QuestionID.SIFTypeIncident);
        }

        /// <summary>
        /// Starting skip list for observation reports. It hides the incident date and location
        /// questions, the incident classification questions and the vehicle questions, and then
        /// adds more depending on company tags and settings.
        /// </summary>
        private void SkipQuestionsForMakeUsBetter()
        {
            SkipQuestions = new List<QuestionID>
                {
                    QuestionID.IncidentDate,
                    QuestionID.IncidentLocation,
                    QuestionID.Injuries,
                    QuestionID.PropertyDamage,
                    QuestionID.SecurityThreat,
                    QuestionID.EnvironmentDamage,
                    QuestionID.SpecificTask,
                    QuestionID.Injury_InjuredPerson,
                    QuestionID.Injury_InjuryOrIllness,
                    QuestionID.Injury_InjuryType,
                    QuestionID.Injury_InjuryCause,
                    QuestionID.Injury_InjuryLocation,
                    QuestionID.Injury_TreatmentReceived,
                    QuestionID.Injury_IllnessType,
                    QuestionID.Property_PropertyOwner,
                    QuestionID.Property_ItemDamaged,
                    QuestionID.Property_DamageExtent,
                    QuestionID.Property_WorkDisruption,
                    QuestionID.Hazard_ContactMaterial,
                    QuestionID.Security_SecurityType,
                    QuestionID.IncidentContributor,
                    QuestionID.Security_WhoWhatInvolved,
                    QuestionID.FuturePrevention,

                    QuestionID.WereDrugsOrAlcohol,
                    QuestionID.PropertyItemDamagedCustomer,
                    QuestionID.PropertyItemDamagedThirdParty,

                    QuestionID.MaterialRunOff,
                    QuestionID.WasHazMatReleaseContained,
                    QuestionID.DidHazMatEnterWater,
                     QuestionID.WasHazMatReleased,
                   QuestionID.WhatContributedToRelease,

                    QuestionID.HazMatNearestCountryCity,
                    QuestionID.WasThereAFireOrExplosion,
                    QuestionID.EnvDamageDescription,

                    QuestionID.MotorVehicle,
                    QuestionID.WhatVehicleInvolved,
                    QuestionID.WhoWasDrivingTheVehicle,
                    QuestionID.DescribeDamageToVehicleQuestion,
                    QuestionID.PhotoOfFrontVehicle,
                    QuestionID.PhotoOfRightVehicle,
                    QuestionID.PhotoOfBackVehicle,
                    QuestionID.PhotoOfLeftVehicle,
                    QuestionID.PhotoOfVin,
                    QuestionID.PhotoOfDriversLicence,
                    QuestionID.PhotoOfInsurance,
                    QuestionID.WasTrailerAttached,
                    QuestionID.DescribeDamageToTrailer,
                    QuestionID.WasVehicleTowed,
                    QuestionID.TrailerDamagePhotos,
                    QuestionID.WhatOtherVehicleWasInvolvedCycle,
                    QuestionID.PhotoOfInsuranceBack,
                    QuestionID.PhotoOfDriversLicenceBack,
                    QuestionID.WeatherConditionsQuestion,
                    QuestionID.WhatTheTrafficCondition,
                    QuestionID.IsTherePoliceReportQuestion,
                    QuestionID.RoadConditions,
                    QuestionID.WhatWasVehicleDoing,
                    QuestionID.DidEmployeeReciveACitation,
                    QuestionID.DidThirdPartyReciveACitation,
                    QuestionID.WerePassengersOrWitnesses,
                    QuestionID.ObservationCorrectiveActionsPhotos,
                    QuestionID.CloseCallCorrectiveActions,
                    QuestionID.CloseCallCorrectiveActionsPhotos,
                    QuestionID.InjuryTorsoLocation,
                    QuestionID.InjuryLowerBodyLocation,
                    QuestionID.DamagedAsset,
                    QuestionID.DescribeDamagedProperty,
                    QuestionID.SIFTypeIncident,
                    QuestionID.InvolvedWorkingSituations,
                    QuestionID.ContributionOptions
            };

            // The company-tags question is hidden when no tags are loaded, whether the list is
            // null or empty. ObservationTagsBUVerification later re-evaluates this per business
            // unit when the location is answered.
            if ((SafetyProduct.Models.DomainModels.Observations.TagsSingletone.GetInstance().TagsModelsList is null || SafetyProduct.Models.DomainModels.Observations.TagsSingletone.GetInstance().TagsModelsList.Count == 0) && !SkipQuestions.Contains(QuestionID.ObservationCompanyTags))
                SkipQuestions.Add(QuestionID.ObservationCompanyTags);

            if (!SharedInstance.IsContractorReportingEnabled && !SkipQuestions.Contains(QuestionID.SpecificContractorInvolved))
                SkipQuestions.Add(QuestionID.SpecificContractorInvolved);

            if (!_settings.IsStructuralAssetEnabled && !SkipQuestions.Contains(QuestionID.StructuralAssets))
                SkipQuestions.Add(QuestionID.StructuralAssets);

            // Observations check the observation-specific SIF question, whereas the incident and
            // close-call lists check SIFTypeIncident.
            if (!_settings.IsSIFReportFlagEnabled && !SkipQuestions.Contains(QuestionID.SIFTypeObservation))
                SkipQuestions.Add(QuestionID.SIFTypeObservation);
        }

        /// <summary>
        /// Adds any unecessary(in-case of a high-level report) questions to the skip list, one by one.
        /// </summary>
        /// <param name="qID"></param>
        public void AddToSkipList(QuestionID qID)
        {
            // Avoids duplicate IDs, so one RemoveFromSkipList call fully unhides a question. In
            // review mode the question is also taken off ReviewQuestions so the review screen
            // stops showing it.
            if (!SkipQuestions.Contains(qID))
                SkipQuestions.Add(qID);

            if (ReviewMode)
            {
                // Both the list and its entries are null-checked; only the first question with the
                // ID is removed.
                var questionObject = ReviewQuestions?.FirstOrDefault(q => q != null && q.QId == qID);
                if (questionObject != null)
                    ReviewQuestions.Remove(questionObject);
            }
        }

        /// <summary>
        /// Removes any unecessary(in-case of a high-level report) questions to the skip list, one by one.
        /// </summary>
        /// <param name="qID"></param>
        public void RemoveFromSkipList(QuestionID qID)
        {
            // RemoveAll removes every occurrence of the ID, which also tolerates duplicates added
            // directly to the public list.
            SkipQuestions.RemoveAll(q => q == qID);

            // In review mode a newly unskipped question is appended to ReviewQuestions when it is
            // not already there. It goes at the end, not in its position in AllQuestions.
            if (ReviewMode && ReviewQuestions.FirstOrDefault(q => q != null && q.QId == qID) == null)
            {
                var questionObject = AllQuestions.FirstOrDefault(q => q.QId == qID);

                // An ID with no matching question in AllQuestions is removed from the skip list
                // but not added to the review list.
                if (questionObject is null) return;

                ReviewQuestions.Add(questionObject);
            }
        }

        /// <summary>
        /// if do not need any verification in your question  just insertstatement question.ExecuteOnAnswer += (p) => { };
        /// </summary>
        /// <param name="question"></param>
        private void AssignVerification(QuestionObject question)
        {
            // Chooses the handler for each question by its ID. Several handlers also call
            // CheckForOSHAQuestions after their own skip-list changes.
            switch (question.QId)
            {
                case QuestionID.WhoWasDrivingTheVehicle:
                    question.ExecuteOnAnswer -= (p) => DriverLicenseCheck();
                    question.ExecuteOnAnswer += (p) => DriverLicenseCheck();
                    break;
                case QuestionID.IncidentDate:
                    question.ExecuteOnAnswer += (p) => CheckForOSHAQuestions();
                    break;
                case QuestionID.Injuries:
                case QuestionID.Hazard_ContactMaterial:
                    question.ExecuteOnAnswer += (p) =>
                    {
                        InjuriesVerification(p);
                        CheckForOSHAQuestions();
                    };
                    break;

                case QuestionID.Injury_InjuryOrIllness:
                    question.ExecuteOnAnswer += (p) => InjuryOrIllnessVerification(p);
                    break;

                case QuestionID.PropertyDamage:
                    question.ExecuteOnAnswer += (p) =>
                    {
                        PropertyDamageVerification(p);
                        CheckForOSHAQuestions();
                    };
                    break;

                case QuestionID.SecurityThreat:
                    question.ExecuteOnAnswer += (p) =>
                    {
                        SecurityThreatVerification(p);
                        CheckForOSHAQuestions();
                    };
                    break;

                case QuestionID.EnvironmentDamage:
                    question.ExecuteOnAnswer += (p) =>
                    {
                        EnvironmentalDamageVerification(p);
                        CheckForOSHAQuestions();
                    };
                    break;
                case QuestionID.MotorVehicle:
                    question.ExecuteOnAnswer += (p) =>
                    {
                        MotorVehicleVerification(p);
                        CheckForOSHAQuestions();
                    };
                    break;
                case QuestionID.WasHazMatReleased:
                    // A method group produces equal delegates, so this -= removes any earlier
                    // subscription of the same method before += adds it. The handler ends up
                    // attached once.
                    question.ExecuteOnAnswer -= WasHazMatReleasedVerification;
                    question.ExecuteOnAnswer += WasHazMatReleasedVerification;
                    break;
                case QuestionID.DamagedAsset:
                    question.ExecuteOnAnswer -= (p) => PropertyDamagedAssetVerification(p);
                    question.ExecuteOnAnswer += (p) => PropertyDamagedAssetVerification(p);
                    break;
                case QuestionID.Property_PropertyOwner:
                    question.ExecuteOnAnswer += (p) => PropertyOwnerVerification(p);
                    break;
                case QuestionID.WhatVehicleInvolved:
                    question.ExecuteOnAnswer += WhatVehicleInvolvedVerification;
                    break;
                case QuestionID.WasTrailerAttached:
                    question.ExecuteOnAnswer -= TrailerAttachedVerification;
                    question.ExecuteOnAnswer += TrailerAttachedVerification;
                    break;
                case QuestionID.ObservationCorrectiveActions:
                case QuestionID.CloseCallCorrectiveActions:
                    question.ExecuteOnAnswer -= WasObservationCorrectiveVerification;
                    question.ExecuteOnAnswer += WasObservationCorrectiveVerification;
                    break;
                case QuestionID.SuggestionLocation:
                    question.ExecuteOnAnswer -= ObservationTagsBUVerification;
                    question.ExecuteOnAnswer += ObservationTagsBUVerification;
                    break;
                case QuestionID.IncidentLocation:
                    question.ExecuteOnAnswer -= IncidentLocationVerification;
                    question.ExecuteOnAnswer += IncidentLocationVerification;
                    break;
                default:
                    // Questions without special logic get an empty handler, so every loaded
                    // question's ExecuteOnAnswer has at least one subscriber.
                    question.ExecuteOnAnswer += (p) => { };
                    break;
            }
        }

        //If user goes back to edit location in review mode, remove structural asset from the skip list
        private void IncidentLocationVerification(Page page)
        {
            AddStructuralAssetEditMode();
        }

        /// <summary>
        /// Unhides StructuralAssets only when the feature is enabled and the report is in review
        /// mode. Outside review mode it does nothing.
        /// </summary>
        private void AddStructuralAssetEditMode()
        {
            if (_settings.IsStructuralAssetEnabled && SharedInstance.ReviewMode)
                SharedInstance.RemoveFromSkipList(QuestionID.StructuralAssets);
        }

        /// <summary>
        /// Runs when the observation location is answered. It decides whether the company-tags
        /// question applies to the business unit of the chosen facility, then applies the same
        /// structural-asset rule as IncidentLocationVerification.
        /// </summary>
        private void ObservationTagsBUVerification(Page obj)
        {
            // Finds the business unit of the facility stored in the statement. It falls back to 0
            // when facilities are not loaded, no facility matches, or the facility has no business
            // unit.
            int bUId = SharedInstance.UserFacilities?.FirstOrDefault(f => f?.FacilityId == SharedInstance.CurrentStatementData?.FacilityId)?.BusinessUnitId ?? 0;

            // When the tag list is null, the null-conditional chain gives null, which is not equal
            // to 0, so the else branch unhides the question. It is hidden only when tags are
            // loaded and none lists this business unit.
            if (TagsSingletone.GetInstance().TagsModelsList?.Where(tag => tag != null && tag.BusinessUnits != null && tag.BusinessUnits.Contains(bUId)).ToList()?.Count == 0)
                SharedInstance.AddToSkipList(QuestionID.ObservationCompanyTags);
            else
                SharedInstance.RemoveFromSkipList(QuestionID.ObservationCompanyTags);

            AddStructuralAssetEditMode();
        }

        /// <summary>
        /// First hides all three "item damaged" questions. It then unhides only the third-party one
        /// when the damaged-asset answer is "Other", ignoring case.
        /// </summary>
        private void PropertyDamagedAssetVerification(Page p)
        {
            SharedInstance.AddToSkipList(QuestionID.Property_ItemDamaged);
            SharedInstance.AddToSkipList(QuestionID.PropertyItemDamagedCustomer);
            SharedInstance.AddToSkipList(QuestionID.PropertyItemDamagedThirdParty);

            CurrentStatementData.Answers.TryGetValue(StatementProperties.WhatWasDamaged, out string whatWasDamaged);

            // The comparison uses the name that EnumHelper.ToName gives WhatWasDamaged.Other.
            // ToLower on both sides makes it case-insensitive under the current culture.
            if (whatWasDamaged?.ToLower() == SafetyProduct.Enums.EnumHelper.ToName(SafetyProduct.Enums.WhatWasDamaged.Other).ToLower())
                SharedInstance.RemoveFromSkipList(QuestionID.PropertyItemDamagedThirdParty);
        }

        /// <summary>
        /// Reacts to the corrective-actions answer, which observation and close-call reports share.
        /// It shows the matching photo question and decides whether the future-prevention text
        /// question is still asked.
        /// </summary>
        private void WasObservationCorrectiveVerification(Page obj)
        {
            // A missing answer leaves was null and the decision stays IDontKnow. A stored value
            // that is not a YesNoDecisionEnumeration member name makes Enum.Parse throw.
            CurrentStatementData.Answers.TryGetValue(StatementProperties.WerePreventativeActionsTaken, out string was);

            var answerPreventativeActions = YesNoDecisionEnumeration.IDontKnow;

            if (was != null)
                answerPreventativeActions = (YesNoDecisionEnumeration)Enum.Parse(typeof(YesNoDecisionEnumeration), was);

            if (answerPreventativeActions == YesNoDecisionEnumeration.Yes)
            {
                //The preventative actions question is shared between close call and observation report, so skip / remove from skiplist accordingly
                switch (CurrentReportType)
                {
                    case ReportTypeEnumeration.Incident:
                    case ReportTypeEnumeration.CloseCall:

                        var answers = SharedInstance?.CurrentStatementData?.Answers;

                        // When actions were taken, a prevention text entered earlier in review
                        // mode is discarded, because FuturePrevention is skipped just below.
                        if (SharedInstance.ReviewMode && answers != null && answers.ContainsKey(StatementProperties.IncidentPreventionText))
                        {
                            answers.Remove(StatementProperties.IncidentPreventionText);
                        }

                        SharedInstance.RemoveFromSkipList(QuestionID.CloseCallCorrectiveActionsPhotos);
                        SharedInstance.AddToSkipList(QuestionID.FuturePrevention);
                        break;
                    case ReportTypeEnumeration.Observation:
                        SharedInstance.RemoveFromSkipList(QuestionID.ObservationCorrectiveActionsPhotos);
                        break;
                }
            }
            else
            {
                //The corrective actions question is shared between close call and observation report, so skip / remove from skiplist accordingly
                switch (CurrentReportType)
                {
                    case ReportTypeEnumeration.Incident:
                    case ReportTypeEnumeration.CloseCall:
                        SharedInstance.AddToSkipList(QuestionID.CloseCallCorrectiveActionsPhotos);
                        SharedInstance.RemoveFromSkipList(QuestionID.FuturePrevention);
                        break;
                    case ReportTypeEnumeration.Observation:
                        SharedInstance.AddToSkipList(QuestionID.ObservationCorrectiveActionsPhotos);
                        // Setting ReviewMode also empties ReviewQuestions, so answering anything
                        // other than Yes here on an observation leaves review mode with an empty
                        // review list.
                        SharedInstance.ReviewMode = false;
                        break;
                }
            }
        }

        /// <summary>
        /// Applies only when the motor-vehicle question is answered Yes. Licence photos are
        /// requested when a third party or a contractor drove the current vehicle, and hidden
        /// otherwise.
        /// </summary>
        private void DriverLicenseCheck()
        {
            // Compares with StatementProperties.Yes exactly, so any other value, including a
            // missing answer, leaves the skip list untouched.
            if (GetStatementDataAnswer(StatementProperties.IsMotorVehicleAccident) != StatementProperties.Yes) return;

            CurrentStatementData.CurrentVehicleData.Answers.TryGetValue(StatementProperties.MotorVehicleStatementProperties.ThirdPartyWasDriving, out string thirdPartyDriving);
            CurrentStatementData.CurrentVehicleData.Answers.TryGetValue(StatementProperties.MotorVehicleStatementProperties.ContractorWasDriving, out string contractorWasDriving);

            // The driver flags are stored as the strings "True" and "False". The comparison is
            // case-sensitive, so only the exact string "True" counts.
            if (thirdPartyDriving == "True" || contractorWasDriving == "True")
            {
                RemoveFromSkipList(QuestionID.PhotoOfDriversLicence);
                RemoveFromSkipList(QuestionID.PhotoOfDriversLicenceBack);
                return;
            }

            // Reached only when neither flag equals "True". This branch therefore always hides
            // both licence photo questions.
            if (thirdPartyDriving != "True" && contractorWasDriving != "True")
            {
                AddToSkipList(QuestionID.PhotoOfDriversLicence);
                AddToSkipList(QuestionID.PhotoOfDriversLicenceBack);
            }
        }

        /// <summary>
        /// Shows the trailer damage description and photos only when the current vehicle's trailer
        /// answer is the text "Yes", as given by YesNoDecisionEnumeration.Yes.ToString(). Any other
        /// value, including a missing one, hides them.
        /// </summary>
        private void TrailerAttachedVerification(Page obj)
        {
            if (GetVehicleDataAnswer(StatementProperties.MotorVehicleStatementProperties.WasTrailerAttached) == YesNoDecisionEnumeration.Yes.ToString())
            {
                RemoveFromSkipList(QuestionID.DescribeDamageToTrailer);
                RemoveFromSkipList(QuestionID.TrailerDamagePhotos);
                return;
            }

            AddToSkipList(QuestionID.DescribeDamageToTrailer);
            AddToSkipList(QuestionID.TrailerDamagePhotos);
        }

        /// <summary>
        /// Reads the five top-level classification answers (property, injury, environmental,
        /// security, motor vehicle) and converts each to a YesNoDecisionEnumeration. A missing
        /// answer becomes IDontKnow.
        /// </summary>
        private void CheckForOSHAQuestions()
        {
            var answerKeys = new List<string>
                {
                    StatementProperties.IsPropertyDamage,
                    StatementProperties.IsInjury,
                    StatementProperties.IsEnvironmentalDamage,
                    StatementProperties.IsSecurityThreat,
                    StatementProperties.IsMotorVehicleAccident
                };

            var answer = string.Empty;
            var dict = new Dictionary<string, YesNoDecisionEnumeration>();

            // Each key appears once in answerKeys, so the Add calls cannot collide.
            foreach (var answerKey in answerKeys)
            {
                if (CurrentStatementData.Answers.TryGetValue(answerKey, out answer))
                {
                    dict.Add(answerKey, answer.AsYesNoDecision());
                }
                else
                {
                    dict.Add(answerKey, YesNoDecisionEnumeration.IDontKnow);
                }
            }
        }

        /// <summary>
        /// Driven by the IsHazMatSpilled answer. Yes unhides the five release follow-up questions,
        /// and any other value hides them again along with the contact-material question.
        /// </summary>
        private void WasHazMatReleasedVerification(Page page)
        {
            if (GetStatementDataAnswer(StatementProperties.IsHazMatSpilled) == StatementProperties.Yes)
            {
                SharedInstance.RemoveFromSkipList(QuestionID.DidHazMatEnterWater);
                SharedInstance.RemoveFromSkipList(QuestionID.WasHazMatReleaseContained);
                SharedInstance.RemoveFromSkipList(QuestionID.HazMatNearestCountryCity);
                SharedInstance.RemoveFromSkipList(QuestionID.EnvDamageDescription);
                SharedInstance.RemoveFromSkipList(QuestionID.WhatContributedToRelease);
            }
            else
            {
                SharedInstance.AddToSkipList(QuestionID.DidHazMatEnterWater);
                SharedInstance.AddToSkipList(QuestionID.WasHazMatReleaseContained);
                SharedInstance.AddToSkipList(QuestionID.HazMatNearestCountryCity);
                SharedInstance.AddToSkipList(QuestionID.EnvDamageDescription);
                SharedInstance.AddToSkipList(QuestionID.WhatContributedToRelease);
                // Only the "not released" branch touches Hazard_ContactMaterial; the "released"
                // branch leaves it as it is.
                SharedInstance.AddToSkipList(QuestionID.Hazard_ContactMaterial);
            }
        }

        /// <summary>
        /// Opens the vehicle section when the motor-vehicle answer is Yes and closes all of it
        /// otherwise. The photo, trailer, tow and licence questions that this branch does not
        /// unhide are decided later by WhatVehicleInvolvedVerification, TrailerAttachedVerification
        /// and DriverLicenseCheck.
        /// </summary>
        private void MotorVehicleVerification(Page page)
        {
            if (GetStatementDataAnswer(StatementProperties.IsMotorVehicleAccident) == StatementProperties.Yes)
            {

                // Makes sure a current vehicle exists before any vehicle question reads or writes
                // CurrentVehicleData. An existing list is kept, so answering Yes again does not
                // add a second vehicle.
                if (CurrentStatementData.VehicleDataList.Count == 0)
                {
                    CurrentStatementData.CurrentVehicleData = new MotorVehicleStatementDataModel();
                    CurrentStatementData.VehicleDataList.Add(CurrentStatementData.CurrentVehicleData);
                }
                #region Remove from skiplist
                // Unhides the 16 core vehicle questions. VIN, insurance, licence, trailer and tow
                // questions stay hidden until the vehicle type and driver are known.
                RemoveFromSkipList(QuestionID.WhatVehicleInvolved);
                RemoveFromSkipList(QuestionID.WhoWasDrivingTheVehicle);
                RemoveFromSkipList(QuestionID.WeatherConditionsQuestion);
                RemoveFromSkipList(QuestionID.WhatWasVehicleDoing);
                RemoveFromSkipList(QuestionID.RoadConditions);
                RemoveFromSkipList(QuestionID.WhatTheTrafficCondition);
                RemoveFromSkipList(QuestionID.IsTherePoliceReportQuestion);
                RemoveFromSkipList(QuestionID.DescribeDamageToVehicleQuestion);
                RemoveFromSkipList(QuestionID.PhotoOfFrontVehicle);
                RemoveFromSkipList(QuestionID.PhotoOfBackVehicle);
                RemoveFromSkipList(QuestionID.PhotoOfLeftVehicle);
                RemoveFromSkipList(QuestionID.PhotoOfRightVehicle);
                RemoveFromSkipList(QuestionID.WhatOtherVehicleWasInvolvedCycle);
                RemoveFromSkipList(QuestionID.DidThirdPartyReciveACitation);
                RemoveFromSkipList(QuestionID.DidEmployeeReciveACitation);
                RemoveFromSkipList(QuestionID.WerePassengersOrWitnesses);
                #endregion
            }
            else
            {
                #region Add to skiplist
                // Hides all 25 vehicle-related questions, including those opened by the later
                // vehicle handlers, so a No removes the whole section. The vehicle data already
                // entered is left in place.
                AddToSkipList(QuestionID.WhatWasVehicleDoing);
                AddToSkipList(QuestionID.RoadConditions);
                AddToSkipList(QuestionID.WeatherConditionsQuestion);
                AddToSkipList(QuestionID.WhatTheTrafficCondition);
                AddToSkipList(QuestionID.IsTherePoliceReportQuestion);
                AddToSkipList(QuestionID.WhatVehicleInvolved);
                AddToSkipList(QuestionID.WhoWasDrivingTheVehicle);
                AddToSkipList(QuestionID.DescribeDamageToVehicleQuestion);
                AddToSkipList(QuestionID.PhotoOfFrontVehicle);
                AddToSkipList(QuestionID.PhotoOfBackVehicle);
                AddToSkipList(QuestionID.PhotoOfLeftVehicle);
                AddToSkipList(QuestionID.PhotoOfRightVehicle);
                AddToSkipList(QuestionID.WhatOtherVehicleWasInvolvedCycle);
                AddToSkipList(QuestionID.DidThirdPartyReciveACitation);
                AddToSkipList(QuestionID.DidEmployeeReciveACitation);
                AddToSkipList(QuestionID.WerePassengersOrWitnesses);
                AddToSkipList(QuestionID.WasTrailerAttached);
                AddToSkipList(QuestionID.DescribeDamageToTrailer);
                AddToSkipList(QuestionID.TrailerDamagePhotos);
                AddToSkipList(QuestionID.WasVehicleTowed);
                AddToSkipList(QuestionID.PhotoOfVin);
                AddToSkipList(QuestionID.PhotoOfInsurance);
                AddToSkipList(QuestionID.PhotoOfInsuranceBack);
                AddToSkipList(QuestionID.PhotoOfDriversLicence);
                AddToSkipList(QuestionID.PhotoOfDriversLicenceBack);
                #endregion
            }
        }

        /// <summary>
        /// Reads whether the current vehicle belongs to the company and switches between document
        /// photos for an outside vehicle and trailer and tow questions for a company vehicle.
        /// </summary>
        private void WhatVehicleInvolvedVerification(Page obj)
        {
            var isSelfCompanyInvolved = GetStatementDataAnswer(StatementProperties.MotorVehicleStatementProperties.IsCompanyVehicle, SpecialQuestionType.MotorVehicleCycledQuestion);
            var isMotorVehicleSelected = GetStatementDataAnswer(StatementProperties.IsMotorVehicleAccident) == StatementProperties.Yes;

            // Does nothing unless the company-vehicle answer parses as a boolean and the
            // motor-vehicle question is Yes, so an unanswered vehicle type changes nothing.
            if (!bool.TryParse(isSelfCompanyInvolved, out bool isSelfCompanyInvolvedBool) || !isMotorVehicleSelected)
                return;

            // For a company vehicle, the VIN, insurance and licence photos are hidden and the
            // trailer and tow questions are shown.
            if (isSelfCompanyInvolvedBool)
            {
                AddToSkipList(QuestionID.PhotoOfVin);
                AddToSkipList(QuestionID.PhotoOfInsurance);
                AddToSkipList(QuestionID.PhotoOfInsuranceBack);
                AddToSkipList(QuestionID.PhotoOfDriversLicence);
                AddToSkipList(QuestionID.PhotoOfDriversLicenceBack);
                RemoveFromSkipList(QuestionID.WasTrailerAttached);
                RemoveFromSkipList(QuestionID.WasVehicleTowed);
            }
            else
            {
                // For an outside vehicle, VIN and insurance photos are shown. Licence photos are
                // not unhidden here; DriverLicenseCheck decides them from who was driving.
                RemoveFromSkipList(QuestionID.PhotoOfVin);
                RemoveFromSkipList(QuestionID.PhotoOfInsurance);
                RemoveFromSkipList(QuestionID.PhotoOfInsuranceBack);
                AddToSkipList(QuestionID.WasTrailerAttached);
                AddToSkipList(QuestionID.DescribeDamageToTrailer);
                AddToSkipList(QuestionID.TrailerDamagePhotos);
                AddToSkipList(QuestionID.WasVehicleTowed);
            }
        }

        /// <summary>
        /// Resets the item-damaged questions to hidden and shows the damage description.
        /// Company-owned property then gets the damaged-asset question; any other owner gets the
        /// third-party item list instead.
        /// </summary>
        private void PropertyOwnerVerification(Page p)
        {
            SharedInstance.AddToSkipList(QuestionID.Property_ItemDamaged);
            SharedInstance.AddToSkipList(QuestionID.PropertyItemDamagedCustomer);
            SharedInstance.AddToSkipList(QuestionID.PropertyItemDamagedThirdParty);
            SharedInstance.RemoveFromSkipList(QuestionID.DescribeDamagedProperty);

            CurrentStatementData.Answers.TryGetValue(StatementProperties.WhoHasPropertyDamage, out string whoHasPropertyDamage);

            // WhoHasPropertyDamage is compared with the PropertyOwnedByCompany key itself, which
            // the property-owner question stores as its value when the company is the owner.
            if (whoHasPropertyDamage == StatementProperties.PropertyOwnedByCompany)
            { 
                SharedInstance.RemoveFromSkipList(QuestionID.DamagedAsset);
            }
            else
            {
                SharedInstance.AddToSkipList(QuestionID.DamagedAsset);
                SharedInstance.RemoveFromSkipList(QuestionID.PropertyItemDamagedThirdParty);
            }
        }

        /// <summary>
        /// Handles the top-level injury answer, and also the contact-material question, since both
        /// are wired here. Yes unhides the injured-person and injury-or-illness questions; No or
        /// IDontKnow hide the whole injury section.
        /// </summary>
        private void InjuriesVerification(Page p)
        {
            CurrentStatementData.Answers.TryGetValue(StatementProperties.IsInjury, out string isInjuryAnswer);
            // A stored answer must be a YesNoDecisionEnumeration member name, otherwise Enum.Parse
            // throws. A missing answer becomes IDontKnow.
            YesNoDecisionEnumeration injuryDecision = isInjuryAnswer != null ? (YesNoDecisionEnumeration)Enum.Parse(typeof(YesNoDecisionEnumeration), isInjuryAnswer) : YesNoDecisionEnumeration.IDontKnow;

            switch (injuryDecision)
            {
                case YesNoDecisionEnumeration.Yes:
                    RemoveFromSkipList(QuestionID.Injury_InjuredPerson);
                    RemoveFromSkipList(QuestionID.Injury_InjuryOrIllness);
                    break;
                case YesNoDecisionEnumeration.No:
                // No and IDontKnow hide all nine injury questions, including the torso and
                // lower-body follow-ups that only InjuryOrIllnessVerification unhides.
                case YesNoDecisionEnumeration.IDontKnow:
                    AddToSkipList(QuestionID.Injury_InjuredPerson);
                    AddToSkipList(QuestionID.Injury_InjuryOrIllness);
                    AddToSkipList(QuestionID.Injury_InjuryType);
                    AddToSkipList(QuestionID.Injury_InjuryCause);
                    AddToSkipList(QuestionID.Injury_InjuryLocation);
                    AddToSkipList(QuestionID.InjuryTorsoLocation);
                    AddToSkipList(QuestionID.InjuryLowerBodyLocation);
                    AddToSkipList(QuestionID.Injury_TreatmentReceived);
                    AddToSkipList(QuestionID.Injury_IllnessType);
                    break;
            }
        }

        /// <summary>
        /// Recomputes which injury and illness detail questions to show from the two checkboxes of
        /// the injury-or-illness question. Everything starts hidden, then each checked box reopens
        /// its own set.
        /// </summary>
        private void InjuryOrIllnessVerification(Page p)
        {
            AddToSkipList(QuestionID.Injury_InjuryType);
            AddToSkipList(QuestionID.Injury_InjuryCause);
            AddToSkipList(QuestionID.Injury_InjuryLocation);
            AddToSkipList(QuestionID.InjuryLowerBodyLocation);
            AddToSkipList(QuestionID.InjuryTorsoLocation);
            AddToSkipList(QuestionID.Injury_TreatmentReceived);
            AddToSkipList(QuestionID.Injury_IllnessType);

            // Injury only, for example InjuryExists "True" and IllnessExists "False": type, cause,
            // location, torso, lower body and treatment are shown and illness type stays hidden.
            if (CurrentStatementData.Answers.TryGetValue(StatementProperties.InjuryExists, out string injuryExistsAnswer))
            {
                // bool.Parse accepts "True" or "False" in any case and throws on other text, so
                // these answers must be stored as boolean strings.
                bool hasInjury = bool.Parse(injuryExistsAnswer ?? "False");
                if (hasInjury)
                {
                    RemoveFromSkipList(QuestionID.Injury_InjuryType);
                    RemoveFromSkipList(QuestionID.Injury_InjuryCause);
                    RemoveFromSkipList(QuestionID.Injury_InjuryLocation);
                    RemoveFromSkipList(QuestionID.Injury_TreatmentReceived);
                    RemoveFromSkipList(QuestionID.InjuryLowerBodyLocation);
                    RemoveFromSkipList(QuestionID.InjuryTorsoLocation);
                    AddToSkipList(QuestionID.Injury_IllnessType);
                }
            }

            // Illness only: treatment and illness type are shown and the injury detail questions
            // are hidden again, undoing the previous block if it ran.
            if (CurrentStatementData.Answers.TryGetValue(StatementProperties.IllnessExists, out string illnessExistsAnswer))
            {
                bool hasIllness = bool.Parse(illnessExistsAnswer ?? "False");

                if (hasIllness)
                {
                    RemoveFromSkipList(QuestionID.Injury_TreatmentReceived);
                    RemoveFromSkipList(QuestionID.Injury_IllnessType);
                    AddToSkipList(QuestionID.Injury_InjuryType);
                    AddToSkipList(QuestionID.Injury_InjuryCause);
                    AddToSkipList(QuestionID.Injury_InjuryLocation);
                    AddToSkipList(QuestionID.InjuryLowerBodyLocation);
                    AddToSkipList(QuestionID.InjuryTorsoLocation);
                }
            }

            // When both boxes are checked, the illness block has just re-hidden the injury
            // details, so this block unhides every detail question. Missing answers count as
            // "False".
            if (bool.Parse(illnessExistsAnswer ?? "False") && bool.Parse(injuryExistsAnswer ?? "False"))
            {
                RemoveFromSkipList(QuestionID.Injury_TreatmentReceived);
                RemoveFromSkipList(QuestionID.Injury_IllnessType);
                RemoveFromSkipList(QuestionID.Injury_InjuryType);
                RemoveFromSkipList(QuestionID.Injury_InjuryCause);
                RemoveFromSkipList(QuestionID.Injury_InjuryLocation);
                RemoveFromSkipList(QuestionID.Injury_TreatmentReceived);
                RemoveFromSkipList(QuestionID.InjuryLowerBodyLocation);
                RemoveFromSkipList(QuestionID.InjuryTorsoLocation);
            }


        }

        /// <summary>
        /// Yes unhides the property owner, item, extent and disruption questions and gives extent
        /// and disruption a default answer. No or IDontKnow hide them all.
        /// </summary>
        private void PropertyDamageVerification(Page p)
        {
            CurrentStatementData.Answers.TryGetValue(StatementProperties.IsPropertyDamage, out string isPropertyDamageAnswer);
            // AsYesNoDecision converts the stored text; a missing answer becomes IDontKnow without
            // calling it.
            var propertyDamageDecision = isPropertyDamageAnswer != null ? isPropertyDamageAnswer.AsYesNoDecision() : YesNoDecisionEnumeration.IDontKnow;

            switch (propertyDamageDecision)
            {
                case YesNoDecisionEnumeration.Yes:
                    RemoveFromSkipList(QuestionID.Property_PropertyOwner);
                    RemoveFromSkipList(QuestionID.Property_ItemDamaged);
                    RemoveFromSkipList(QuestionID.PropertyItemDamagedCustomer);
                    RemoveFromSkipList(QuestionID.PropertyItemDamagedThirdParty);

                    RemoveFromSkipList(QuestionID.Property_DamageExtent);
                    RemoveFromSkipList(QuestionID.Property_WorkDisruption);

                    // Defaults are written only when no answer exists, so a value chosen earlier
                    // is kept. Because they go through SetQuestionAnswer, the defaults are also
                    // queued in changesToUpload.
                    if (!SharedInstance.CurrentStatementData.Answers.TryGetValue(StatementProperties.DamageExtent, out string damage_extent))
                        SetQuestionAnswer(StatementProperties.DamageExtent, StatementProperties.DamageIsMinorUsableAsIs);

                    if (!SharedInstance.CurrentStatementData.Answers.TryGetValue(StatementProperties.WorkDisruptedPeriod, out string work_disrupted_period))
                        SetQuestionAnswer(StatementProperties.WorkDisruptedPeriod, StatementProperties.DisruptedLessThanTwoHours);
                    break;
                case YesNoDecisionEnumeration.No:
                case YesNoDecisionEnumeration.IDontKnow:
                    AddToSkipList(QuestionID.Property_PropertyOwner);


                    AddToSkipList(QuestionID.Property_ItemDamaged);
                    AddToSkipList(QuestionID.PropertyItemDamagedCustomer);
                    AddToSkipList(QuestionID.PropertyItemDamagedThirdParty);
                    AddToSkipList(QuestionID.Property_DamageExtent);
                    AddToSkipList(QuestionID.Property_WorkDisruption);
                    break;
            }
        }

        /// <summary>
        /// Driven by the environmental-damage answer. Yes unhides the contact, release, fire,
        /// description, containment and contributor questions. The water-entry and nearest-city
        /// questions wait for the hazmat-release answer. No or IDontKnow hide all eight.
        /// </summary>
        private void EnvironmentalDamageVerification(Page p)
        {
            string was_hazmat_release_answer = string.Empty;
            YesNoDecisionEnumeration hazMatAnswer = YesNoDecisionEnumeration.IDontKnow;

            // Despite its name, this variable holds the environmental-damage answer. The decision
            // stays IDontKnow when that answer is missing.
            if (CurrentStatementData.Answers.TryGetValue(StatementProperties.IsEnvironmentalDamage, out was_hazmat_release_answer))
            {
                hazMatAnswer = was_hazmat_release_answer.AsYesNoDecision();
            }

            switch (hazMatAnswer)
            {
                case YesNoDecisionEnumeration.Yes:
                    RemoveFromSkipList(QuestionID.Hazard_ContactMaterial);
                    RemoveFromSkipList(QuestionID.WasHazMatReleased);
                    RemoveFromSkipList(QuestionID.WasThereAFireOrExplosion);
                    RemoveFromSkipList(QuestionID.EnvDamageDescription);
                    RemoveFromSkipList(QuestionID.WasHazMatReleaseContained);
                    RemoveFromSkipList(QuestionID.WhatContributedToRelease);
                    break;
                case YesNoDecisionEnumeration.No:
                case YesNoDecisionEnumeration.IDontKnow:
                    AddToSkipList(QuestionID.WasHazMatReleased);
                    AddToSkipList(QuestionID.Hazard_ContactMaterial);
                    AddToSkipList(QuestionID.WasHazMatReleaseContained);
                    AddToSkipList(QuestionID.DidHazMatEnterWater);
                    AddToSkipList(QuestionID.HazMatNearestCountryCity);
                    AddToSkipList(QuestionID.WasThereAFireOrExplosion);
                    AddToSkipList(QuestionID.EnvDamageDescription);
                    AddToSkipList(QuestionID.WhatContributedToRelease);

                    break;
            }
        }

        /// <summary>
        /// Shows the security type and who-or-what-involved questions only when the security-threat
        /// answer is Yes.
        /// </summary>
        private void SecurityThreatVerification(Page p)
        {
            var security_threat_answer = string.Empty;
            var securityThreatDecision = YesNoDecisionEnumeration.IDontKnow;

            if (CurrentStatementData.Answers.TryGetValue(StatementProperties.IsSecurityThreat, out security_threat_answer))
            {
                // The stored value must be a YesNoDecisionEnumeration member name, or Enum.Parse
                // throws.
                securityThreatDecision = (YesNoDecisionEnumeration)Enum.Parse(typeof(YesNoDecisionEnumeration), security_threat_answer);
            }

            switch (securityThreatDecision)
            {
                case YesNoDecisionEnumeration.Yes:
                    RemoveFromSkipList(QuestionID.Security_SecurityType);
                    RemoveFromSkipList(QuestionID.Security_WhoWhatInvolved);
                    break;
                case YesNoDecisionEnumeration.No:
                case YesNoDecisionEnumeration.IDontKnow:
                    AddToSkipList(QuestionID.Security_SecurityType);
                    AddToSkipList(QuestionID.Security_WhoWhatInvolved);

                    break;
            }
        }

        /// <summary>
        /// Assigns each loaded question the statement answer keys that its page reads and writes,
        /// so pages can find, restore and clear the right entries in the answer dictionaries.
        /// Questions without a case keep whatever AnswerKeys the JSON file gave them.
        /// </summary>
        private void LinkQuestionsToAnswers()
        {
            for (int i = 0; i < instance.AllQuestions.Length; ++i)
            {
                QuestionObject question = instance.AllQuestions[i];
                switch (question.QId)
                {
                    case QuestionID.IncidentDate:
                        question.AnswerKeys = new string[] { StatementProperties.IncidentDate };
                        break;
                    case QuestionID.IncidentLocation:
                    case QuestionID.SuggestionLocation: //Question Id for Tell Us A Better Way something, same question but we need different Scenarios on Her , so created a seperate IDs
                        // Both location question IDs share the same five keys, so an answer given
                        // through either one fills the same entries.
                        question.AnswerKeys = new string[] { StatementProperties.IncidentLocation, StatementProperties.IncidentLocationDetail, StatementProperties.IncidentUserLocation, StatementProperties.IncidentTrackingId, StatementProperties.FacilityLocationId };
                        break;
                    case QuestionID.Injuries:
                        question.AnswerKeys = new string[] { StatementProperties.IsInjury };
                        break;
                    case QuestionID.PropertyDamage:
                        question.AnswerKeys = new string[] { StatementProperties.IsPropertyDamage };
                        break;
                    case QuestionID.SecurityThreat:
                        question.AnswerKeys = new string[] { StatementProperties.IsSecurityThreat };
                        break;
                    case QuestionID.EnvironmentDamage:
                        question.AnswerKeys = new string[] { StatementProperties.IsEnvironmentalDamage };
                        break;
                    case QuestionID.MotorVehicle:
                        question.AnswerKeys = new string[] { StatementProperties.IsMotorVehicleAccident };
                        break;
                    case QuestionID.SpecificTask:
                        question.AnswerKeys = new string[] { StatementProperties.IncidentActivity, StatementProperties.IncidentActivityDescription, StatementFileProperties.AudioUrl };
                        break;
                    case QuestionID.ImproveWorkplace:
                        question.AnswerKeys = new string[] { StatementProperties.SuggestionIdea, StatementFileProperties.AudioUrl };
                        break;

                    case QuestionID.Photos:
                        question.AnswerKeys = new string[] { StatementFileProperties.ImageUrls, StatementFileProperties.ImageDescription };
                        break;

                    //injuries
                    case QuestionID.Injury_InjuredPerson:
                        question.AnswerKeys = new string[] { StatementProperties.InjuryHappenedToSelf,
                                                            StatementProperties.InjuryHappenedToEmployee,
                                                            StatementProperties.InjuryHappenedToText,
                                                            StatementProperties.InjuryHappenedToThirdParty,
                                                            StatementProperties.InjuryHappenedToEmployeeId,
                                                            StatementProperties.InjuryContractorId,
                                                            StatementProperties.InjuryContractorIdPersonInvolved,
                                                            StatementProperties.InjuryContractorIdPhoneNumber,
                                                            StatementProperties.InjuryContractorName,
                                                            StatementProperties.InjuryContractorWorkTypeName,
                                                            StatementProperties.PhoneCodes.InjuryPhoneNumberISOCode };
                        break;
                    case QuestionID.Injury_InjuryOrIllness:
                        // The two keys are the booleans that InjuryOrIllnessVerification parses to
                        // pick the injury or illness detail questions.
                        question.AnswerKeys = new string[] { StatementProperties.InjuryExists, StatementProperties.IllnessExists };
                        break;
                    case QuestionID.Injury_InjuryType:
                        question.AnswerKeys = new string[] { StatementProperties.InjuryIsSorenessPain,
                                                            StatementProperties.InjuryIsStrainSprain,
                                                            StatementProperties.InjuryIsAbrasionCutPunctionLaceration,
                                                            StatementProperties.InjuryIsBruiseContusion,
                                                            StatementProperties.InjuryIsIrritation,
                                                            StatementProperties.InjuryIsBurn,
                                                            StatementProperties.InjuryIsForeignBody,
                                                            StatementProperties.InjuryIsOther };
                        break;
                    case QuestionID.Injury_InjuryCause:
                        question.AnswerKeys = new string[] { StatementProperties.InjuryByOverExertionStrain,
                                                            StatementProperties.InjuryBySlipTripFall,
                                                            StatementProperties.InjuryByContactWithObject,
                                                            StatementProperties.InjuryByGettingStruck,
                                                            StatementProperties.InjuryByContactOrInhalationOfHazMat,
                                                            StatementProperties.InjuryByRepetitiveMotion,
                                                            StatementProperties.InjuryByAnimalBiteSting,
                                                            StatementProperties.InjuryByExtremeTemperatures,
                                                            StatementProperties.InjuryByOther };
                        break;
                    case QuestionID.Injury_InjuryLocation:
                        question.AnswerKeys = new string[] { StatementFileProperties.InjurySelection };
                        break;
                    case QuestionID.Injury_TreatmentReceived:
                        question.AnswerKeys = new string[] { StatementProperties.TreatedByFirstAidOnSite,
                                                            StatementProperties.TreatedByProfessional,
                                                            StatementProperties.TreatedByHospitalization,
                                                            StatementProperties.TreatedByNone };
                        break;
                    case QuestionID.Injury_IllnessType:
                        question.AnswerKeys = new string[] { StatementProperties.IllnessIsSkinDisorder,
                                                            StatementProperties.IllnessIsRespiratoryDisorder,
                                                            StatementProperties.IllnessIsSensitization,
                                                            StatementProperties.IllnessIsCardiovascular,
                                                            StatementProperties.IllnessIsCns,
                                                            StatementProperties.IllnessIsChronicDiseaseOrCondition,
                                                            StatementProperties.IllnessIsHearingLoss,
                                                            StatementProperties.IllnessIsPoisoning,
                                                            StatementProperties.IllnessIsAllergicReaction,
                                                            StatementProperties.IllnessIsOther };
                        break;

                    //Property
                    case QuestionID.Property_PropertyOwner:
                        question.AnswerKeys = new string[] {StatementProperties.PropertyOwnedByCompany,
                                                            StatementProperties.PropertyOwnedByThirdParty,
                                                            StatementProperties.PropertyOwnedByContractor,
                                                            StatementProperties.WhoHasPropertyDamage,
                                                            StatementProperties.PropertyDamageContractorId,
                                                            StatementProperties.PropertyOwnedByPersonInvolved,
                                                            StatementProperties.PropertyOwnedByPhoneNumber,
                                                            StatementProperties.PropertyOwnedByContractorName,
                                                            StatementProperties.PropertyDamageContractorWorkTypeName,
                                                            StatementProperties.PhoneCodes.PropertyOwnedByPhoneNumberISOCode}; ;
                        break;
                    case QuestionID.Property_ItemDamaged:
                        question.AnswerKeys = new string[] {
                        StatementProperties.DamagedBuldingStructure,
                        StatementProperties.DamagedVehicle,
                        StatementProperties.DamagedMobileHeavyEquipment,
                        StatementProperties.DamagedToolsParts,
                        StatementProperties.DamagedProcessEquipment,
                        StatementProperties.DamagedUtility,
                        StatementProperties.DamagedRawMaterialsFinishedProduct,
                        StatementProperties.DamagedOther
                    };
                        break;
                    case QuestionID.PropertyItemDamagedCustomer:
                        question.AnswerKeys = new string[] {   StatementProperties.DamagedBuldingStructure,
                                                               StatementProperties.DamagedVehicle,
                                                               StatementProperties.DamagedFloorsWalls,
                                                               StatementProperties.DamagedAppliances,
                                                               StatementProperties.DamagedCutleryDishesGlass,
                                                               StatementProperties.DamagedFurniture,
                                                               StatementProperties.DamagedOther };
                        break;
                    case QuestionID.PropertyItemDamagedThirdParty:
                        question.AnswerKeys = new string[] {  StatementProperties.DamagedBuldingStructure,
                                                              StatementProperties.DamagedVehicle,
                                                              StatementProperties.DamagedMobileHeavyEquipment,
                                                              StatementProperties.DamagedToolsParts,
                                                              StatementProperties.DamagedProcessEquipment,
                                                              StatementProperties.DamagedUtility,
                                                              StatementProperties.DamagedRawMaterialsFinishedProduct,
                                                              StatementProperties.DamagedOther };
                        break;
                    case QuestionID.Property_DamageExtent:
                        // DamageExtent is listed with the option keys because
                        // PropertyDamageVerification writes a default under it.
                        question.AnswerKeys = new string[] { StatementProperties.DamageIsMinorUsableAsIs,
                                                             StatementProperties.DamageIsRepairable,
                                                             StatementProperties.DamageIsDestroyed,
                                                             StatementProperties.DamageIsIDontKnow,
                                                             StatementProperties.DamageExtent };
                        break;
                    case QuestionID.Property_WorkDisruption:
                        question.AnswerKeys = new string[] { StatementProperties.DisruptedLessThanTwoHours,
                                                             StatementProperties.DisruptedRestOfDay,
                                                             StatementProperties.DisruptedMoreThanADay,
                                                             StatementProperties.WorkDisruptedPeriod};
                        break;

                    //Hazards
                    case QuestionID.Hazard_ContactMaterial:
                        question.AnswerKeys = new string[] { StatementProperties.IsHazMatMadeContactOrInhaled };
                        break;

                    case QuestionID.Security_SecurityType:
                        question.AnswerKeys = new string[] {StatementProperties.ThreatIsTheftLossOfComputerEquipment,
                    StatementProperties.ThreatIsTheftLossOfVehicle,
                    StatementProperties.ThreatIsTheftLossOfOtherEquipment,
                    StatementProperties.ThreatIsTrespassing,
                    StatementProperties.ThreatIsArson,
                    StatementProperties.ThreatIsVandalism,
                    StatementProperties.ThreatIsHostileEncounter,
                    StatementProperties.ThreatIsAssault,
                    StatementProperties.ThreatIsSexualAssault,
                    StatementProperties.ThreatIsOther};
                        break;

                    case QuestionID.IncidentContributor:
                        question.AnswerKeys = new string[] {StatementProperties.ContributionOfWorkProcedurePractice,
                    StatementProperties.ContributionOfInspectionMaintenanceProcedures,
                    StatementProperties.ContributionOfInadequateResources,
                    StatementProperties.ContributionOfEquipmentTools,
                    StatementProperties.ContributionOfEnvironmentalFactors,
                    StatementProperties.ContributionOfDrugsAlcohol,
                    StatementProperties.ContributionOfComplacency,
                    StatementProperties.ContributionOfDistractionDeviceActivity,
                    StatementProperties.ContributionOfOther};
                        break;

                    //Who / What involved
                    case QuestionID.Security_WhoWhatInvolved:
                        question.AnswerKeys = new string[] { StatementProperties.SecurityIncidentWithCompanyAsset,
                                                             StatementProperties.SecurityIncidentWithWithThirdPartyAsset,
                                                             StatementProperties.SecurityContractorId,
                                                             StatementProperties.SecurityContractorIdPersonInvolved,
                                                             StatementProperties.SecurityContractorIdPhoneNumber,
                                                             StatementProperties.SecurityThreatContractorName,
                                                             StatementProperties.SecurityContractorWorkTypeName,
                                                             StatementProperties.PhoneCodes.SecurityPhoneNumberISOCode};
                        break;
                    case QuestionID.Hazard_WhoWhatInvolved:
                        question.AnswerKeys = new string[] {StatementProperties.EnvironmentalDamageUnknownAsset,
                                                         StatementProperties.EnvironmentalDamageWithCompanyAsset,
                                                         StatementProperties.EnvironmentalDamageEmployeeNameText,
                                                         StatementProperties.EnvironmentalDamageWithThirdPartyAsset,
                                                         StatementProperties.EnvironmentalDamageEmployeeId,
                                                         StatementProperties.EnvironmentalDamageContractorId,
                                                         StatementProperties.EnvironmentalDamagePersonInvolved,
                                                         StatementProperties.EnvironmentalDamagePhoneNumber,
                                                         StatementProperties.EnvironmentalDamageContractorName,
                                                         StatementProperties.EnvironmentalDamageContractorWorkTypeName,
                                                         StatementProperties.PhoneCodes.EnvironmentalDamagePhoneNumberISO};

                        break;

                    //Prevention
                    case QuestionID.FuturePrevention:
                        question.AnswerKeys = new string[] { StatementProperties.IncidentPreventionText };
                        break;

                    // The observation type options are built in a list so that an extra option can
                    // be inserted when the social-concern setting is on.
                    case QuestionID.ObservationType:

                        var list =
                        new List<string> {
                        StatementProperties.ObservationTypePositiveBehavior,
                        StatementProperties.ObservationTypeAtRiskBehavior,
                        StatementProperties.ObservationTypeSubstandardCondition,
                        StatementProperties.ObservationTypeSuggestion,
                        StatementProperties.ObservationType};

                        if(_settings.IsSecuritySocialConcernEnabled) {
                        // Index 4 places the new option after the four standard types and before
                        // the ObservationType key. The result is positive, at-risk, substandard,
                        // suggestion, social concern, ObservationType.
                        list.Insert(4, StatementProperties.ObservationTypeSecuritySocialConcern);
                        }
                        question.AnswerKeys = list.ToArray();

                        break;

                    case QuestionID.WereDrugsOrAlcohol:
                        question.AnswerKeys = new string[] { StatementProperties.WereDrugsOrAlcohol };
                        break;

                    case QuestionID.WasHazMatReleased:
                        question.AnswerKeys = new string[] { StatementProperties.IsHazMatSpilled,
                                                         StatementProperties.HazMatText,
                                                         StatementProperties.HazMatAmountReleased,
                                                         StatementProperties.HazMatAmountReleasedUnitId,
                                                         StatementProperties.HazMatLength,
                                                         StatementProperties.HazMatWidth,
                                                         StatementProperties.HazMatDepth,
                                                         StatementProperties.HazMatAmountReleasedEstimate,
                                                         StatementProperties.HazMatAmountReleasedProvide};
                        break;
                    case QuestionID.DidHazMatEnterWater:
                        question.AnswerKeys = new string[] { StatementProperties.IsHazMatEnterWater,
                                                             StatementProperties.HazMatWater,
                                                             StatementProperties.HazMatAmountEnterWater,
                                                             StatementProperties.HazMatAmountEnterWaterUnitId };
                        break;
                    case QuestionID.WasHazMatReleaseContained:
                        question.AnswerKeys = new string[] { StatementProperties.IsHazMatRanOffSite,
                                                             StatementProperties.HazMatContained,
                                                             StatementProperties.HazMatAmountRecovered,
                                                             StatementProperties.HazMatAmountRecoveredUnitId };
                        break;
                    case QuestionID.WhatContributedToRelease:
                        question.AnswerKeys = new string[] {
                    StatementProperties.ContributionReleaseOfCorrosion,
                    StatementProperties.ContributionReleaseOfOverfill,
                    StatementProperties.ContributionReleaseOfConnectionFailure,
                    StatementProperties.ContributionReleaseOfProceduralError,
                    StatementProperties.ContributionReleaseOfStruckBy,
                    StatementProperties.ContributionReleaseOfOverpressure,
                    StatementProperties.ContributionReleaseOfEquipmentFailure,
                    StatementProperties.ContributionReleaseOfWeatherRelated,
                    StatementProperties.ContributionReleaseOfExplosion,
                    StatementProperties.ContributionReleaseOfExternalFactors,
                    StatementProperties.ContributionReleaseOfOther
                };
                        break;
                    case QuestionID.WasThereAFireOrExplosion:
                        question.AnswerKeys = new string[] { StatementProperties.IsHazMatExplosion };
                        break;
                    case QuestionID.HazMatNearestCountryCity:
                        question.AnswerKeys = new string[] { StatementProperties.HazMatCountry, StatementProperties.HazMatNearestCity };
                        break;
                    case QuestionID.EnvDamageDescription:
                        question.AnswerKeys = new string[] { StatementProperties.EnvironmentalDamageDescribing };
                        break;

                    //Motor vehicle
                    case QuestionID.WhatVehicleInvolved:
                        question.AnswerKeys = new string[] { StatementProperties.MotorVehicleStatementProperties.IsCompanyVehicle,
                                                             StatementProperties.MotorVehicleStatementProperties.AssetCategoryId,
                                                             StatementProperties.MotorVehicleStatementProperties.AssetId,
                                                             StatementProperties.MotorVehicleStatementProperties.Make,
                                                             StatementProperties.MotorVehicleStatementProperties.Model,
                                                             StatementProperties.MotorVehicleStatementProperties.Year,
                                                             StatementProperties.MotorVehicleStatementProperties.CompanyAsset};
                        break;
                    case QuestionID.WhoWasDrivingTheVehicle:
                        question.AnswerKeys = new string[] { StatementProperties.MotorVehicleStatementProperties.SelfWasDriving,
                                                             StatementProperties.MotorVehicleStatementProperties.AnotherEmployeeWasDriving,
                                                             StatementProperties.MotorVehicleStatementProperties.ThirdPartyWasDriving,
                                                             StatementProperties.MotorVehicleStatementProperties.ContractorWasDriving,
                                                             StatementProperties.MotorVehicleStatementProperties.DriversName,
                                                             StatementProperties.MotorVehicleStatementProperties.DriversContactInformation,
                                                             StatementProperties.MotorVehicleStatementProperties.ContractorId,
                                                             StatementProperties.MotorVehicleStatementProperties.AnotherEmployeeId,
                                                             StatementProperties.MotorVehicleStatementProperties.ContractorName,
                                                             StatementProperties.MotorVehicleStatementProperties.ContractorWorkTypeName,
                                                             StatementProperties.PhoneCodes.DriversContactInformationISOCode };
                        break;
                    case QuestionID.DescribeDamageToVehicleQuestion:
                        question.AnswerKeys = new string[] { StatementProperties.MotorVehicleStatementProperties.DamageDescription };
                        break;
                    case QuestionID.PhotoOfFrontVehicle:
                        question.AnswerKeys = new string[] { StatementProperties.MotorVehicleStatementProperties.FrontImageId,
                                                             StatementProperties.MotorVehicleStatementProperties.FrontDescription };
                        break;
                    case QuestionID.PhotoOfRightVehicle:
                        question.AnswerKeys = new string[] { StatementProperties.MotorVehicleStatementProperties.RightSideImageId,
                                                             StatementProperties.MotorVehicleStatementProperties.RightSideDescription };
                        break;
                    case QuestionID.PhotoOfBackVehicle:
                        question.AnswerKeys = new string[] { StatementProperties.MotorVehicleStatementProperties.BackImageId,
                                                             StatementProperties.MotorVehicleStatementProperties.BackDescription };
                        break;
                    case QuestionID.PhotoOfLeftVehicle:
                        question.AnswerKeys = new string[] { StatementProperties.MotorVehicleStatementProperties.LeftSideImageId,
                                                             StatementProperties.MotorVehicleStatementProperties.LeftSideDescription };
                        break;
                    case QuestionID.PhotoOfVin:
                        question.AnswerKeys = new string[] { StatementProperties.MotorVehicleStatementProperties.VinImageId,
                                                             StatementProperties.MotorVehicleStatementProperties.VinDescription };
                        break;
                    case QuestionID.PhotoOfDriversLicence:
                        question.AnswerKeys = new string[] { StatementProperties.MotorVehicleStatementProperties.DriverLicenseImageId,
                                                             StatementProperties.MotorVehicleStatementProperties.DriverLicenseDescription };
                        break;
                    case QuestionID.PhotoOfDriversLicenceBack:
                        question.AnswerKeys = new string[] { StatementProperties.MotorVehicleStatementProperties.DriverLicenseBackImageId,
                                                             StatementProperties.MotorVehicleStatementProperties.DriverLicenseBackDescription };
                        break;
                    case QuestionID.PhotoOfInsurance:
                        question.AnswerKeys = new string[] { StatementProperties.MotorVehicleStatementProperties.InsuranceImageId,
                                                             StatementProperties.MotorVehicleStatementProperties.InsuranceDescription };
                        break;
                    case QuestionID.PhotoOfInsuranceBack:
                        question.AnswerKeys = new string[] { StatementProperties.MotorVehicleStatementProperties.InsuranceBackImageId,
                                                             StatementProperties.MotorVehicleStatementProperties.InsuranceBackDescription };
                        break;
                    case QuestionID.WasTrailerAttached:
                        question.AnswerKeys = new string[] { StatementProperties.MotorVehicleStatementProperties.WasTrailerAttached,
                                                             StatementProperties.MotorVehicleStatementProperties.TrailerCategoryId,
                                                             StatementProperties.MotorVehicleStatementProperties.TrailerId};
                        break;
                    case QuestionID.DescribeDamageToTrailer:
                        question.AnswerKeys = new string[] { StatementProperties.MotorVehicleStatementProperties.TrailerDamageDescription };
                        break;
                    case QuestionID.WasVehicleTowed:
                        question.AnswerKeys = new string[] { StatementProperties.MotorVehicleStatementProperties.WasVehicleTowed,
                                                             StatementProperties.MotorVehicleStatementProperties.TowCompany,
                                                             StatementProperties.MotorVehicleStatementProperties.TowContactInfo,
                                                             StatementProperties.MotorVehicleStatementProperties.TowAddress,
                                                             StatementProperties.PhoneCodes.TowContactInfoISOCode};
                        break;
                    case QuestionID.WhatTheTrafficCondition:
                        question.AnswerKeys = new string[]
                        {StatementProperties.Traffic.TrafficConditionValue };
                        break;
                    case QuestionID.IsTherePoliceReportQuestion:
                        question.AnswerKeys = new string[]
                        {StatementProperties.Police.IsTherePoliceReport,
                            StatementProperties.Police.PoliceReportNumber,
                            StatementProperties.Police.PoliceIssuingAgency,
                            StatementProperties.Police.PoliceOfficersName,
                            StatementProperties.Police.PoliceOfficersContactInfo,
                            StatementProperties.PhoneCodes.PoliceOfficersContactInfoISOCode };
                        break;

                    case QuestionID.SpecificContractorInvolved:
                        question.AnswerKeys = new string[]
                        {StatementProperties.ContractorInvolved.SpecificContractorInvolved,
                            StatementProperties.ContractorInvolved.SpecificContractorId,
                            StatementProperties.ContractorInvolved.SpecificContractorName,
                            StatementProperties.ContractorInvolved.SpecificPersonInvolved,
                            StatementProperties.ContractorInvolved.SpecificPersonPhoneNumber,
                            StatementProperties.ContractorInvolved.SpecificContractorWorkTypeName,
                            StatementProperties.PhoneCodes.SpecificPersonPhoneNumberISOCode };
                        break;
                    case QuestionID.SIFTypeObservation:
                    case QuestionID.SIFTypeIncident:
                        question.AnswerKeys = new string[]
                        { StatementProperties.SIFTypeValue };
                        break;
                    case QuestionID.StructuralAssets:
                        question.AnswerKeys = new string[]
                        { StatementProperties.StructuralAsset.StructuralAssetId};
                        break;
                    case QuestionID.DamagedAsset:
                        question.AnswerKeys = new string[]
                        { StatementProperties.WhatWasDamaged,
                        StatementProperties.DamagedAssetCategoryId,
                        StatementProperties.DamagedAssetId };
                        break;
                    case QuestionID.DescribeDamagedProperty:
                        question.AnswerKeys = new string[]
                        { StatementProperties.PropertyDamageDescription };
                        break;
                    case QuestionID.ObservationCompanyTags:
                        question.AnswerKeys = new string[]
                        { StatementProperties.CompanyTag.ObservationTags };
                        break;
                    case QuestionID.WeatherConditionsQuestion:
                        question.AnswerKeys = new string[]
                        {StatementProperties.Weather.WeatherClear,
                            StatementProperties.Weather.WeatherCloudy,
                            StatementProperties.Weather.WeatherWindy,
                            StatementProperties.Weather.WeatherNight,
                            StatementProperties.Weather.WeatherFoggy,
                            StatementProperties.Weather.WeatherRainy,
                            StatementProperties.Weather.WeatherSnowy,
                            StatementProperties.Weather.WeatherConditionOther};
                        break;
                    case QuestionID.WhatWasVehicleDoing:
                        question.AnswerKeys = new string[]
                        {StatementProperties.VehicleAction.MotorVehicleActionHighway,
                            StatementProperties.VehicleAction.MotorVehicleActionCityStreets,
                            StatementProperties.VehicleAction.MotorVehicleActionParkingLot,
                            StatementProperties.VehicleAction.MotorVehicleActionBackingUp,
                            StatementProperties.VehicleAction.MotorVehicleActionOffRoad,
                            StatementProperties.VehicleAction.MotorVehicleActionParked,
                            StatementProperties.VehicleAction.MotorVehicleActionOther};
                        break;
                    case QuestionID.RoadConditions:
                        question.AnswerKeys = new string[]
                        {StatementProperties.RoadConditions.RoadClearDry,
                            StatementProperties.RoadConditions.RoadIcy,
                            StatementProperties.RoadConditions.RoadSlickWet,
                            StatementProperties.RoadConditions.RoadLooseDebris,
                            StatementProperties.RoadConditions.RoadConditionOther};
                        break;
                    case QuestionID.DidEmployeeReciveACitation:
                        question.AnswerKeys = new string[]
                        {StatementProperties.Citation.IsThereCitation,
                            StatementProperties.Citation.CompanyCitationImageIds};
                        break;
                    case QuestionID.DidThirdPartyReciveACitation:
                        question.AnswerKeys = new string[]
                        {StatementProperties.Citation.IsThereDriverCitation,
                         StatementProperties.Citation.DriverCitationImageIds};
                        break;
                    case QuestionID.WerePassengersOrWitnesses:
                        question.AnswerKeys = new string[]
                            {StatementProperties.StatementWitnessesProperties.IsWitness,
                            StatementProperties.StatementWitnessesProperties.IsEmployee,
                            StatementProperties.StatementWitnessesProperties.EmployeeId,
                            StatementProperties.StatementWitnessesProperties.PersonName,
                            StatementProperties.StatementWitnessesProperties.ContactInfo,
                            StatementProperties.WitnessPass.AreThereWitnesses,
                            StatementProperties.WitnessPass.StatementWitnesses,
                            StatementProperties.PhoneCodes.ContactInfoISOCode };
                        break;
                    case QuestionID.TrailerDamagePhotos:
                        question.AnswerKeys = new string[]
                        { StatementProperties.MotorVehicleStatementProperties.TrailerImages };
                        break;
                    case QuestionID.ObservationCorrectiveActions:
                    case QuestionID.CloseCallCorrectiveActions:

                        question.AnswerKeys = new string[]
                        { StatementProperties.WerePreventativeActionsTaken,
                        StatementProperties.PreventativeActionDescription };
                        break;
                    case QuestionID.ObservationCorrectiveActionsPhotos:
                    case QuestionID.CloseCallCorrectiveActionsPhotos:

                        question.AnswerKeys = new string[]
                        { StatementProperties.PreventativeActionImagesIds };
                        break;
                    case QuestionID.InvolvedWorkingSituations:

                        question.AnswerKeys = new string[]
                        { StatementProperties.InvolvedWorkingSituations };
                        break;
                    case QuestionID.ContributionOptions:

                        question.AnswerKeys = new string[]
                        { StatementProperties.ContributionOptions };
                        break;
                    // Any other question ID is left with the keys it was deserialized with.
                    default:
                        break;
                }
            }
        }

        #endregion
    }
}
