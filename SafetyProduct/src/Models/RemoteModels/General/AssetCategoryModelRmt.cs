/*
 * An asset category, derived from DataItem. Its typed category comes from AssetCategoryTypeId with
 * General passed as the ToEnum default, and its name is its string form.
 */
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Models.RemoteModels.General
{
    public class AssetCategoryModelRmt: DataItem
    {
        public override long ID { get; set; }

        public string Name { get; set; }

        public int CompanyId { get; set; }

        public int AssetCategoryTypeId { get; set; }

        public AssetCategoryTypes CategoryType => AssetCategoryTypeId.ToEnum(AssetCategoryTypes.General);

        public override string ToString() => Name;
    }
}
