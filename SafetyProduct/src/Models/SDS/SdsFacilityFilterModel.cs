/*
 * A facility offered as a safety data sheet filter, carrying its locations. It implements
 * IBusinessUnit and shows its name through ToString.
 */
using System.Collections.Generic;
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;

namespace SafetyProduct.Models.SDS
{
    public class SdsFacilityFilterModel : IBusinessUnit
    {
        public int CompanyId { get; set; }

        public int Id { get; set; }

        public string Name { get; set; }

        public bool IsActive { get; set; }
        
        public int BusinessUnitId { get; set; }

        public List<FacilityLocationViewModel> FacilityLocations { get; set; }

        public override string ToString() => Name;
    }
}
