/*
 * Full detail of one task as exchanged with the service, extending ApiModel with assignment,
 * dates, documents, images, location and log entries. The two name properties resolve assignee and
 * assigner by searching the shared ReportData employee list on each read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SafetyProduct.Models.Certifications;
using SafetyProduct.Models.RemoteModels;

namespace SafetyProduct.Models.Tasks
{
    public class TaskApiModel : ApiModel
    {
        public int? StatementId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Resolution { get; set; }

        public int? AssignedTo { get; set; }

        public int? CreatedBy { get; set; }

        public DateTimeOffset DueDate { get; set; }

        public bool? IsComplete { get; set; }

        public DateTimeOffset CreatedDate { get; set; }

        public DateTimeOffset? CompletedDate { get; set; }

        public List<StorageDetailsModel> Docs { get; set; }

        public int? TaskTypeId { get; set; }

        public int? AuditInstanceId { get; set; }

        public int? AssignIncidentId { get; set; }

        /// <summary>
        /// A string here, unlike the int facility ids on other models.
        /// </summary>
        public string FacilityId { get; set; }

        public string IncidentUrl { get; set; }

        public int? AssignedBy { get; set; }

        /// <summary>
        /// A DateTime, while the other dates on this model are DateTimeOffset.
        /// </summary>
        public DateTime? AssignedOn { get; set; }

        public string Facility { get; set; }

        public string Location { get; set; }

        public string LocationDetails { get; set; }

        public List<FileView> Images { get; set; }

        public List<TaskLogModel> TaskLogs { get; set; }

        /// <summary>
        /// Compares the id's string form with EmployeeId. A null AssignedTo gives a null string,
        /// and no match yields a null name.
        /// </summary>
        public string AssignedToName => ReportData.SharedInstance.EmployeeList.FirstOrDefault(e => e.EmployeeId == AssignedTo?.ToString())?.FullName;

        public string AssignedByName => ReportData.SharedInstance.EmployeeList.FirstOrDefault(e => e.EmployeeId == AssignedBy?.ToString())?.FullName;
    }
}
