/*
 * A photo row for a failed question, its inherited key redeclared as auto-increment, linked to an
 * audit, an instance and a fail result.
 */
using SQLite;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class AuditQuestionFailPhotoData : PhotoData
    {
        [PrimaryKey][AutoIncrement] public override long ID { get; set; }

        public long AuditID { get; set; }

        public long AuditInstanceID { get; set; }

        public long AuditFailResultID { get; set; }

        public int RemoteId { get; set; }
    }
}
