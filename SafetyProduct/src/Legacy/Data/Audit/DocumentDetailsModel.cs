/*
 * Wraps one file record as the details of a document.
 */
namespace SafetyProduct.Legacy.Data.Audit
{
    public class DocumentDetailsModel
    {
        public FileApiModel File { get; set; }
    }
}
