/*
 * Describes one kind of audit answer, stored in SQLite, with required-on-save and
 * required-on-submit flags and limits on length, value range, digits and mask.
 */
using SafetyProduct.Legacy.Data.Audit;
using SQLite;

namespace SafetyProduct.Models.DomainModels.Audit
{
    public class AnswerTypeModel : DataItem
    {
        /// <summary>
        /// The base ID is overridden so it can carry the primary key attribute.
        /// </summary>
        [PrimaryKey]
        public override long ID { get; set; }

        public string Name { get; set; }

        public bool IsRequiredOnSave { get; set; }

        public bool IsRequiredOnSubmit { get; set; }

        public int? MaxLength { get; set; }

        public decimal? MinValue { get; set; }

        public decimal? MaxValue { get; set; }

        public int? Digits { get; set; }

        public string Mask { get; set; }
    }
}
