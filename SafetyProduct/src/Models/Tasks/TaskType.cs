/*
 * An id and name pair for one kind of task.
 */
namespace SafetyProduct.Models.Tasks
{
    public class TaskType
    {
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
