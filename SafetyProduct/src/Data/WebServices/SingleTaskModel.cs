/*
 * Detailed task that extends TaskApiModel with an asset, an optional risk score, and question,
 * issue and action text.
 */
using SafetyProduct.Models.Tasks;

namespace SafetyProduct.Data.WebServices
{
    public class SingleTaskModel : TaskApiModel
    {
        public AssetViewModel Asset { get; set; }

        public int? RiskScore { get; set; }

        public string QuestionName { get; set; }

        public string IssueStatement { get; set; }

        public string ActionDescription { get; set; }
    }
}
