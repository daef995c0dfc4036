/*
 * One task row in a task list, with assigner, title, dates and completion state, plus a display
 * label chosen from its type id.
 */
using System;
using SafetyProduct.Resources;

namespace SafetyProduct.Models.Tasks
{
    public class TaskApiItemListModel
    {
        public int Id { get; set; }

        public int AssignedBy { get; set; }

        public string UserAssignedByFullName { get; set; }

        public string Title { get; set; }

        public DateTimeOffset DueDate { get; set; }

        public DateTimeOffset AssignedDate { get; set; }

        /// <summary>
        /// true - completed
        /// false - incompleted
        /// null - in progress
        /// </summary>
        public bool? IsComplete { get; set; }

        public int TaskTypeId { get; set; }

        /// <summary>
        /// Comes from the payload; it is not computed from DueDate here.
        /// </summary>
        public bool IsDueDateInPast { get; set; }

        /// <summary>
        /// Maps type ids to localized labels: 2 is the CAPA header, 3 investigation, 4 witness
        /// report, 5 fails from forms, 6 form score and 7 certificate. Any other id, including 1,
        /// gives an empty string.
        /// </summary>
        public string TaskType
        {
            get
            {
                switch (TaskTypeId)
                {
                    case 7:
                        return LocalizationStrings.Certificate;
                    case 6:
                        return LocalizationStrings.FormScore;
                    case 5:
                        return LocalizationStrings.FailsFromForms;
                    case 3:
                        return LocalizationStrings.Investigation;
                    case 2:
                        return LocalizationStrings.CAPAHeader;
                    case 4:
                        return LocalizationStrings.WitnessReport;
                    default:
                        return string.Empty;
                }
            }
        }
    }
}
