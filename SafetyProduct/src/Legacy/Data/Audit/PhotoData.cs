/*
 * A stored photo row keyed by ID without auto-increment, so the caller sets the ID, and a save
 * through DataAccess replaces any row with the same ID.
 */
using SafetyProduct.Enums;
using SQLite;

namespace SafetyProduct.Legacy.Data.Audit
{
    public class PhotoData : DataItem
    {
        [PrimaryKey]
        public override long ID { get; set; }

        public string ImageURI { get; set; }

        public string ImageDescription { get; set; }

        public ImageDataType ImageDataType { get; set; }

        public int Index { get; set; }

        public int MVIndex { get; set; }
    }
}
