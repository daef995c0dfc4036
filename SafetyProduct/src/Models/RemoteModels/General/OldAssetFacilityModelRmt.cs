/*
 * Previous facility, location id and location text of an asset.
 */
namespace SafetyProduct.Models.RemoteModels.General
{
    public class OldAssetFacilityModelRmt
    {
        public int FacilityId { get; set; }

        public int FacilityLocationId { get; set; }

        public string Location { get; set; }
    }
}
