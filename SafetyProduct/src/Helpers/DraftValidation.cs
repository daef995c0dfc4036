/*
 * Judges the current statement draft valid only when its answers hold a non-empty facility
 * location value and the selected facility id is above 0.
 */
using SafetyProduct.Legacy.Data.Audit;
namespace SafetyProduct.Helpers
{
    public class ValidationResult {
        public string ErrorText { get; set; }
        public bool IsValid { get; set; }
    }

    public static class DraftValidation
    {
        public static ValidationResult Validate() {
            var data = ReportData.SharedInstance.CurrentStatementData;
            string value = string.Empty;
            var result = new ValidationResult();
        
            // A null statement or answers map leaves value empty, and a missing key sets it to
            // null; either makes the result invalid. ErrorText is never set here.
            data?.Answers?.TryGetValue(StatementProperties.FacilityLocationId, out value);
            if (!string.IsNullOrEmpty(value) && ReportData.SharedInstance?.SelectedFacilityId > 0)
            {
                result.IsValid = true;
            }
            else
            {
                result.IsValid = false;
            }

            return result;
        }
    }
}
