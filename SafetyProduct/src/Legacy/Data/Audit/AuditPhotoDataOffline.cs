/*
 * A separate SQLite table with the same fields and an auto-incremented key.
 */
using SQLite;

namespace SafetyProduct.Legacy.Data.Audit
{
	public class AuditPhotoDataOffline : PhotoData
	{
		[PrimaryKey][AutoIncrement] public override long ID { get; set; }

		public long AuditID { get; set; }

		public long AuditInstanceID { get; set; }
	}
}
