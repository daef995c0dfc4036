/*
 * Certification counts (total, expired and expiring) held as plain settable integers.
 */
namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class AggregatedCertificationData
    {
        public int Total { get; set; }

        public int Expired { get; set; }

        public int Expiring { get; set; }
    }
}
