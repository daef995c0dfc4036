/*
 * Request to hand a task to another user, with a note.
 */
namespace SafetyProduct.Models.Tasks
{
    public class TaskReassignModel
    {
        public int TaskId { get; set; }

        public string Text { get; set; }

        public int AssignedTo { get; set; }
    }
}
