/*
 * Update to a task: note text, optional completion state, and ids of attached images.
 */
using System.Collections.Generic;

namespace SafetyProduct.Models.Tasks
{
    public class TaskUpdateModel
    {
        public int TaskId { get; set; }

        public string Text { get; set; }

        public bool? IsComplete { get; set; }

        public IEnumerable<int> ImageIds { get; set; }
    }
}
