/*
 * Search query for safety data sheets. Page starts at zero, and the facility and location filters
 * are optional.
 */
namespace SafetyProduct.Models.SDS
{
    public class SDSSearchModel
    {
        public int Page { get; set; } = 0;
        public string SearchText { get; set; }

        public int? FacilityId { get; set; }

        public int? FacilityLocationId { get; set; }
    }
}
