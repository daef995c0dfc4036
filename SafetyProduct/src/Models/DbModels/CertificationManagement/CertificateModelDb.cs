/*
 * SQLite row pairing a certificate's Id primary key with its name.
 */
using SQLite;

namespace SafetyProduct.Models.DbModels.CertificationManagement
{
    public class CertificateModelDb
    {
        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }
    }
}
