/*
 * One asset attribute whose value sits in one of three typed slots.
 */
namespace SafetyProduct.Models.RemoteModels.General
{
    public class AssetAttributeDataApiModel
    {
        public int Id { get; set; }

        public string StringData { get; set; }

        public int? IntData { get; set; }

        public decimal? DecimalData { get; set; }

        public int FormatTypeId { get; set; }

        public string AttributeName { get; set; }

        /// <summary>
        /// Returns the first non-null slot as text. For example, StringData null and IntData 5
        /// gives "5"; all null gives null.
        /// </summary>
        public string AttributeValue => StringData ?? IntData?.ToString() ?? DecimalData?.ToString();
    }
}
