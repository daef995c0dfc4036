/*
 * Facility location, displayed by its Name. Its SQLite primary key is FacilitiesLocationId; the
 * overridden ID only forwards to the base value and is not tied to that key.
 */
using Newtonsoft.Json;
using SQLite;

namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class LocationResponse : ResponseObject
    {
        public override long ID
        {
            get
            {
                return base.ID;
            }
            set
            {
                base.ID = value;
            }
        }
        public string Name { get; set; }

        public int FacilityID { get; set; }

        [PrimaryKey] public int FacilitiesLocationId { get; set; }

        public bool IsOther { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
