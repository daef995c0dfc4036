/*
 * Settable data holder for company settings. It carries company and business names, business unit
 * and facility ids, several feature flags, a custom logo URL string and a disabled flag, with no
 * behaviour of its own.
 */
namespace SafetyProduct.Data
{
    public class CompanySettingsApiModel
    {
        public string CompanyName { get; set; }

        public string BusinessName { get; set; }

        public int BusinessUnitId { get; set; }

        public int FacilityId { get; set; }

        public bool EmployeeCombinedName { get; set; }

        public bool ContractorReporting { get; set; }

        public bool IsMySubmittedReportsEnabled { get; set; }

        public bool IsSummaryEnabled { get; set; }

        public string CustomLogoUrl { get; set; }

        public bool IsDisabled { get; set; }
    }
}
