/*
 * SQLite row for one facility, keyed by Id, holding its company, postal address, active flag and
 * business unit.
 */
using SQLite;

namespace SafetyProduct.Models.DbModels.General
{
    public class FacilityModelDb
    {
        /// <summary>
        /// The key has no AutoIncrement, so each row's id is set before insert.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        public int CompanyId { get; set; }

        public string Name { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public int? EstablishmentId { get; set; }

        public bool IsActive { get; set; }

        public int BusinessUnitId { get; set; }
    }
}
