/*
 * A stored row: an auto-increment ID key plus one Data text column.
 */
using SQLite;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class OptionsDbModel : DataItem
    {
        [PrimaryKey, AutoIncrement]
        public override long ID { get; set; }

        public string Data { get; set; }
    }
}
