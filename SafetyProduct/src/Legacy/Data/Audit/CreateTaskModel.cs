/*
 * Fields for creating a task: title, due date, assignee user id, description and task type id.
 */
using System;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class CreateTaskModel
    {
        public string Title { get; set; }

        public DateTime DueDate { get; set; }

        public int UserAssignedTo { get; set; }

        public string Description { get; set; }

        public int TaskTypeId { get; set; }
    }
}
