/*
 * One page of task list rows with the total record count.
 */
using System.Collections.Generic;

namespace SafetyProduct.Models.Tasks
{
    public class TasksResponse
    {
        public int TotalRecords { get; set; }
        public List<TaskApiItemListModel> Values { get; set; }
    }
}
