/*
 * SQLite row for one certified employee, keyed by Id, holding profile, facility and business unit
 * details.
 */
using System;
using SQLite;

namespace SafetyProduct.Models.DbModels.CertificationManagement
{
    public class CertifiedEmployeeModelDb
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        public string FullName { get; set; }

        public string CustomUserId { get; set; }

        public string Facility { get; set; }

        public int? ImageId { get; set; }

        public string ProfilePictureUrl { get; set; }

        public string JobTitle { get; set; }

        public DateTime? HireDate { get; set; }

        public int BusinessUnitId { get; set; }

        /// <summary>
        /// Group ids are kept in one string column here, while the domain and remote models hold
        /// them as an int array.
        /// </summary>
        public string StringGroupIds { get; set; }
    }
}
