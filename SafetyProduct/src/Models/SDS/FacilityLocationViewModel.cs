/*
 * A location within a facility. ToString returns Name, so pickers and lists show the name.
 */
namespace SafetyProduct.Models.SDS
{
    public class FacilityLocationViewModel
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public int FacilityId { get; set; }

        public bool IsOther { get; set; }

        public bool IsActive { get; set; }

        public override string ToString() => Name;
    }
}
