/*
 * SQLite row mapping a generated id to a photo's local file path.
 */
using SQLite;

namespace SafetyProduct.Models.DbModels
{
    public class PhotoDataDb
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string LocalPath { get; set; }
    }
}
