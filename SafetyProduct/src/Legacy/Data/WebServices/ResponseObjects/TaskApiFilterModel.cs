/*
 * Task query filter: the int? criteria may stay null, while Page always holds a number, 0 by
 * default.
 */
namespace SafetyProduct.Legacy.Data.WebServices.ResponseObjects
{
    public class TaskApiFilterModel
    {
        public int? TaskId { get; set; }

        public int? TaskStatus { get; set; }

        public int? TaskTypeId { get; set; }

        public int? AssignedBy { get; set; }

        public string SearchText { get; set; }

        public int Page { get; set; }
    }
}
