/*
 * One selectable entry in a credential filter list; IsChecked records whether it is ticked.
 */
namespace SafetyProduct.Models.DomainModels.CertificationManagement
{
    public class CheckBoxItem
    {
        public long ID { get; set; }

        public int CertificationId { get; set; }

        public int BusinessUnitId { get; set; }

        public string Name { get; set; }

        public bool IsChecked { get; set; }
    }
}
