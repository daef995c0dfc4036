/*
 * Holds one audit question both as a JSON payload and as a bindable item for the UI. The answer is
 * kept twice: AuditAnswer as an enum and Answer as its text. The AuditAnswer setter syncs one
 * direction, and SetAnswer the other, which must run after Answer arrives from outside. Typed
 * response fields hold the other answer formats, and the validation helpers read a shared list of
 * answer types. Failure details arrive as flat fields and are gathered lazily into FailResult.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Newtonsoft.Json;
using Prism.Mvvm;
using SafetyProduct.Legacy.Data.Enums;
using SafetyProduct.Models.DomainModels.Audit;
using SafetyProduct.Resources;
using Xamarin.Forms;

namespace SafetyProduct.Legacy.Data.Audit
{
    /// <summary>
    /// Properties with backing fields raise change notifications through SetProperty; the
    /// auto-properties do not, so a bound view misses changes made to them after binding.
    /// </summary>
    public class AuditQuestion : BindableBase
    {
        private AuditAnswer _auditAnswer;
        private bool? _boolResponse;
        private string _stringResponse;
        private decimal? _decimalResponse;
        private int? _intResponse;
        private DateTime? _dateResponse;
        private bool _isValidDate;
        private ICommand _clearDateCommand;

        [JsonProperty("QuestionId")]
        public long ID { get; set; }

        public string Text { get; set; }

        public int Order { get; set; }

        public long CategoryID { get; set; }

        [JsonIgnore]
        public AuditCategory Category { get; set; }

        public FormatTypes AnswerType { get; set; }

        public EAuditSubCategoryType SubCategoryType { get; set; }

        public int? SubCategoryId { get; set; }

        public AuditUnitType UnitType { get; set; }

        public int? AnswerTypeId { get; set; }

        /// <summary>
        /// Looks the answer type up in the shared list on every read; a null list or no match
        /// yields a new empty model, so this is never null.
        /// </summary>
        [JsonIgnore]
        public AnswerTypeModel AnswerTypeModelForValidation =>
            ReportData.SharedInstance.AnswerTypesList?.FirstOrDefault(a => a.ID == AnswerTypeId) ?? new AnswerTypeModel();

        public bool IsNone { get; set; }

        public bool IsOther { get; set; }

        public bool IsSelectAll { get; set; }

        public string Answer { get; set; }

        public AuditAnswer AuditAnswer
        {
            get => _auditAnswer;
            // Also rewrites Answer on every assignment, even an unchanged one: None gives null and
            // any other member gives its name, so Fail gives "Fail".
            set
            {
                SetProperty(ref _auditAnswer, value);
                Answer = value == AuditAnswer.None ? null : value.ToString();
            }
        }

        public bool? BoolResponse
        {
            get => _boolResponse;
            set => SetProperty(ref _boolResponse, value);
        }

        public string StringResponse
        {
            get => _stringResponse;
            set => SetProperty(ref _stringResponse, value);
        }

        public decimal? DecimalResponse
        {
            get => _decimalResponse;
            set => SetProperty(ref _decimalResponse, value);
        }

        public int? IntResponse
        {
            get => _intResponse;
            set => SetProperty(ref _intResponse, value);
        }

        public DateTime? DateResponse
        {
            get => _dateResponse;
            set => SetProperty(ref _dateResponse, value);
        }

        public DateTime? TimeResponse { get; set; }

        public TimeSpan? TimeSpanResponse { get; set; }

        public DateTimeOffset? DateTimeResponse { get; set; }

        public bool IsValidDate
        {
            get => _isValidDate;
            set => SetProperty(ref _isValidDate, value);
        }

        public bool IsValidTime { get; set; }

        public bool IsValidUnits { get; set; } = true;

        /// <summary>
        /// True when there is no mask, or when the response length equals the mask length: a
        /// 10-character mask needs exactly 10 characters, and a null response then fails.
        /// </summary>
        [JsonIgnore]
        public bool IsValidText => string.IsNullOrEmpty(AnswerTypeModelForValidation?.Mask) || StringResponse?.Length == AnswerTypeModelForValidation.Mask.Length;

        [JsonIgnore]
        public string AlertValidationText { get; set; }

        /// <summary>
        /// Read from the current culture on each access, for example M/d/yyyy for en-US.
        /// </summary>
        [JsonIgnore]
        public string FormattedTemplate => CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;

        [JsonIgnore]
        public string PlaceholderForText => LocalizationStrings.EnterAnswer;

        /// <summary>
        /// Created once, on first read; running it empties the date and marks it invalid.
        /// </summary>
        [JsonIgnore]
        public ICommand ClearDateCommand => _clearDateCommand ??= new Command(() =>
        {
            DateResponse = null;
            IsValidDate = false;
        });

        public string Phone { get; set; }

        public string PhoneISOCode { get; set; }

        public FileApiModel Signature { get; set; }

        public DateTimeOffset? SignatureTimeStamp { get; set; }

        public int? SignatureUserId { get; set; }

        public int? ContractorId { get; set; }

        public int? ProjectId { get; set; }

        public int? DefaultAssetTemplateId { get; set; }

        public List<AuditFormInstanceMultipleAssetModel> AssetModels { get; set; }

        [JsonProperty("AdditionalQuestions")]
        public List<AdditionalQuestion> AdditionalQuestionsList { get; set; } = new List<AdditionalQuestion>();

        public List<PersonnelAssignment> PersonnelAssignments { get; set; }

        public List<AuditFormInstanceEmployeeListsModel> EmployeeLists { get; set; }

        public string[] AssignedTasks { get; set; }

        public List<AuditFormInstanceImageTasksModel> ImageTasks { get; set; }

        [JsonProperty("ContractorCompletionStatus")]
        public List<AuditFormContractorWorkItem> ContractorWorkItemsCollection { get; set; }

        [JsonProperty("Scores")]
        public List<Score> ScoreQuestionsList { get; set; }

        public int? Threshold { get; set; }

        public int? ScoreId { get; set; }

        public int? ScoreValue { get; set; }

        public int? TaskId { get; set; }

        private AuditFailResult _failResult;

        // the fail result of the question, read from its saved fail fields until one is set
        public AuditFailResult FailResult
        {
            // Built only on the first read, so later edits to the flat fields below do not reach
            // the cached result until null is assigned. Nulls become false or DateTime.MinValue.
            // IsAssignedToEmployee is false when either contractor id is above zero, so
            // AssignedToContractorID 7 gives false and both ids null give true. A non-null
            // ImageIDs is the same list instance, not a copy.
            get => _failResult ??= new AuditFailResult
            {
                QuestionID = ID, TaskId = TaskId, Problem = Problem, Resolution = Resolution, ResolvedBy = ResolvedBy, IsResolved = IsResolved ?? false,
                DueDate = DueDate ?? DateTime.MinValue, CompletedDate = CompletedDate ?? DateTime.MinValue, AssignedToID = AssignedToID, ResolvedByID = ResolvedByID,
                AssignedToContractorID = AssignedToContractorID, ResolvedByContractorID = ResolvedByContractorID,
                IsAssignedToEmployee = !(AssignedToContractorID > 0 || ResolvedByContractorID > 0), PhotoIDs = ImageIDs ?? new List<long>()
            };
            set => _failResult = value;
        }

        public string Problem { get; set; }

        public string Resolution { get; set; }

        public string ResolvedBy { get; set; }

        public bool? IsResolved { get; set; }

        public DateTime? DueDate { get; set; }

        public DateTime? CompletedDate { get; set; }

        public int? AssignedToID { get; set; }

        public int? AssignedToContractorID { get; set; }

        public int? ResolvedByID { get; set; }

        public int? ResolvedByContractorID { get; set; }

        public List<long> ImageIDs { get; set; }

        public List<FileApiModel> Images { get; set; }

        public void SetAnswer()
        {
            // Reverses the AuditAnswer setter. The stored text is parsed case-sensitively, so
            // "Pass" gives Pass, while null, "pass" or unknown text gives None and clears Answer
            // to null. Numeric text also parses, with "2" giving Fail.
            AuditAnswer = Enum.TryParse(Answer, out AuditAnswer answer) ? answer : AuditAnswer.None;
        }
    }
}
