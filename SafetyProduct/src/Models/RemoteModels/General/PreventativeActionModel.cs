/*
 * A preventative action in a report summary; its target and completion dates are plain strings.
 */
namespace SafetyProduct.Models.RemoteModels.General
{
    public class PreventativeActionModel
    {
        public int Id { get; set; }

        public string Action { get; set; }

        public string TargetDate { get; set; }

        public string CompletionDate { get; set; }
    }
}
