/*
 * Builds one flat, JSON-serializable answer record for an audit question. Create copies the
 * response fields from the question. It then fills the problem, resolution and assignment fields
 * from the score result when one is given, and otherwise from the fail result. Dates become
 * two-digit month/day/year strings, with DateTime.MinValue treated as no date. Zero image ids are
 * removed before the record is returned.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using SafetyProduct.Models;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class AuditInstanceQuestion
    {
        /// <summary>
        /// The quoted slashes are literal, so the current culture's date separator cannot change
        /// the output; month, day and year are two digits each.
        /// </summary>
        private const string DATE_TIME_SERVER_FORMAT = "MM'/'dd'/'yy";

        [JsonProperty("QuestionId")]
        public long QuestionId { get; set; }

        public string Answer { get; set; }

        public string Problem { get; set; }

        public bool IsResolved { get; set; }

        public string Resolution { get; set; }

        public string ResolvedBy { get; set; }

        [JsonProperty("ResolvedById")]
        public int? ResolvedById { get; set; }

        /// <summary>
        /// Serialized as "CompletedDate" while the property is CompleteDate; it holds text already
        /// formatted with DATE_TIME_SERVER_FORMAT, or null.
        /// </summary>
        [JsonProperty("CompletedDate")]
        public string CompleteDate { get; set; }

        [JsonProperty("DateTimeResponse")]
        public DateTimeOffset? DateTimeResponse { get; set; }

        public string DueDate { get; set; }

        [JsonProperty("AssignedToId")]
        public int? AssignedToId { get; set; }

        [JsonProperty("ScoreId")]
        public int? ScoreId { get; set; }

        public string AssignedTo { get; set; }

        [JsonProperty("ResolvedByContractorId")]
        public int? ResolvedByContractorId { get; set; }

        [JsonProperty("AssignedToContractorId")]
        public int? AssignedToContractorId { get; set; }

        [JsonProperty("SignatureUserId")]
        public int? SignatureUserId { get; set; }

        [JsonProperty("Signature")]
        public FileApiModel Signature { get; set; }

        [JsonProperty("Threshold")]
        public int? Threshold { get; set; }

        [JsonProperty("Order")]
        public int Order { get; set; }

        [JsonProperty("SignatureTimeStamp")]
        public DateTimeOffset? SignatureTimeStamp { get; set; }

        [JsonProperty("Phone")]
        public string Phone { get; set; }

        [JsonProperty("PhoneISOCode")]
        public string PhoneISOCode { get; set; }

        [JsonProperty("ProjectId")]
        public int? ProjectId { get; set; }

        [JsonProperty("DefaultAssetTemplateId")]
        public int? DefaultAssetTemplateId { get; set; }

        [JsonProperty("AssetModels")]
        public List<AuditFormInstanceMultipleAssetModel> AssetModels { get; set; }

        public List<long> ImageIds { get; set; }

        public string StringResponse { get; set; }

        public bool? BoolResponse { get; set; }

        public decimal? DecimalResponse { get; set; }

        public int? ContractorId { get; set; }

        public int? IntResponse { get; set; }

        [JsonProperty("AdditionalQuestions")]
        public List<AdditionalQuestion> AdditionalQuestionsList { get; set; }

        [JsonProperty("PersonnelAssignments")]
        public List<PersonnelAssignment> PersonnelAssignments { get; set; }

        [JsonProperty("EmployeeLists")]
        public List<AuditFormInstanceEmployeeListsModel> EmployeeLists { get; set; }

        [JsonProperty("AssignedTasks")]
        public object[] AssignedTasks { get; set; }

        [JsonProperty("ImageTasks")]
        public List<AuditFormInstanceImageTasksModel> ImageTasks { get; set; }

        /// <summary>
        /// The JSON key "ContractorCompletionStatus" differs from the property name.
        /// </summary>
        [JsonProperty("ContractorCompletionStatus")]
        public List<AuditFormContractorWorkItem> ContractorWorItemsCollection { get; set; }

        /// <summary>
        /// Create sets this only from a valid TimeSpan; the date part comes from constants, so only
        /// hours, minutes and seconds vary.
        /// </summary>
        public DateTime? TimeResponse { get; set; }
        public DateTime? DateResponse { get; set; }

        /// <summary>
        /// The question and its AdditionalQuestionsList must be non-null, or the loop throws;
        /// failResult and scoreResult may be null, and a non-null scoreResult is used instead of
        /// failResult.
        /// </summary>
        public static AuditInstanceQuestion Create(
            AuditQuestion question,
            AuditFailResult failResult,
            ScoreItemFullModel scoreResult)
        {
            // Stays empty when no additional question matches, and it is the fallback for
            // StringResponse below.
            string failAnswer = string.Empty;

            // Each pass writes into the caller's question, so a non-empty list always replaces
            // question.StringResponse, and the last matching item wins. Example: BoolResponse
            // false, item one DisplayOnNo with NoAnswer "A", item two not DisplayOnNo: both passes
            // write "A". A null BoolResponse matches nothing and writes "".
            foreach (AdditionalQuestion aq in question.AdditionalQuestionsList)
            {
                if (question.BoolResponse == false && aq.DisplayOnNo == true)
                {
                    failAnswer = aq.NoAnswer;
                }
                else if (question.BoolResponse == true && aq.DisplayOnYes == true)
                {
                    failAnswer = aq.YesAnswer;
                }

                question.StringResponse = failAnswer;
            }

            AuditInstanceQuestion result = new AuditInstanceQuestion
            {
                QuestionId = question.ID,
                Answer = question.AuditAnswer == default(AuditAnswer)
                    ? null
                    : question.AuditAnswer == AuditAnswer.FailResolved
                    ? "FailResolved"
                    : question.AuditAnswer.ToString("G"),
                StringResponse = question.StringResponse ?? failAnswer,
                BoolResponse = question.BoolResponse,
                DecimalResponse = question.DecimalResponse,
                ContractorId = question.ContractorId,
                IntResponse = question.IntResponse,
                ContractorWorItemsCollection = question.ContractorWorkItemsCollection,
                PersonnelAssignments = question.PersonnelAssignments,
                Signature = question.Signature,
                SignatureTimeStamp = question.SignatureTimeStamp,
                Phone = question.Phone,
                SignatureUserId = question.SignatureUserId,
                EmployeeLists = question.EmployeeLists,
                AssignedTasks = question.AssignedTasks,
                ImageTasks = question.ImageTasks,
                TimeResponse = question.TimeSpanResponse is TimeSpan timeSpan && question.IsValidTime
                    ? (DateTime?)new DateTime(2000, 10, 10, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds)
                    : null,
                PhoneISOCode = question.PhoneISOCode,
                DateResponse = question.DateResponse,
                DateTimeResponse = question.DateTimeResponse,
                ProjectId = question.ProjectId,
                DefaultAssetTemplateId = question.DefaultAssetTemplateId,
                AssetModels = question.AssetModels
            };

            // With a score result, the fail result is ignored entirely, and ResolvedBy stays null.
            if (scoreResult != null)
            {
                result.ScoreId = scoreResult.ScoreId;
                // Replacing null with an empty list lets the zero-id removal below run on a real
                // list.
                result.ImageIds = scoreResult.ImageIds ?? new List<long>();
                result.AssignedToId = scoreResult.AssignedToId;
                result.Problem = scoreResult.Problem;
                result.IsResolved = scoreResult.IsResolved ?? false;
                result.Resolution = scoreResult.Resolution;
                result.ResolvedById = scoreResult.ResolvedById;
                // Both null and MinValue count as no date, giving null rather than a formatted
                // string.
                result.CompleteDate = scoreResult?.CompletedDate == null || scoreResult.CompletedDate == DateTime.MinValue
                    ? null
                    : ((DateTime)scoreResult.CompletedDate).ToString(DATE_TIME_SERVER_FORMAT);
                result.DueDate = scoreResult?.DueDate == null || scoreResult.DueDate == DateTime.MinValue
                    ? null
                    : ((DateTime)scoreResult.DueDate).ToString(DATE_TIME_SERVER_FORMAT);
                result.ResolvedByContractorId = scoreResult.ResolvedByContractorId;
                result.AssignedToContractorId = scoreResult.AssignedToContractorId;
            }
            else
            {
                // failResult may also be null; then every field here is null or false, and
                // ImageIds is an empty list.
                result.Problem = failResult?.Problem;
                result.IsResolved = failResult?.IsResolved ?? false;
                result.Resolution = failResult?.Resolution;
                result.ResolvedBy = failResult?.AssignedTo;
                result.ResolvedById = failResult?.ResolvedByID;
                // CompletedDate is not nullable here, so MinValue is the only way it signals no
                // date.
                result.CompleteDate = failResult != null && failResult.CompletedDate != DateTime.MinValue
                    ? failResult.CompletedDate.ToString(DATE_TIME_SERVER_FORMAT)
                    : null;
                result.DueDate = failResult != null && failResult.DueDate != DateTime.MinValue
                    ? failResult.DueDate.ToString(DATE_TIME_SERVER_FORMAT)
                    : null;
                result.AssignedToId = failResult?.AssignedToID;
                // The fail result's own list object is shared, not copied, so the removal below
                // also changes failResult.PhotoIDs.
                result.ImageIds = failResult?.PhotoIDs ?? new List<long>();
                result.ResolvedByContractorId = failResult?.ResolvedByContractorID;
                result.AssignedToContractorId = failResult?.AssignedToContractorID;
            }

            // Zero ids are dropped in place, for example [0, 12, 0] becomes [12].
            result.ImageIds?.RemoveAll(i => i == 0);

            return result;
        }
    }
}
