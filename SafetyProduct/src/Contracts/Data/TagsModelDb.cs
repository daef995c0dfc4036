/*
 * The SQLite row form of a tag, with its business-unit list stored as JSON text. It converts lists
 * in both directions, and a null list gives an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SafetyProduct.Data.WebServices.Response_Objects;
using SafetyProduct.Legacy.Data.Audit;
using SQLite;

namespace SafetyProduct.Contracts.Data
{
    public class TagsModelDb : DataItem
    {
        /// <summary>
        /// The tag's own id is the primary key, so storing a tag with the same id targets one row.
        /// </summary>
        [PrimaryKey]
        public override long ID { get; set; }

        public string Name { get; set; }

        public string BusinessUnits { get; set; }

        public static List<TagsModelDb> ToDatabaseModel(List<TagsModel> models)
        {
            // A null BusinessUnits list is serialized as the text "null".
            return models?.Select(m => new TagsModelDb { ID = m.ID, Name = m.Name, BusinessUnits = JsonConvert.SerializeObject(m.BusinessUnits) }).ToList() ?? new List<TagsModelDb>();
        }

        public static List<TagsModel> ToDomainModel(List<TagsModelDb> items)
        {
            // The id is narrowed from long to int. Stored "null", or a missing value, deserializes
            // to a null list.
            return items?.Select(i => new TagsModel { ID = (int)i.ID, Name = i.Name, BusinessUnits = JsonConvert.DeserializeObject<List<int>>(i.BusinessUnits ?? "null") }).ToList() ?? new List<TagsModel>();
        }
    }
}
