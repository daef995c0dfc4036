/*
 * One filter section, made of a title, the kind of filter it applies and an observable list of
 * checkbox entries.
 */
using System.Collections.ObjectModel;
using SafetyProduct.Enums;

namespace SafetyProduct.Models.DomainModels.CertificationManagement
{
    public class CredentialFilterItem
    {
        public string Title { get; set; }

        public CredentialsFilterType CredentialsFilter { get; set; }

        public ObservableCollection<CheckBoxItem> Items { get; set; }
    }
}
